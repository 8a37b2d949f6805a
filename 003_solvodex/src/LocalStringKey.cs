/// <summary>
/// String ids named in code; each value is its id in the string table.
/// </summary>
public enum LocalStringKey
{
    ID_51459 = 51459,
    ID_51460 = 51460
}
