/// <summary>
/// The input a back-key handler was posted for.
/// </summary>
public enum InputHandlerType
{
    BackKey,
    Both
}
