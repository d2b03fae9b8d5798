// Stand-in for the main-thread dispatcher plug-in (AllInOneMainThreadDispatcher): queued actions run on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllInOneMainThreadDispatcher : MonoBehaviour
{
    static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

    public void Enqueue(Action action)
    {
        Later(action);
    }

    /// Runs the action on the next frame's EngineHost.FrameTick; the other stand-ins use it for their callbacks.
    internal static void Later(Action action)
    {
        lock (queue)
        {
            queue.Add(new KeyValuePair<int, Action>(EngineHost.FrameCount, action));
        }
        EngineHost.FrameTick -= Tick;
        EngineHost.FrameTick += Tick;
    }

    static void Tick(float deltaTime)
    {
        List<Action> due = new List<Action>();
        lock (queue)
        {
            // Items queued in this frame wait for the next; items from before an EngineHost.Reset are dropped.
            queue.RemoveAll(q => q.Key > EngineHost.FrameCount);
            foreach (var q in queue)
            {
                if (q.Key < EngineHost.FrameCount)
                {
                    due.Add(q.Value);
                }
            }
            queue.RemoveAll(q => q.Key < EngineHost.FrameCount);
        }
        foreach (Action action in due)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                EngineHost.Exceptions.Add(e);
                Debug.LogException(e);
            }
        }
    }
}
