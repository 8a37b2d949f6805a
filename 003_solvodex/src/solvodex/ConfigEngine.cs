/*
 * Logs the Unity and plugin versions, then sets Unity's target frame rate from a native
 * "refresh_rate" setting.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace solvodex
{
    public class ConfigEngine
    {
        public static void Init()
	    {
            Debug.Log("Unity Version: " + Application.unityVersion);
            Debug.Log("Unity Plugin Version: " + SolvodexManager.IxdavioUnityVersion);
            string strRefreshRateKey = "refresh_rate";
            var unmanagedStr = Marshal.StringToHGlobalAnsi(strRefreshRateKey);
            // The float is truncated before integer division, so 70 with minimumVsync 2 gives 35,
            // and any remainder is dropped.
            Application.targetFrameRate = ((int)Composer.DpnuGetFloatValue(unmanagedStr, 70)) / SolvodexManager.minimumVsync;
        }
    }
}
