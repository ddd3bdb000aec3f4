// Stand-in for DOTween (Demigiant), written for this project: the DO... shortcuts the scripts call
// on Transform, RectTransform, SpriteRenderer and UI Graphic, and DOKill. Not DOTween's code.
// Each tween's target is the object it is called on; start values are read when it starts.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => To(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
            => To(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
            => To(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
            => To(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => To(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);

        /// <summary>Moves by an offset, adding each step's change to the position, so it adds up
        /// with other tweens moving the same transform.</summary>
        public static Tweener DOBlendableMoveBy(this Transform t, Vector3 byValue, float duration)
            => By(t, v => t.position += v, byValue, duration);
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
            => By(t, v => t.localPosition += v, byValue, duration);

        /// <summary>Moves to endValue while jumping numJumps times jumpPower high.</summary>
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => Jump(t, () => t.position, v => t.position = v, endValue, jumpPower, numJumps, duration);
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => Jump(t, () => t.localPosition, v => t.localPosition = v, endValue, jumpPower, numJumps, duration);

        // ---- Transform: rotation and scale ----
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, () => t.eulerAngles, q => t.rotation = q, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, () => t.localEulerAngles, q => t.localRotation = q, endValue, duration, mode, false);
        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
        {
            Quaternion from = default;
            return new Tweener(t, duration, () => from = t.rotation, f => t.rotation = Quaternion.Slerp(from, endValue, f));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // ---- RectTransform, SpriteRenderer, UI Graphic (Image, Text) ----
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
            => To(t, () => t.anchoredPosition.x,
                x => { var p = t.anchoredPosition; p.x = snapping ? Mathf.Round(x) : x; t.anchoredPosition = p; }, endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
            => To(t, () => t.anchoredPosition.y,
                y => { var p = t.anchoredPosition; p.y = snapping ? Mathf.Round(y) : y; t.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => To(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, endValue, duration);
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => To(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);

        /// <summary>Kills the tweens started on this object (not those nested in a sequence);
        /// returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
            => TweenManager.KillTarget(target, complete);

        // ---- builders shared with DOTweenAnimation ----
        internal static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool relative = false)
        {
            Vector3 from = default, to = end;
            return new Tweener(target, duration,
                () => { from = get(); if (relative) to = from + end; },
                f => set(Vector3.LerpUnclamped(from, to, f)));
        }

        internal static Tweener To(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = get(), f => set(from + (end - from) * f));
        }

        internal static Tweener By(object target, Action<Vector3> add, Vector3 by, float duration)
        {
            Vector3 done = default;
            return new Tweener(target, duration, () => done = Vector3.zero,
                f => { var now = by * f; add(now - done); done = now; });
        }

        /// <summary>Euler tween: Fast takes each axis the shortest way, FastBeyond360 (and relative)
        /// the full difference.</summary>
        internal static Tweener Rotate(object target, Func<Vector3> get, Action<Quaternion> set, Vector3 end,
            float duration, RotateMode mode, bool relative)
        {
            Vector3 from = default, to = end;
            return new Tweener(target, duration, () =>
            {
                from = get();
                if (relative) to = from + end;
                else if (mode == RotateMode.Fast)
                    to = from + new Vector3(Shortest(end.x - from.x), Shortest(end.y - from.y), Shortest(end.z - from.z));
            }, f => set(Quaternion.Euler(Vector3.LerpUnclamped(from, to, f))));
        }

        static float Shortest(float d)
        {
            d %= 360;
            if (d > 180) d -= 360;
            else if (d < -180) d += 360;
            return d;
        }

        /// <summary>Across (x, z) and up-and-down (y) to the end: each jump rises jumpPower with an
        /// OutQuad ease and falls back the same way, while y also moves from start to end. The whole
        /// runs with the default OutQuad ease, as one sequence.</summary>
        static Sequence Jump(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float power, int numJumps, float duration)
        {
            if (numJumps < 1) numJumps = 1;
            Vector3 from = default;
            var move = new Tweener(t, duration, () => from = get(), f =>
            {
                var p = Vector3.LerpUnclamped(from, end, f);
                float u = Mathf.Clamp01(f) * numJumps * 2;
                int half = Math.Min((int)u, numJumps * 2);
                float w = u - half;
                float arc = Easing.Evaluate(Ease.OutQuad, half % 2 == 0 ? w : 1 - w);
                p.y = from.y + (end.y - from.y) * Easing.Evaluate(Ease.OutQuad, f) + power * arc;
                set(p);
            });
            var s = DOTween.Sequence();
            s.target = t;
            return s.Append(move);
        }
    }
}
