/*
 * Delegates for in-game clicks and input mode selection; MouseKeyboard is the only input mode.
 */
using Cyrotor.Unity.View;

public delegate void InGameClickDownEventHandler(MouseButton mouseButton);

public delegate void InputModeSelectedEventHandler();

public enum InputMode
{
    MouseKeyboard
}
