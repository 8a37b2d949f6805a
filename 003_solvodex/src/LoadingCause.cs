/// <summary>
/// Why the loading animation runs; each cause has its own stop condition.
/// </summary>
public enum LoadingCause
{
    _Stuck,
    _Not_Prepared
}
