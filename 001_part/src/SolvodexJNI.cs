/*
 * Gives managed code direct calls into native device services: event reporting, installed apps,
 * brightness and volume, battery, Wi-Fi and Bluetooth, stored preferences, account data, local
 * files and video playback. Apart from LaunchApp, which forwards to a native launch and then
 * reports an event, every method is an extern whose arguments the runtime marshals on each call.
 * Native-to-managed traffic runs through the delegate-taking registration calls. The caller must
 * keep those delegate objects referenced for as long as native code may invoke them, because the
 * garbage collector does not track the native copy. Text returned as IntPtr is neither converted
 * nor freed here; callers turn it into strings themselves.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Static P/Invoke bindings into two native libraries, "almevel_unity" and "E3_Backend", plus
/// one managed wrapper. Every extern here must match the native export name and signature exactly,
/// or the call fails at run time with EntryPointNotFoundException rather than at build time.
/// </summary>
public class SolvodexJNI {

	/// <summary>
	/// String keys passed as the name argument of the event calls, as LaunchApp does with
	/// TONGJI_11. They reach native code verbatim, so editing a value changes the key the native
	/// side receives.
	/// </summary>
	public const string TONGJI_1 = "recommend_lt";
	public const string TONGJI_2 = "recommend_rt";
	public const string TONGJI_3 = "recommend_lb";
	public const string TONGJI_4 = "recommend_mb";
	public const string TONGJI_5 = "recommend_rb";
	public const string TONGJI_6 = "local_video_pl";
	public const string TONGJI_7 = "local_video_du";
	public const string TONGJI_8 = "net_video_pl";
	public const string TONGJI_9 = "net_video_du";
	public const string TONGJI_10 = "net_video_dl";
	public const string TONGJI_11 = "app_pl";
	public const string TONGJI_12 = "app_du";
	public const string TONGJI_13 = "app_dl";
	public const string TONGJI_14 = "3d_video_op";
	public const string TONGJI_15 = "360_video_op";
	public const string TONGJI_16 = "market_op";
	public const string TONGJI_17 = "3d_recommed_lt";
	public const string TONGJI_18 = "3d_recommed_rt";
	public const string TONGJI_19 = "3d_recommed_md";
	public const string TONGJI_20 = "3d_recommed_lb";
	public const string TONGJI_21 = "3d_recommed_rb";
	public const string TONGJI_22 = "360_recommend_lt";
	public const string TONGJI_23 = "360_recommend_rt";
	public const string TONGJI_24 = "360_recommend_md";
	public const string TONGJI_25 = "360_recommend_lb";
	public const string TONGJI_26 = "360_recommend_rb";
	public const string TONGJI_27 = "3d_ranking";
	public const string TONGJI_28 = "360_ranking";
	public const string TONGJI_29 = "3d_list";
	public const string TONGJI_30 = "360_list";
	public const string TONGJI_31 = "favorite";
	public const string TONGJI_32 = "history";
	public const string TONGJI_33 = "app_recommed_lt";
	public const string TONGJI_34 = "app_recommed_rt";
	public const string TONGJI_35 = "app_recommed_md";
	public const string TONGJI_36 = "app_recommed_lb";
	public const string TONGJI_37 = "app_recommed_rb";
	public const string TONGJI_38 = "app_ranking";
	public const string TONGJI_39 = "app_list";
	public const string TONGJI_40 = "video_live";

	/// <summary>
	/// Holds the same text as the library name in the E3_Backend imports, but those attributes
	/// spell the name out themselves, so changing this constant alone redirects no call.
	/// </summary>
	private const string _platform = "E3_Backend";

	/// <summary>
	/// The runtime loads the library lazily, on the first call to any of its imports, using
	/// platform naming (libalmevel_unity.so on Android); a missing library throws
	/// DllNotFoundException at that call.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void OnPageChanged(string name, string label);

	[DllImport("almevel_unity")]
	public static extern void OnEvent(string name, string label);

	[DllImport("almevel_unity")]
	public static extern void OnEventStart(string name, string label);

	[DllImport("almevel_unity")]
	public static extern void OnEventEnd(string name, string label);

	[DllImport("almevel_unity")]
	public static extern int GetInstalledAppNum();

	/// <summary>
	/// By default a bool return or parameter marshals as a 4-byte Win32 BOOL, so each bool in these
	/// signatures and callbacks must be a 32-bit value on the native side.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern bool IsAppExist(string packageName);

	/// <summary>
	/// A blittable byte[] is pinned and passed as a pointer that native code writes into, and the
	/// writes are visible afterwards. No length goes with it, so the caller must allocate room for
	/// the longest value; GetAppName below has the same requirement.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void GetPackageName(Int32 index, byte[] buffer);
	
	[DllImport("almevel_unity")]
	public static extern void GetAppName(Int32 index, byte[] buffer);

	/// <summary>
	/// Returns the icon's byte length and reports its dimensions through the out parameters; these
	/// three outputs line up with GetAppIcon's bufSize, width and height parameters.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern int GetAppIconLength(string packageName, out Int32 width, out Int32 height);

	/// <summary>
	/// The icon arrives through the callback rather than as a return value, so the delegate passed
	/// here must stay referenced until native code has invoked it.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void GetAppIcon(string packageName, int bufSize, Int32 width, Int32 height, IconBufferCallback callback);
	
	/// <summary>
	/// itemsPtr is a native address, not a managed array; copy buflen bytes from it with
	/// Marshal.Copy before using them as pixel data.
	/// </summary>
	public delegate void IconBufferCallback(IntPtr itemsPtr, Int32 width, Int32 height, Int32 buflen);

	public delegate void CHandleAppCallback(IntPtr itemsPtr, int type);

	[DllImport("almevel_unity")]
	public static extern void BrightnessUp();
	
	[DllImport("almevel_unity")]
	public static extern void BrightnessDown();
	
	[DllImport("almevel_unity")]
	public static extern int GetBrightnessLevel();
	
	[DllImport("almevel_unity")]
	public static extern void SetBrightnessLevel(int val);

	[DllImport("almevel_unity")]
	public static extern int GetMaxSystemVolume();

	[DllImport("almevel_unity")]
	public static extern float GetSystemVolume();

	[DllImport("almevel_unity")]
	public static extern void SetSystemVolume(float percent);

	[DllImport("almevel_unity")]
	public static extern void SystemVolumeUp();
	
	[DllImport("almevel_unity")]
	public static extern void SystemVolumeDown();

	/// <summary>
	/// The registered callback carries no value, so the new level has to be read with a separate
	/// call such as GetSystemVolume.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void SetVolumeChangedCallback(CSVolumeChangedcallback callback);
		
	public delegate void CSVolumeChangedcallback();

	[DllImport("almevel_unity")]
	public static extern void SetKeyCodeVolumeCallback(CKeyCodeVolumeCallback callback);
	
	public delegate void CKeyCodeVolumeCallback(int volumeEvent);

	[DllImport("almevel_unity")]
	public static extern void SetNewDeviceCallback(CNewDeviceCallback callback);

	/// <summary>
	/// mountPath arrives as a raw pointer; convert it with Marshal.PtrToStringAnsi or similar
	/// inside the callback.
	/// </summary>
	public delegate void CNewDeviceCallback(IntPtr mountPath, bool isMounted);

	[DllImport("almevel_unity")]
	public static extern int GetBatteryLevel();

	[DllImport("almevel_unity")]
	public static extern int GetBatteryStatus();

	[DllImport("almevel_unity")]
	public static extern int GetPowerPlugged();

	[DllImport("almevel_unity")]
	public static extern int GetConnectStatus();

	/// <summary>
	/// Declared as IntPtr instead of string because a string return would make the marshaler copy
	/// the text and then release the native buffer with CoTaskMemFree. With IntPtr, ownership stays
	/// with native code and the caller converts the pointer with Marshal.PtrToStringAnsi.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern IntPtr GetSystemProperties(string name, string defaultValue);
	
	[DllImport("almevel_unity")]
	public static extern void OneClickRemoval();

	[DllImport("almevel_unity")]
	public static extern void RebootUpgrade();
	
	[DllImport("almevel_unity")]
	public static extern void FactoryReset();

	[DllImport("almevel_unity")]
	public static extern void LaunchAndroidApp(string packageName, string appName);

	[DllImport("almevel_unity")]
	public static extern void InstallAndroidApp(string package, string dataUri);
	
	[DllImport("almevel_unity")]
	public static extern void DeleteAndroidApp(string packageName);
	
	/// <summary>
	/// Requests the launch first and then reports TONGJI_11 with the app name as label, so an
	/// exception from the launch import means no event is sent. For example, LaunchApp(pkg,
	/// "Gallery") ends with OnEvent("app_pl", "Gallery").
	/// </summary>
	public static void LaunchApp(string pkgName, string appName) 
	{
		LaunchAndroidApp(pkgName, appName);
		OnEvent(TONGJI_11, appName);
	}

	[DllImport("almevel_unity")]
	public static extern bool IsSystemApp(string package);
		
	[DllImport("almevel_unity")]
	public static extern void SetHeadSetCallback(CHeadSetCallback callback);
		
	public delegate void CHeadSetCallback();
	
	[DllImport("almevel_unity")]
	public static extern void SetScreenStateCallback(CScreenStateCallback callback);
		
	public delegate void CScreenStateCallback(bool screenOn);	

	[DllImport("almevel_unity")]
	public static extern void SetBatteryCallback(CSBatteryCallback callback);

	public delegate void CSBatteryCallback(int level, int status, int plugged);

	[DllImport("almevel_unity")]
	public static extern void SetConnectionCallback(CSConnectionCallback callback);

	public delegate void CSConnectionCallback(int status);

	[DllImport("almevel_unity")]
	public static extern void SetCPUTempStateCallback(CCPUTempStateCallback callback);
		
	public delegate void CCPUTempStateCallback(bool isCPUTempHigh);

	[DllImport("almevel_unity")]
	public static extern int GetIsForceUpgrade();

	[DllImport("almevel_unity")]
	public static extern int GetFotaBatteryDemand();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetReleaseVersion();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetReleaseNotes();

	[DllImport("almevel_unity")]
	public static extern void SetFotaUpdateCallback(CSFotaUpdateCallback callback);

	public delegate void CSFotaUpdateCallback(int status);

	[DllImport("almevel_unity")]
	public static extern void SetCleanedMemoryCallback(CSCleanedMemoryCallback callback);
		
	/// <summary>
	/// size is pointer-sized: 4 bytes in a 32-bit process and 8 in a 64-bit one. Read it with
	/// ToInt64, because ToInt32 throws OverflowException for values beyond the 32-bit range.
	/// </summary>
	public delegate void CSCleanedMemoryCallback(IntPtr size);

	[DllImport("almevel_unity")]
	public static extern void StartPlayActivity(string url, string name, int nMode, bool blive);

	[DllImport("almevel_unity")]
	public static extern bool IsJobFinished(int type);//TypeJob 

	[DllImport("E3_Backend")]
	public static extern int GetTotalFileNum();

	[DllImport ("E3_Backend")]
	public static extern void QueryLocalFiles(string path, int type);//PathType

	/// <summary>
	/// Omitting the optional callback passes a null function pointer to native code. A callback
	/// that is supplied must stay referenced until it has fired.
	/// </summary>
	[DllImport ("E3_Backend")]
	public static extern void DeleteLocalFile(string path, CFileDeleteCallback callback = null);

	public delegate void CFileDeleteCallback(bool success, IntPtr file);

	[DllImport ("E3_Backend")]
	public static extern void SetFileManagerCallback(CFileManagerCallback callback);

	public delegate void CFileManagerCallback(int type, bool success);
	
	/// <summary>
	/// index reaches native code unchecked; nothing on the managed side validates its range.
	/// </summary>
	[DllImport ("E3_Backend")]
	public static extern IntPtr GetFilePath(int index);
	
	/// <summary>
	/// ulong lets file lengths beyond the 32-bit range come through intact, and the native export
	/// must return a 64-bit unsigned value to match.
	/// </summary>
	[DllImport ("E3_Backend")]
	public static extern ulong GetFileLength(int index);

	[DllImport ("E3_Backend")]
	public static extern int GetFileType(int index);

	[DllImport("almevel_unity")]
	public static extern void StartWifiP2PListen();
	
	[DllImport("almevel_unity")]
	public static extern void StopWifiP2PListen();
	
	[DllImport("almevel_unity")]
	public static extern bool GetWifiP2PListenStatus();

	[DllImport("almevel_unity")]
	public static extern void SetUserBindInfoCallback(CUserBindInfoCallback callback);

	public delegate void CUserBindInfoCallback();

	[DllImport("almevel_unity")]
	public static extern void SaveMachineId(string machineId);
	
	[DllImport("almevel_unity")]
	public static extern bool IsMachineBound();
	
	/// <summary>
	/// Like the other account getters around it, returns a native string pointer that this class
	/// does not free; see GetSystemProperties for the conversion.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern IntPtr GetMachineID();
	
	[DllImport("almevel_unity")]
	public static extern IntPtr GetUserID();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetUserName();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetUserAvatar();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetUserNickname();
	
	[DllImport("almevel_unity")]
	public static extern IntPtr GetPassword();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetSerialNo();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetTips();

	[DllImport("almevel_unity")]
	public static extern IntPtr GetPackageNameFromApk(string apk);

	[DllImport("almevel_unity")]
	public static extern bool IsWifiEnable();

	[DllImport("almevel_unity")]
	public static extern bool WifiOnOff();

	/// <summary>
	/// Typed as Delegate, so the compiler checks nothing about the callback's signature. The
	/// marshaler uses the runtime type of the instance passed, and a mismatch shows up only when
	/// native code calls it.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void SetWifiStatusCallback(Delegate callback);

	public delegate void CWifiOrBTStatusCallback(int state, IntPtr name);

	[DllImport("almevel_unity")]
	public static extern bool WifiConnect(string Label, string Key, string capabilities);

	[DllImport("almevel_unity")]
	public static extern bool WifiForget(string Label);

	[DllImport("almevel_unity")]
	public static extern IntPtr GetConnectedWifiName();

	[DllImport("almevel_unity")]
	public static extern int GetWifiScanResultNumber();

	/// <summary>
	/// The caller supplies and later frees the unmanaged buffer, for example one from
	/// Marshal.AllocHGlobal. No size argument goes with it, so it must be large enough for whatever
	/// native code writes.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void GetWifiScanList(IntPtr buffer);

	[DllImport("almevel_unity")]
	public static extern int CheckWifiState();

	[DllImport("almevel_unity")]
	public static extern void SetBluetoothStateCallback(Delegate callback);

	[DllImport("almevel_unity")]
	public static extern bool BluetoothOnOff();

	/// <summary>
	/// Same buffer ownership as GetWifiScanList; the int result comes back separately from what is
	/// written into the buffer.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern int GetBluetoothScannedDev(IntPtr buffer);

	[DllImport("almevel_unity")]
	public static extern bool BluetoothConnect(string name);
	
	[DllImport("almevel_unity")]
	public static extern bool IsBluetoothEnable();

	[DllImport("almevel_unity")]
	public static extern void RestartBluetoothDiscovery();

	[DllImport("almevel_unity")]
	public static extern int CheckBluetoothState();

	/// <summary>
	/// The result is a native pointer, so the caller must convert it before use.
	/// </summary>
	[DllImport("E3_Backend")]
	public static extern IntPtr GetEncryptUrl(string url, string timestamp, string version);

	[DllImport("E3_Backend")]
	public static extern void ReleasePointerMemory(IntPtr memaddr);

	[DllImport("almevel_unity")]
	public static extern void UserUnBind();
	
	[DllImport("almevel_unity")]
	public static extern void UserBindConfirm(bool bind);
	
	[DllImport("almevel_unity")]
	public static extern void StartActivity(string packageName, string intent, string dataType, string dataURI);
	
	[DllImport("almevel_unity")]
	public static extern void SharedPreferencesSetString(string file, string key, string value);

	/// <summary>
	/// Only the string getter returns IntPtr; the int and long getters below return their values
	/// directly.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern IntPtr SharedPreferencesGetString(string file, string key);
	
	[DllImport("almevel_unity")]
	public static extern void SharedPreferencesSetInt(string file, string key, int value);
	
	[DllImport("almevel_unity")]
	public static extern int SharedPreferencesGetInt(string file, string key);
	
	[DllImport("almevel_unity")]
	public static extern void SharedPreferencesSetLong(string file, string key, long value);
	
	[DllImport("almevel_unity")]
	public static extern long SharedPreferencesGetLong(string file, string key);
	
	[DllImport("almevel_unity")]
	public static extern void SharedPreferencesRemove(string file, string key);

	[DllImport("almevel_unity")]
	public static extern bool IsKeySaved(string label);
	
	[DllImport("almevel_unity")]
	public static extern int GetWifiConnectionState();
	
	[DllImport("almevel_unity")]
	public static extern int GetConnectedRssiLevel();
	
	[DllImport("almevel_unity")]
	public static extern int GetAppBuyStatus();
	
	[DllImport("almevel_unity")]
	public static extern void SetM3U8FileInfo(string id, string file, string segfile);
	
	[DllImport("almevel_unity")]
	public static extern void CancelMediaDownload(string id);
	
	[DllImport("almevel_unity")]
	public static extern bool WifiConnectSaved(string Label, string Key, string capabilities); //no popup: WIFI is saved so that user could input password by unity, and then connect Wifi directly
	
	[DllImport("almevel_unity")]
	public static extern void SetBTEnableStatusCallback(Delegate callback);

	public delegate void BTEnableStatusCallback(int status);
	
	[DllImport("almevel_unity")]
	public static extern void SetWifiRSSIChangeCallback(Delegate callback); // notify system wifi RSSI change stauts: enough, weak

	public delegate void WifiRSSIChangeCallback(int status, int rssi);

	[DllImport("almevel_unity")]
	public static extern void SetPackageInstallCallback(Delegate callback); //initi Installer

	public delegate void CPackageInstallCallback(IntPtr pkgNamePtr, int returnCode);

	[DllImport ("almevel_unity")]
	public static extern void SetPackageUnInstallCallback(Delegate callback); //init UnInstaller

	public delegate void CPackageUnInstallCallback(IntPtr pkgNamePtr, int returnCode);

	[DllImport ("almevel_unity")]
	public static extern int GetSDCardFreeSpace(string dir);

	[DllImport("almevel_unity")]
	public static extern void SetWifiP2PStatusCallback(Delegate callback);

	public delegate void CWifiP2PStatusCallback(int status);

	[DllImport("almevel_unity")]
	public static extern void SetKeyDownListening(bool listening);

	/// <summary>
	/// Pass UnRegisterLauncherStateCallback the same delegate instance that was registered. A new
	/// delegate for the same method is a separate object with its own function pointer.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void RegisterLauncherStateCallback(Delegate callback);

	[DllImport("almevel_unity")]
	public static extern void UnRegisterLauncherStateCallback(Delegate callback);

	public delegate void CLauncherStateCallback(bool launcherOn);

	[DllImport("almevel_unity")]
	public static extern void SetKeyCodeHeadSetHookCallback(Delegate callback);

	public delegate void CKeyCodeHeadSetHookCallback();


	/////////////////new vrsdk//////////////////
	[DllImport("almevel_unity")]
	public static extern float GetVrsfCalibrationPitch();
	[DllImport("almevel_unity")]
	public static extern float GetVrsfCalibrationYaw();
	[DllImport("almevel_unity")]
	public static extern float GetVrsfCalibrationRoll();
	[DllImport("almevel_unity")]
	public static extern float GetVrsfCameraYaw();
	[DllImport("almevel_unity")]
	public static extern bool LocalCameraYawChanged();
	[DllImport("almevel_unity")]
	public static extern void SetVrsfCameraYaw(float cameraYaw);
	/// <summary>
	/// Takes pitch, yaw and roll in the same order as the three calibration getters above.
	/// </summary>
	[DllImport("almevel_unity")]
	public static extern void SetVrsfCalibrationPose(float caliPitch, float caliYaw, float caliRoll);

	[DllImport("almevel_unity")]
	public static extern void SetPlayVideoCallback(CPlayVideoCallback callback);
	/// <summary>
	/// playFile is a native string pointer, to be converted with Marshal.PtrToStringAnsi inside the
	/// callback.
	/// </summary>
	public delegate void CPlayVideoCallback(IntPtr playFile, int playMode, int type);

	[DllImport("almevel_unity")]
	public static extern void SetPlayStopCallback(CPlayStopCallback callback);
	public delegate void CPlayStopCallback();

	[DllImport("almevel_unity")]
	public static extern void SetPlayPauseCallback(CPlayPauseCallback callback);
	public delegate void CPlayPauseCallback();

	[DllImport("almevel_unity")]
	public static extern void SetPlaySeekCallback(CPlaySeekCallback callback);
	public delegate void CPlaySeekCallback(float seekTime);

	[DllImport("almevel_unity")]
	public static extern void SetPlayerFreezeCallback(CPlayerFreezeCallback callback);
	public delegate void CPlayerFreezeCallback(int playerFreeze);

	[DllImport("almevel_unity")]
	public static extern void SetUserControlCallback(CUserControlCallback callback);
	public delegate void CUserControlCallback(int userControl);
		
	[DllImport("almevel_unity")]
	public static extern void SetTokenInfoCallback(CTokenInfoCallback callback);
	public delegate void CTokenInfoCallback(IntPtr tokenInfo);
		
	[DllImport("almevel_unity")]
	public static extern void SetPrevActivityCallback(CPrevActivityCallback callback);
		
	public delegate void CPrevActivityCallback();
		
	[DllImport("almevel_unity")]
	public static extern void StartPrevActivity();
	
	[DllImport("almevel_unity")]
	public static extern void MTPSynchronizationDelete(string path);

	[DllImport("almevel_unity")]
	public static extern void MTPSynchronizationAdd(string path);
	

	[DllImport("almevel_unity")]
	public static extern void SetZenbetiaAssistantDataHandle(CQueryZenbetiaAssistantData handle);
	/// <summary>
	/// This delegate runs as a reverse call that returns a value. msgid arrives already converted
	/// to a managed string, and the marshaler copies the returned string into newly allocated
	/// native memory for the native caller.
	/// </summary>
	public delegate string CQueryZenbetiaAssistantData(int datatype, string msgid);

	[DllImport("almevel_unity")]
	public static extern bool IsFactoryTestMode ();

	[DllImport("almevel_unity")]
	public static extern bool IsStorageLowOrFull();

	[DllImport("almevel_unity")]
	public static extern void SaveUserId(string id);

	[DllImport("almevel_unity")]
	public static extern void SaveUserAccount(string account);

	[DllImport("almevel_unity")]
	public static extern void SavePassword(string password);

	[DllImport("almevel_unity")]
	public static extern void SaveNickName(string nickname);

	[DllImport("almevel_unity")]
	public static extern void SaveIsLogin(bool login);

	[DllImport("almevel_unity")]
	public static extern bool IsUserLogin();

	[DllImport("almevel_unity")]
	public static extern void SaveAvatar(string avatar);

	[DllImport("almevel_unity")]
	public static extern void UserLogout();

	[DllImport("almevel_unity")]
	public static extern IntPtr EncryptPassword(string password);

	[DllImport("almevel_unity")]
	public static extern IntPtr DecryptPassword(string password);

	/// <summary>
	/// Takes a raw function pointer instead of a delegate, so the caller obtains it with
	/// Marshal.GetFunctionPointerForDelegate and must keep that delegate referenced itself.
	/// </summary>
	[DllImport("E3_Backend")]
	public static extern void SetDebugCallback(IntPtr fp);

	[DllImport("E3_Backend")]
	public static extern int GetTargetDiskFreeSpace(string disk);//file.disk return size M

	/// <summary>
	/// SolvodexJNI derives from no Unity type, so Unity never calls this extern automatically on
	/// quit; some script has to invoke it explicitly.
	/// </summary>
	[DllImport("E3_Backend")]
	public static extern void OnApplicationQuit();
}
