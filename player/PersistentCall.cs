// A button's listener that takes an argument, as the scene file keeps it: the handler's target, name and argument.
using UnityEngine;

namespace Player
{
    /// <summary>
    /// On the button's object, so that Instantiate points the copy's listener and target at the copies;
    /// the player reads it to name the handler that the button calls.
    /// </summary>
    public sealed class PersistentCall : MonoBehaviour
    {
        public Component target;
        public string method;
        public object argument;

        public void Call()
        {
            target.GetType().GetMethod(method, new[] { argument.GetType() }).Invoke(target, new[] { argument });
        }
    }
}
