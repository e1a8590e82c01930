// Stand-in for the engine's input system: the host performs actions and holds values by action name.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem {
    public class InputActionMap {
        internal static readonly List<InputActionMap> all = new List<InputActionMap>();
        internal readonly List<InputAction> actions = new List<InputAction>();
        public bool enabled { get; private set; }

        // The map's name and the action's binding are not used: the host feeds input by action name.
        public InputActionMap(string name) {
            all.Add(this);
        }

        public InputAction AddAction(string name, string binding = null) {
            InputAction action = new InputAction(name, this);
            actions.Add(action);
            return action;
        }

        public void Enable() {
            enabled = true;
        }

        public void Disable() {
            enabled = false;
        }
    }

    public class InputAction {
        public readonly string name;
        internal readonly InputActionMap map;
        internal object value;
        public event Action<CallbackContext> performed;

        internal InputAction(string name, InputActionMap map) {
            this.name = name;
            this.map = map;
        }

        public TValue ReadValue<TValue>() where TValue : struct => map.enabled && value is TValue v ? v : default;

        // A handler on a destroyed object is skipped, where the engine would stop it with an error.
        internal void Perform() {
            foreach (Action<CallbackContext> handler in performed?.GetInvocationList() ?? Array.Empty<Delegate>()) {
                if (!(handler.Target is Object target && target == null)) {
                    handler(new CallbackContext());
                }
            }
        }

        public struct CallbackContext { }
    }

    public class PlayerInput : MonoBehaviour {
        public string currentActionMapName { get; private set; }

        public void SwitchCurrentActionMap(string mapNameOrId) {
            currentActionMapName = mapNameOrId;
        }
    }
}

namespace UnityEngine.InputSystem.Controls {
    // Imported by PlayerMovement; the stand-in has no controls, as input comes by action name.
    internal class NoControls { }
}
