/*
 * Builds two input action maps in code, each action with a single binding. The Player map covers
 * moving, looking, jumping, firing, the Sin and Virtue abilities, the menu and a win key, while
 * the UI map holds only Menu. A new map starts disabled, so callers enable the one they want.
 * Since both maps bind Escape to Menu, which map is enabled decides whose Menu action responds.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: the Player map while playing and the UI map while a menu or the pause
/// panel is open.
/// </summary>
public class PlayerInputActions {
    public PlayerActions Player { get; } = new PlayerActions();
    public UIActions UI { get; } = new UIActions();

    public class PlayerActions {
        private readonly InputActionMap map = new InputActionMap("Player");
        public InputAction Move { get; }
        public InputAction Look { get; }
        public InputAction Jump { get; }
        public InputAction Fire { get; }
        public InputAction Sin { get; }
        public InputAction Virtue { get; }
        public InputAction Menu { get; }
        public InputAction Win { get; }

        public PlayerActions() {
            Move = map.AddAction("Move", binding: "<Gamepad>/leftStick");
            Look = map.AddAction("Look", binding: "<Mouse>/delta");
            Jump = map.AddAction("Jump", binding: "<Keyboard>/space");
            Fire = map.AddAction("Fire", binding: "<Mouse>/leftButton");
            Sin = map.AddAction("Sin", binding: "<Keyboard>/q");
            Virtue = map.AddAction("Virtue", binding: "<Keyboard>/e");
            Menu = map.AddAction("Menu", binding: "<Keyboard>/escape");
            Win = map.AddAction("Win", binding: "<Keyboard>/k");
        }

        /// <summary>
        /// Only the Player map exposes whether it is enabled; the UI map's state cannot be read
        /// from here.
        /// </summary>
        public bool enabled => map.enabled;

        public void Enable() {
            map.Enable();
        }

        public void Disable() {
            map.Disable();
        }
    }

    public class UIActions {
        private readonly InputActionMap map = new InputActionMap("UI");
        public InputAction Menu { get; }

        public UIActions() {
            Menu = map.AddAction("Menu", binding: "<Keyboard>/escape");
        }

        public void Enable() {
            map.Enable();
        }

        public void Disable() {
            map.Disable();
        }
    }
}
