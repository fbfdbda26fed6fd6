// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions with performed and canceled events,
// and the host's keyboard, which performs or cancels every enabled action of a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        public readonly string name;
        public event Action<CallbackContext> performed, canceled;

        public InputAction(string name) { this.name = name; }

        public void Enable() { if (!enabledActions.Contains(this)) { enabledActions.Add(this); } }
        public void Disable() { enabledActions.Remove(this); }

        public struct CallbackContext
        {
            internal object value;
            public T ReadValue<T>() { return (T)value; }
        }

        internal static void Raise(string name, bool perform, object value)
        {
            foreach (var action in enabledActions.Where(a => a.name == name).ToList())
            {
                (perform ? action.performed : action.canceled)?.Invoke(new CallbackContext { value = value });
            }
        }
    }

    public static class Keyboard
    {
        public static void Press(string action, object value) { InputAction.Raise(action, true, value); }
        public static void Release(string action) { InputAction.Raise(action, false, null); }
    }
}
