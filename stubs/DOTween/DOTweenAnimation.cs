// Stand-in for DOTween Pro's DOTweenAnimation component, written for this project. The scene (the
// host's builder) sets the fields as the inspector would; the tween is made from them on Start
// when autoPlay is on, else on the first DOPlay. Not DOTween's code.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale }

        public AnimationType animationType;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool autoPlay = true;
        /// <summary>The end position, euler angles or scale.</summary>
        public Vector3 endValueV3;
        public RotateMode optionalRotationMode = RotateMode.Fast;

        [NonSerialized] Tween tween;

        void Start()
        {
            if (autoPlay) DOPlay();
        }

        /// <summary>Plays the tween the scene set up on this object; a tween that already finished
        /// (or was killed) is not played again.</summary>
        public void DOPlay()
        {
            if (tween == null || !ReferenceEquals(tween.target, gameObject)) tween = Create();
            if (tween != null) tween.playing = true;
        }

        Tween Create()
        {
            var t = transform;
            Tweener tw;
            switch (animationType)
            {
                case AnimationType.Move:
                    tw = ShortcutExtensions.To(gameObject, () => t.position, v => t.position = v, endValueV3, duration, isRelative); break;
                case AnimationType.LocalMove:
                    tw = ShortcutExtensions.To(gameObject, () => t.localPosition, v => t.localPosition = v, endValueV3, duration, isRelative); break;
                case AnimationType.Rotate:
                    tw = ShortcutExtensions.Rotate(gameObject, () => t.eulerAngles, q => t.rotation = q, endValueV3, duration, optionalRotationMode, isRelative); break;
                case AnimationType.LocalRotate:
                    tw = ShortcutExtensions.Rotate(gameObject, () => t.localEulerAngles, q => t.localRotation = q, endValueV3, duration, optionalRotationMode, isRelative); break;
                case AnimationType.Scale:
                    tw = ShortcutExtensions.To(gameObject, () => t.localScale, v => t.localScale = v, endValueV3, duration, isRelative); break;
                default:
                    return null;
            }
            tw.delay = delay;
            tw.ease = easeType;
            tw.SetLoops(loops, loopType);
            return tw;
        }
    }
}
