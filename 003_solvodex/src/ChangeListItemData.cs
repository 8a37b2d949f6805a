/// <summary>
/// The text a release-notes row shows.
/// </summary>
public class ChangeListItemData
{
    public string name;
}
