namespace solvodex
{
    /// <summary>
    /// A peripheral that SolvodexPeripheralManager calls once a frame and on pause and resume.
    /// </summary>
    public abstract class BasePeripheral
    {
        public abstract void DpnpUpdate();

        public abstract void DpnpPause();

        public abstract void DpnpResume();
    }
}
