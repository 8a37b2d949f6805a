namespace garvovel
{
    /// <summary>
    /// A controller state snapshot that an IControllerProvider fills.
    /// </summary>
    internal class ControllerState
    {
    }
}
