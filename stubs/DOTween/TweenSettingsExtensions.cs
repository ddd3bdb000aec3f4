// Stand-in for DOTween (Demigiant), written for this project: the chained settings the scripts
// put on tweens and sequences, and whether a tween is still alive. Not DOTween's code.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats for ever (not inside a sequence).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Whether the tween is still alive: neither killed nor complete.</summary>
        public static bool IsActive(this Tween t) => t.active;
    }
}
