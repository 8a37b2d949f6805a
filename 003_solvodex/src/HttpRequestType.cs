/// <summary>
/// The account server requests AccountManager sends.
/// </summary>
public enum HttpRequestType
{
    LOGIN_SERVER,
    LOGOUT_SERVER
}
