using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions. Unity's Input System generates this class from them.
/// </summary>
public class Controls
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move"); // float axis: -1 left, 1 right
        public InputAction Jump { get; } = new InputAction("Jump");
        public InputAction Attack1 { get; } = new InputAction("Attack1");
        public InputAction Direction { get; } = new InputAction("Direction"); // Vector2

        public InputAction[] All { get { return new[] { Move, Jump, Attack1, Direction }; } }
    }

    public void Enable()
    {
        foreach (var action in Player.All) { action.Enable(); }
    }

    public void Disable()
    {
        foreach (var action in Player.All) { action.Disable(); }
    }
}
