/*
 * Stand-in for the engine's event types: parameterless listener lists (used by Button.onClick) and the
 * two-argument action that SceneManager.sceneLoaded uses.
 */
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Not [Serializable]: an instantiated copy starts without listeners.
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        // Calls the listeners registered when the call began; listeners may add or remove listeners meanwhile.
        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}
