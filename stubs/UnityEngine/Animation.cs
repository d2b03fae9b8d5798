// Stand-in for the engine's Animator: it records the states played and fires the animation events that the
// player's prefabs give it (AddEvent, host side) after their time of game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        private class AnimEvent
        {
            public string state;
            public float time;
            public string function;
        }

        private class Pending
        {
            public Animator animator;
            public float left;
            public string function;
        }

        private static readonly List<Pending> pending = new List<Pending>();

        private AnimEvent[] events = new AnimEvent[0];

        public Animator()
        {
            ActivityWatch.Add(this, Activity);
        }

        /// <summary>Host side: the last state played (or bool set true), and how many were.</summary>
        public string LastPlayed;
        public int PlayCount;

        /// <summary>
        /// Host side: when the state or bool/trigger of that name is entered ("" or null: when the animator is
        /// enabled), after time seconds the method functionName is called on every MonoBehaviour of the object.
        /// </summary>
        public void AddEvent(string stateOrTrigger, float time, string functionName)
        {
            List<AnimEvent> list = new List<AnimEvent>(events);
            list.Add(new AnimEvent { state = stateOrTrigger ?? "", time = time, function = functionName });
            events = list.ToArray();
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName, true);
        }

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                Enter(name, true);
            }
        }

        /// <summary>Enabled: the default state plays (its events have the name ""); disabled: the events due are dropped.</summary>
        private void Activity(bool live)
        {
            if (live)
            {
                Enter("", false);
            }
            else
            {
                Cancel();
            }
        }

        private void Cancel()
        {
            pending.RemoveAll(p => ReferenceEquals(p.animator, this));
        }

        /// <summary>Entering a state drops the events still due from the previous one.</summary>
        private void Enter(string state, bool record)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            ActivityWatch.MarkLive(this);
            if (record)
            {
                LastPlayed = state;
                PlayCount++;
            }
            Cancel();
            foreach (AnimEvent e in events)
            {
                if (e.state == (state ?? ""))
                {
                    pending.Add(new Pending { animator = this, left = e.time, function = e.function });
                }
            }
            if (pending.Count > 0)
            {
                EngineHost.FrameTick -= Tick;
                EngineHost.FrameTick += Tick;
            }
        }

        /// <summary>Counts game time for the animators that are active and enabled; fires the due events.</summary>
        private static void Tick(float deltaTime)
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.animator == null)
                {
                    pending.Remove(p);
                    continue;
                }
                if (!p.animator.isActiveAndEnabled)
                {
                    continue;
                }
                p.left -= deltaTime;
                if (p.left <= 1e-5f && pending.Remove(p))
                {
                    p.animator.Send(p.function);
                }
            }
            if (pending.Count == 0)
            {
                EngineHost.FrameTick -= Tick;
            }
        }

        /// <summary>Calls the method of that name, private too, on each MonoBehaviour of the object, as the core sends messages.</summary>
        private void Send(string function)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                EngineHost.Send(behaviour, function);
            }
        }
    }

    /// <summary>
    /// Host side: the core sends OnEnable/OnDisable to MonoBehaviours only, so the engine's own behaviours here
    /// (Animator, AudioSource) learn once a frame when they start or stop being active and enabled (prefab assets never do).
    /// </summary>
    internal static class ActivityWatch
    {
        private static readonly List<KeyValuePair<Behaviour, Action<bool>>> watched = new List<KeyValuePair<Behaviour, Action<bool>>>();
        private static readonly HashSet<Behaviour> live = new HashSet<Behaviour>(ReferenceEqualityComparer.Instance);

        internal static void Add(Behaviour behaviour, Action<bool> changed)
        {
            watched.Add(new KeyValuePair<Behaviour, Action<bool>>(behaviour, changed));
            EngineHost.FrameTick -= Tick;
            EngineHost.FrameTick += Tick;
        }

        /// <summary>Counts the behaviour as active already (it was used while active), so no enable follows.</summary>
        internal static void MarkLive(Behaviour behaviour)
        {
            live.Add(behaviour);
        }

        private static void Tick(float deltaTime)
        {
            foreach (KeyValuePair<Behaviour, Action<bool>> w in watched.ToArray())
            {
                bool gone = w.Key == null;
                bool now = !gone && !w.Key.gameObject.isAsset && w.Key.isActiveAndEnabled;
                if (gone)
                {
                    watched.Remove(w);
                }
                if (now ? live.Add(w.Key) : live.Remove(w.Key))
                {
                    w.Value(now);
                }
            }
        }
    }
}
