/// <summary>
/// A yes/no popup's answer.
/// </summary>
public delegate void OnClickDelegate(bool yes);
