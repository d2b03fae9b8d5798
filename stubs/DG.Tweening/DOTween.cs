// Stand-in for the tween library's static API (DOTween) and its settings and control extensions.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        /// Kills the running tweens whose id, string id or target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Find(targetOrId))
            {
                t.DoKill(complete);
                n++;
            }
            return n;
        }

        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in Find(targetOrId))
            {
                if (!t.playing)
                {
                    t.playing = true;
                    n++;
                }
            }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in Find(targetOrId))
            {
                if (!alsoCheckIfIsPlaying || t.playing)
                {
                    return true;
                }
            }
            return false;
        }

        static List<Tween> Find(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in TweenManager.active)
            {
                if (t.active && t.Matches(targetOrId))
                {
                    found.Add(t);
                }
            }
            return found;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// -1 loops forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.started && !t.sequenced)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started && !t.sequenced)
            {
                t.delay = t.delayLeft = delay;
            }
            return t;
        }

        /// Pooling is not modelled; the tween is returned as is.
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween
        {
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// Jumps the target to the given value now and tweens back to the value it had.
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.started && t.makeFrom != null)
            {
                t.makeFrom();
                t.makeFrom = null;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t.DoKill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.sequenced)
            {
                t.playing = true;
            }
            return t;
        }

        /// Sends the tween back to its start values and pauses it.
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            t.DoRewind(includeDelay);
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return includeLoops ? t.FullDuration : t.duration;
        }
    }
}
