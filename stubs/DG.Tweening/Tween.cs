// Stand-in for the tween library's core (DG.Tweening): tweens, sequences and the manager that runs them on the frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
        OutSine,
        OutElastic,
        InOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        public object id;
        public string stringId;
        public TweenCallback onComplete;

        internal TweenCallback onStart, onStepComplete;
        internal object target;
        internal float duration, delay, delayLeft;
        internal int loops = 1;
        internal LoopType loopType;
        /// <summary>
        /// New tweens ease linearly in this stub, whereas DOTween's default ease for tweens is
        /// OutQuad unless the settings change it.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal bool active = true, playing = true, started, completed, sequenced;
        // Current loop index and the time inside that loop.
        internal int loop;
        internal float local;

        // Tolerance for float sums of frame times, so that a 1 s tween ends on the 60th frame of 1/60 s.
        internal const float Eps = 1e-4f;

        internal Tween()
        {
        }

        internal int TotalLoops { get { return duration <= 0f ? 1 : loops; } }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal virtual void Startup() { }

        internal abstract void Apply(float p, bool fire);

        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        void Render(int lp, float t, bool fire)
        {
            float p = EaseMath.Evaluate(ease, duration > 0f ? t / duration : 1f);
            if (loopType == LoopType.Yoyo && lp % 2 == 1)
            {
                p = 1f - p;
            }
            Apply(p, fire);
        }

        /// Moves to the given loop and time in it, applying values; callbacks only when fire is set.
        internal void Goto(int newLoop, float newLocal, bool fire)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (fire)
                {
                    TweenManager.Call(onStart);
                }
                if (!active)
                {
                    return;
                }
            }
            bool forward = newLoop > loop || (newLoop == loop && newLocal >= local);
            while (loop < newLoop)
            {
                Render(loop, duration, fire);
                if (fire)
                {
                    TweenManager.Call(onStepComplete);
                }
                if (!active)
                {
                    return;
                }
                loop++;
                local = 0f;
                Render(loop, 0f, false);
            }
            if (newLoop < loop)
            {
                loop = newLoop;
            }
            local = newLocal;
            Render(loop, local, fire && forward);
            if (!active)
            {
                return;
            }
            bool atEnd = loops >= 0 && loop == TotalLoops - 1 && local >= duration;
            if (!atEnd)
            {
                completed = false;
            }
            else if (forward && !completed)
            {
                completed = true;
                if (fire)
                {
                    TweenManager.Call(onStepComplete);
                    TweenManager.Call(onComplete);
                }
            }
        }

        /// Drives a tween nested in a sequence to its own time t.
        internal void GotoAbs(float t, bool fire)
        {
            t = t >= FullDuration - Eps ? FullDuration : Math.Max(0f, t);
            int lp = 0;
            float l = 0f;
            if (duration > 0f)
            {
                lp = Math.Min((int)(t / duration), TotalLoops - 1);
                l = t - lp * duration;
            }
            if (started && lp == loop && l == local)
            {
                return;
            }
            Goto(lp, l, fire);
        }

        /// Runs a top-level tween for dt seconds of frame time.
        internal void Advance(float dt)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > Eps)
                {
                    return;
                }
                dt = Math.Max(0f, -delayLeft);
                delayLeft = 0f;
            }
            int lp = loop;
            float t = local + dt;
            if (duration <= 0f)
            {
                t = 0f;
            }
            else
            {
                while (t >= duration - Eps && (loops < 0 || lp < loops - 1))
                {
                    t = Math.Max(0f, t - duration);
                    lp++;
                }
                if (loops >= 0 && t > duration - Eps)
                {
                    t = duration;
                }
            }
            Goto(lp, t, true);
            if (completed && active)
            {
                DoKill(false);
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active || sequenced)
            {
                return;
            }
            if (complete && loops >= 0 && !completed)
            {
                Goto(TotalLoops - 1, duration, true);
            }
            active = false;
            TweenManager.active.Remove(this);
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || sequenced)
            {
                return;
            }
            if (started)
            {
                Goto(0, 0f, false);
            }
            completed = false;
            playing = false;
            delayLeft = includeDelay ? delay : 0f;
        }

        internal bool Matches(object o)
        {
            return o != null && (Equals(id, o) || (o is string s && stringId == s) || ReferenceEquals(target, o));
        }
    }

    public class Tweener : Tween
    {
        internal Action capture;
        internal Action<float> apply;
        internal Action makeFrom;

        internal Tweener()
        {
        }

        internal override void Startup()
        {
            if (capture != null)
            {
                capture();
            }
        }

        internal override void Apply(float p, bool fire)
        {
            apply(p);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Entry> entries = new List<Entry>();
        float time;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            if (t == null || t.sequenced || !t.active)
            {
                return this;
            }
            TweenManager.active.Remove(t);
            t.sequenced = true;
            t.playing = true;
            entries.Add(new Entry { at = duration, tween = t });
            duration += t.delay + t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            entries.Add(new Entry { at = duration, callback = callback });
            return this;
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone())
            {
                return true;
            }
            foreach (Entry e in entries)
            {
                if (e.tween != null && e.tween.TargetGone())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void Apply(float p, bool fire)
        {
            float to = p * duration;
            bool forward = to >= time;
            time = to;
            if (forward)
            {
                foreach (Entry e in entries)
                {
                    if (e.callback != null)
                    {
                        if (!e.fired && to >= e.at - Eps)
                        {
                            e.fired = true;
                            if (fire)
                            {
                                TweenManager.Call(e.callback);
                            }
                        }
                    }
                    else if (to >= e.at + e.tween.delay - Eps || e.tween.started)
                    {
                        e.tween.GotoAbs(to - e.at - e.tween.delay, fire);
                    }
                    if (!active)
                    {
                        return;
                    }
                }
                return;
            }
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                Entry e = entries[i];
                if (e.callback != null)
                {
                    if (to < e.at || to <= 0f)
                    {
                        e.fired = false;
                    }
                }
                else if (e.tween.started)
                {
                    e.tween.GotoAbs(to - e.at - e.tween.delay, false);
                }
            }
        }
    }

    /// Host side: lets EngineHost.Reset forget every tween.
    public static class TweenHost
    {
        /// Kills every tween and sequence silently and unhooks the frame loop.
        public static void Reset()
        {
            TweenManager.Reset();
        }
    }
}

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                UnityEngine.EngineHost.FrameTick += Tick;
            }
            active.Add(t);
            return t;
        }

        static void Tick(float dt)
        {
            // Tweens made during this tick are first advanced on the next one.
            foreach (Tween t in active.ToArray())
            {
                if (!t.active || t.sequenced)
                {
                    continue;
                }
                if (t.TargetGone())
                {
                    // Safe mode: a tween on a destroyed object dies without callbacks.
                    t.DoKill(false);
                    continue;
                }
                if (t.playing)
                {
                    t.Advance(dt);
                }
            }
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null)
            {
                return;
            }
            try
            {
                cb();
            }
            catch (Exception e)
            {
                // Like the library's safe mode, an error in a callback is logged and the tween goes on.
                UnityEngine.Debug.LogError("Tween callback error: " + e);
            }
        }

        internal static void Reset()
        {
            foreach (Tween t in active)
            {
                t.active = false;
            }
            active.Clear();
            UnityEngine.EngineHost.FrameTick -= Tick;
            hooked = false;
        }
    }

    internal static class EaseMath
    {
        internal static float Evaluate(Ease ease, float p)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack:
                    return p * p * ((s + 1f) * p - s);
                case Ease.OutBack:
                    p -= 1f;
                    return p * p * ((s + 1f) * p + s) + 1f;
                case Ease.OutSine:
                    return (float)Math.Sin(p * Math.PI / 2);
                case Ease.OutElastic:
                    return p <= 0f ? 0f : p >= 1f ? 1f : (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InOutBounce:
                    return p < 0.5f ? (1f - OutBounce(1f - 2f * p)) * 0.5f : OutBounce(2f * p - 1f) * 0.5f + 0.5f;
                default:
                    return p;
            }
        }

        static float OutBounce(float p)
        {
            const float n = 7.5625f, d = 2.75f;
            if (p < 1f / d)
            {
                return n * p * p;
            }
            if (p < 2f / d)
            {
                p -= 1.5f / d;
                return n * p * p + 0.75f;
            }
            if (p < 2.5f / d)
            {
                p -= 2.25f / d;
                return n * p * p + 0.9375f;
            }
            p -= 2.625f / d;
            return n * p * p + 0.984375f;
        }
    }
}
