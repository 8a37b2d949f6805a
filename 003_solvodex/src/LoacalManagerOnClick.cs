/// <summary>
/// A click on one of the local manager's tabs.
/// </summary>
public delegate void LoacalManagerOnClick();
