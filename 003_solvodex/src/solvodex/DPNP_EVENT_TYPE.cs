namespace solvodex
{
    /// <summary>
    /// The event a peripheral reports through DpnpUnity.DpnpHandleEventFunc. No caller names a value, so none is listed.
    /// </summary>
    public enum DPNP_EVENT_TYPE
    {
    }
}
