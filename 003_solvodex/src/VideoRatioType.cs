/// <summary>
/// Screen ratio; the names are also the names of the ratio buttons. Default follows the source.
/// </summary>
public enum VideoRatioType
{
    Default,
    _4T3,
    _16T9
}
