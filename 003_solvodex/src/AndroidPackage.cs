/// <summary>
/// An installed or cloud Android app: its package and display names, and the usage count and time
/// ApplicationManager orders the app list by.
/// </summary>
public class AndroidPackage
{
    public string packageName;
    public string appName;
    public int pkgusage;
    public long pkgtime;
}
