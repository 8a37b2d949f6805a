/// <summary>
/// One note of the firmware's release notes.
/// </summary>
public class CHANGELIST_ITEM
{
    public string note;
}
