/// <summary>
/// A popup's callback with no result, e.g. when a tip disappears or a wait times out.
/// </summary>
public delegate void OnCallbackDelegate();
