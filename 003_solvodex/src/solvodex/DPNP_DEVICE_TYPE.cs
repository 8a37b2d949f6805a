namespace solvodex
{
    /// <summary>
    /// The kinds of peripheral DpnpUnity opens by index; the SolvodexUnity library numbers them in this order.
    /// </summary>
    public enum DPNP_DEVICE_TYPE
    {
        DPNP_DEVICE_TYPE_KEYMOUSE,
        DPNP_DEVICE_TYPE_POLARIS
    }
}
