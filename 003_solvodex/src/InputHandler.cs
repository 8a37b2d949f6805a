/// <summary>
/// A back-key handler; returns whether it closed something.
/// </summary>
public delegate bool InputHandler();
