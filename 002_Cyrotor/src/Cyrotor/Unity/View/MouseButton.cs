namespace Cyrotor.Unity.View
{
    /// <summary>
    /// The mouse buttons, numbered as the engine numbers them (0 left, 1 right, 2 middle).
    /// </summary>
    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }
}
