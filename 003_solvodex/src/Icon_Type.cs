/// <summary>
/// Where a popup's icon comes from. No_Icon is the other spelling of None_Icon.
/// </summary>
public enum Icon_Type
{
    None_Icon,
    Texture_Icon,
    Url_Icon,
    Local_Icon,
    No_Icon = None_Icon
}
