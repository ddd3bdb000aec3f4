// Stand-in for DOTween (Demigiant), written for this project from the calls the scripts make:
// tweens, sequences, eases, loops and the per-frame update that moves them. Not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the scripts use; OutQuad is the default, as in DOTween.</summary>
    public enum Ease { Linear, OutQuad, InBack, InOutExpo }

    /// <summary>Restart starts each loop from the beginning, Yoyo plays every other loop backwards,
    /// Incremental carries each loop on from where the last one ended.</summary>
    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast turns the shortest way to the end angles; FastBeyond360 turns by the full
    /// difference (0 to 360 is one whole turn).</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        /// <summary>An empty sequence; it starts on the next update, as any tween.</summary>
        public static Sequence Sequence() => new Sequence();
    }

    /// <summary>
    /// A tween: it waits its delay, then plays its duration once per loop. Top-level tweens are
    /// advanced by <see cref="TweenManager.Update"/>; tweens put into a sequence are driven by it.
    /// </summary>
    public abstract class Tween
    {
        internal const double Eps = 1e-5;
        internal const int Running = 0, Done = 1, Failed = 2;

        internal object target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Sequence owner;                // the sequence this tween is nested in, if any
        internal bool active = true, playing = true, started;
        internal double time;                   // time since it first played, delay included

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal double FullDuration => delay + (loops < 0 ? double.PositiveInfinity : (double)duration * loops);

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>Stops the tween for good; with complete, it first jumps to its end and calls
        /// OnComplete. A tween nested in a sequence belongs to it and is not killed alone.</summary>
        public void Kill(bool complete = false)
        {
            if (!active || owner != null) return;
            if (complete && loops >= 0 && !TargetGone)
            {
                TweenManager.muted = true;
                int r;
                try { r = Goto(FullDuration); } finally { TweenManager.muted = false; }
                active = false;
                if (r != Failed) TweenManager.Call(onComplete);
            }
            active = false;
        }

        /// <summary>Shows the tween at absolute time t (delay included) and tells whether it is
        /// running, done with all loops, or failed (its target went away).</summary>
        internal abstract int Goto(double t);

        /// <summary>Puts the tween back to its start values (a sequence restarting a loop).</summary>
        internal abstract void Rewind();

        /// <summary>The loop and the fraction within it reached at time e after the delay.</summary>
        internal void Split(double e, out int loop, out double frac, out bool complete)
        {
            int n = duration <= 0 ? 1 : loops;
            if (n >= 0 && e >= (double)duration * n - Eps)
            {
                complete = true; loop = n - 1; frac = 1; return;
            }
            complete = false;
            loop = (int)Math.Floor((e + Eps) / duration);
            frac = Math.Max(0, e - (double)loop * duration) / duration;
        }
    }

    /// <summary>A tween of one value: a start captured when it starts, and a setter that takes the
    /// eased fraction (beyond 1 for later loops of an incremental tween).</summary>
    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply) : base(target, duration)
        {
            this.startup = startup;
            this.apply = apply;
        }

        internal override int Goto(double t)
        {
            double e = t - delay;
            if (e < -Eps) return Running;
            if (TargetGone) return Failed;
            try
            {
                if (!started) { started = true; startup(); }
                Split(Math.Max(0, e), out int loop, out double frac, out bool complete);
                Render(loop, frac);
                return complete ? Done : Running;
            }
            catch (Exception ex)
            {
                // Safe mode: a tween whose target broke is dropped; only an unexpected failure is told.
                if (!TargetGone) Debug.LogWarning("DOTween: a tween failed and was killed: " + ex.Message);
                return Failed;
            }
        }

        void Render(int loop, double frac)
        {
            float f = (float)frac;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            float v = Easing.Evaluate(ease, f);
            if (loopType == LoopType.Incremental) v += loop;
            apply(v);
        }

        internal override void Rewind()
        {
            if (started && !TargetGone) apply(Easing.Evaluate(ease, 0));
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks. The tweens in it are its own: they
    /// are not updated alone, and each captures its start when the timeline reaches it.</summary>
    public class Sequence : Tween
    {
        sealed class Item
        {
            public double start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        double lastInsert;
        int curLoop;

        internal Sequence() : base(null, 0) { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);

        /// <summary>Starts t together with the tween appended or inserted last.</summary>
        public Sequence Join(Tween t)
        {
            Insert((float)lastInsert, t);
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.owner != null || !t.active) return this;
            t.owner = this;
            t.playing = true;
            if (t.loops < 0) t.loops = 1;   // a nested tween cannot loop forever
            lastInsert = atPosition;
            Add(new Item { start = atPosition, tween = t });
            duration = Math.Max(duration, (float)(atPosition + t.FullDuration));
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Add(new Item { start = duration, callback = callback });
            return this;
        }

        void Add(Item it)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > it.start) i--;
            items.Insert(i, it);
        }

        bool Alive => owner != null ? owner.Alive : active;

        internal override int Goto(double t)
        {
            double e = t - delay;
            if (e < -Eps) return Running;
            started = true;
            if (duration <= 0) loops = 1;
            Split(Math.Max(0, e), out int loop, out double frac, out bool complete);
            // Loops are played as restarts.
            while (curLoop < loop)
            {
                if (!Forward(duration)) return Failed;
                int next = curLoop + 1;
                Rewind();
                curLoop = next;
            }
            if (!Forward(frac * duration)) return Failed;
            return complete ? Done : Running;
        }

        /// <summary>Plays the items up to position p of the current loop; false if the sequence was
        /// killed meanwhile.</summary>
        bool Forward(double p)
        {
            foreach (var it in items.ToArray())
            {
                if (!Alive) return false;
                if (it.done || p < it.start - Eps) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    TweenManager.Call(it.callback);
                    continue;
                }
                int r = it.tween.Goto(Math.Max(0, p - it.start));
                if (r == Running) continue;
                it.done = true;
                if (r == Done) TweenManager.Call(it.tween.onComplete);
            }
            return Alive;
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].done = false;
                items[i].tween?.Rewind();
            }
            curLoop = 0;
        }
    }

    /// <summary>Runs the top-level tweens once per frame; the engine loop calls Update after the
    /// coroutines, and the host calls KillAll between tests.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static bool muted;

        internal static void Add(Tween t) => tweens.Add(t);

        internal static void Update(float deltaTime)
        {
            // Tweens made during this update (in callbacks) wait for the next one.
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.owner != null || !t.playing) continue;
                if (t.TargetGone) { t.active = false; continue; }
                t.time += deltaTime;
                int r = t.Goto(t.time);
                if (r == Tween.Running || !t.active) continue;
                t.active = false;
                if (r == Tween.Done) Call(t.onComplete);
            }
            tweens.RemoveAll(t => !t.active || t.owner != null);
        }

        internal static void KillAll()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }

        /// <summary>Kills the top-level tweens whose target is this object.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.owner != null || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        /// <summary>Calls a tween callback; as DOTween's safe mode, an error in it is logged as a
        /// warning and the tweens go on.</summary>
        internal static void Call(TweenCallback cb)
        {
            if (cb == null || muted) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
                case Ease.InOutExpo:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f
                        ? 0.5f * (float)Math.Pow(2, 20 * t - 10)
                        : 1 - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                default: return -t * (t - 2);   // OutQuad
            }
        }
    }
}
