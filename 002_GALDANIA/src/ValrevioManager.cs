using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace GALDANIA
{
    /// <summary>
    /// Part of a CV1 Pro set whose version the device on the cable reports: the base station and
    /// the controllers it reaches over its radio link, and itself.
    /// </summary>
    public enum EQuerryType
    {
        eQuerryBaseStation,
        eQuerryLeftHand,
        eQuerryRightHand,
        eQuerrySelf
    }

    /// <summary>
    /// make: 1 connected, 2 version read, 3 progress percent, 4 update finished, 5 disconnected,
    /// 6 failed. deviceType: 1 base station, 2 headset, 3 controller.
    /// </summary>
    public delegate void UImsgHandler(int make, float percent, string version, int deviceType);

    /// <summary>
    /// Drives the CV1 Pro devices over the device library. A watch thread opens the device that
    /// comes onto the cable, reads its version and those of the parts it reaches wirelessly, and
    /// reports it going away. StartUpdate flashes the wireless parts below their configured
    /// version, then the device itself. Status goes to UImsg from the watch thread. The CV1
    /// entry points of the device library are not shown by the project's code: the names below
    /// are chosen here.
    /// </summary>
    public class ValrevioManager
    {
        private const int PollMs = 500;

        /// <summary>
        /// Opens the CV1 Pro device on the cable; returns its type, or 0 when there is none.
        /// </summary>
        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int open_CV1_Device();

        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool is_CV1_Connected();

        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern void close_CV1_Device();

        /// <summary>
        /// Writes the version of the part, e.g. "1.5", into version; false when the part does not
        /// answer.
        /// </summary>
        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool query_CV1_Version(EQuerryType part, StringBuilder version, int size);

        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool upgrade_CV1_Hardware(EQuerryType part, string path);

        /// <summary>
        /// Returns 0 while the flash started by upgrade_CV1_Hardware runs, 1 when it succeeded and
        /// -1 when it failed; percent is its progress.
        /// </summary>
        [DllImport(DLLManager.DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int get_CV1_UpgradeState(out float percent);

        private readonly object _lock = new object();
        private Thread _worker;
        private bool _running;
        private volatile bool _updateRequested;
        private int _deviceType;
        private readonly Dictionary<EQuerryType, string> _versions = new Dictionary<EQuerryType, string>();

        public event UImsgHandler UImsg;

        /// <summary>
        /// True while a part reached over the radio link is flashed; the finish of such a part is
        /// not the end of the update.
        /// </summary>
        public bool WirelessUpgrade { get; private set; }

        /// <summary>
        /// Parts of the connected device whose version was read.
        /// </summary>
        public List<EQuerryType> DevVersionInfo_EQuerryType { get; } = new List<EQuerryType>();

        /// <summary>
        /// Starts watching for a device; does nothing while the watch runs.
        /// </summary>
        public void StartValrevioDevice()
        {
            lock (_lock)
            {
                _running = true;
                if (_worker == null)
                {
                    _worker = new Thread(Watch);
                    _worker.IsBackground = true;
                    _worker.Start();
                }
            }
        }

        /// <summary>
        /// Ends the watch: the watch thread closes the device and stops after its current step.
        /// May be called from a UImsg handler.
        /// </summary>
        public void StopValrevioDevice()
        {
            lock (_lock)
            {
                _running = false;
            }
        }

        /// <summary>
        /// Asks the watch thread to flash the connected device.
        /// </summary>
        public void StartUpdate()
        {
            _updateRequested = true;
        }

        private void Watch()
        {
            while (true)
            {
                lock (_lock)
                {
                    if (!_running)
                    {
                        CloseDevice();
                        _worker = null;
                        return;
                    }
                }

                if (_updateRequested)
                {
                    _updateRequested = false;
                    Upgrade();
                }
                else if (_deviceType == 0)
                {
                    _deviceType = open_CV1_Device();
                    if (_deviceType != 0)
                    {
                        Raise(1, 0f, "", _deviceType);
                        ReadVersions();
                    }
                }
                else if (!is_CV1_Connected())
                {
                    CloseDevice();
                    Raise(5, 0f, "", 0);
                }
                Thread.Sleep(PollMs);
            }
        }

        private void ReadVersions()
        {
            EQuerryType[] parts = { EQuerryType.eQuerrySelf, EQuerryType.eQuerryBaseStation, EQuerryType.eQuerryLeftHand, EQuerryType.eQuerryRightHand };
            foreach (EQuerryType part in parts)
            {
                StringBuilder version = new StringBuilder(32);
                if (query_CV1_Version(part, version, version.Capacity))
                {
                    _versions[part] = version.ToString();
                    DevVersionInfo_EQuerryType.Add(part);
                    if (part == EQuerryType.eQuerrySelf)
                    {
                        Raise(2, 0f, version.ToString(), _deviceType);
                    }
                }
            }
        }

        private void Upgrade()
        {
            if (_deviceType == 0)
            {
                Raise(6, 0f, "", 0);
                return;
            }
            // The wireless parts go first, since they are reached through the device itself.
            List<EQuerryType> parts = new List<EQuerryType>();
            foreach (EQuerryType part in DevVersionInfo_EQuerryType)
            {
                if (part != EQuerryType.eQuerrySelf && IsOlder(part))
                {
                    parts.Add(part);
                }
            }
            parts.Add(EQuerryType.eQuerrySelf);

            foreach (EQuerryType part in parts)
            {
                WirelessUpgrade = part != EQuerryType.eQuerrySelf;
                if (!Flash(part))
                {
                    WirelessUpgrade = false;
                    Raise(6, 0f, "", _deviceType);
                    return;
                }
                Raise(4, 100f, "", _deviceType);
            }
        }

        /// <summary>
        /// A version that does not parse counts as older, as an unknown version does in the wizard.
        /// </summary>
        private bool IsOlder(EQuerryType part)
        {
            float latest = part == EQuerryType.eQuerryBaseStation ? GlobalManagercs.CV1_basestation : GlobalManagercs.CV1_controller;
            float version;
            if (!float.TryParse(_versions[part], NumberStyles.Float, CultureInfo.InvariantCulture, out version))
            {
                return true;
            }
            return version < latest;
        }

        private bool Flash(EQuerryType part)
        {
            if (!upgrade_CV1_Hardware(part, GlobalManagercs.firmwareFilePath + FirmwareFile(part)))
            {
                return false;
            }
            while (true)
            {
                Thread.Sleep(PollMs);
                float percent;
                int state = get_CV1_UpgradeState(out percent);
                Raise(3, percent, "", _deviceType);
                if (state != 0)
                {
                    return state > 0;
                }
            }
        }

        private string FirmwareFile(EQuerryType part)
        {
            if (part == EQuerryType.eQuerryBaseStation || (part == EQuerryType.eQuerrySelf && _deviceType == 1))
            {
                return GlobalManagercs.CV1_BASE;
            }
            if (part == EQuerryType.eQuerrySelf && _deviceType == 2)
            {
                return GlobalManagercs.CV1_HEAD;
            }
            return GlobalManagercs.CV1_HAND;
        }

        private void CloseDevice()
        {
            if (_deviceType != 0)
            {
                close_CV1_Device();
                _deviceType = 0;
            }
            _versions.Clear();
            DevVersionInfo_EQuerryType.Clear();
        }

        private void Raise(int make, float percent, string version, int deviceType)
        {
            UImsgHandler handler = UImsg;
            if (handler != null)
            {
                handler(make, percent, version, deviceType);
            }
        }
    }
}
