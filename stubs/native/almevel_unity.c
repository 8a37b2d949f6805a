/*
 * Stand-in for the device library almevel_unity: plain replacement so the project's code runs;
 * not the real device library. It exports only the functions that the project's code calls
 * through SolvodexJNI, under the same names, and answers from simple state kept in this file.
 *
 * Marshalling on Linux: a C# bool is a 4-byte BOOL (int here), a string argument is a UTF-8
 * const char *, and a delegate is a plain (cdecl) function pointer. Every string returned as an
 * IntPtr is allocated with malloc; the callers free it with E3_Backend's ReleasePointerMemory,
 * which calls free() from the same C library.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_PACKAGES 64
#define MAX_PREFERENCES 128
#define MAX_WIFI_KEYS 32

/* Volume in steps of 1/15 (GetSystemVolume answers a fraction from 0 to 1). */
#define VOLUME_STEPS 15
/* Brightness level from 0 to 10. */
#define BRIGHTNESS_MAX 10

/* Battery status as the callers read it: 2 is charging; 4 is not charging. */
#define BATTERY_STATUS_NOT_CHARGING 4

typedef void (*BatteryCallback)(int level, int status, int plugged);

typedef struct
{
    char *file;
    char *key;
    int value;
} Preference;

typedef struct
{
    char *label;
    char *key;
} WifiKey;

static int _brightnessLevel = 5;
static int _volumeStep = 8;

static int _batteryLevel = 100;
static int _batteryStatus = BATTERY_STATUS_NOT_CHARGING;
static BatteryCallback _batteryCallback;

static int _wifiEnabled;
static char *_connectedWifi;
static WifiKey _wifiKeys[MAX_WIFI_KEYS];
static int _wifiKeyCount;

static int _bluetoothEnabled;

static Preference _preferences[MAX_PREFERENCES];
static int _preferenceCount;

static char *_packages[MAX_PACKAGES];
static int _packageCount;
static char *_launchedPackage;

static int _isLogin;
static char *_userId;
static char *_userAccount;
static char *_password;
static char *_nickName;
static char *_avatar;

static float _calibrationPitch;
static float _calibrationYaw;
static float _calibrationRoll;

/* A malloc'd copy that the caller frees; a null string is answered as "". */
static char *CopyString(const char *text)
{
    return strdup(text != NULL ? text : "");
}

static void ReplaceString(char **field, const char *text)
{
    free(*field);
    *field = CopyString(text);
}

static int SameString(const char *a, const char *b)
{
    return strcmp(a != NULL ? a : "", b != NULL ? b : "") == 0;
}

/* ---- events and system actions: nothing on this host to report to or act on ---- */

void OnEvent(const char *name, const char *label)
{
}

void OneClickRemoval(void)
{
}

void RebootUpgrade(void)
{
}

void CancelMediaDownload(const char *id)
{
}

void MTPSynchronizationDelete(const char *path)
{
}

void SetVrsfCalibrationPose(float caliPitch, float caliYaw, float caliRoll)
{
    _calibrationPitch = caliPitch;
    _calibrationYaw = caliYaw;
    _calibrationRoll = caliRoll;
}

/* ---- brightness and volume ---- */

void BrightnessUp(void)
{
    if (_brightnessLevel < BRIGHTNESS_MAX)
    {
        _brightnessLevel++;
    }
}

void BrightnessDown(void)
{
    if (_brightnessLevel > 0)
    {
        _brightnessLevel--;
    }
}

int GetBrightnessLevel(void)
{
    return _brightnessLevel;
}

float GetSystemVolume(void)
{
    return (float)_volumeStep / VOLUME_STEPS;
}

void SystemVolumeUp(void)
{
    if (_volumeStep < VOLUME_STEPS)
    {
        _volumeStep++;
    }
}

void SystemVolumeDown(void)
{
    if (_volumeStep > 0)
    {
        _volumeStep--;
    }
}

/* ---- battery: the host changes it with StandIn_SetBattery, and the device calls back from its own thread ---- */

int GetBatteryLevel(void)
{
    return _batteryLevel;
}

int GetBatteryStatus(void)
{
    return _batteryStatus;
}

void SetBatteryCallback(BatteryCallback callback)
{
    _batteryCallback = callback;
}

/* ---- firmware update: no update is pending ---- */

int GetIsForceUpgrade(void)
{
    return 0;
}

void *GetReleaseVersion(void)
{
    return CopyString("");
}

void *GetReleaseNotes(void)
{
    return CopyString("");
}

/* ---- packages: those installed through InstallAndroidApp ---- */

static int FindPackage(const char *packageName)
{
    for (int i = 0; i < _packageCount; i++)
    {
        if (SameString(_packages[i], packageName))
        {
            return i;
        }
    }
    return -1;
}

int IsAppExist(const char *packageName)
{
    return FindPackage(packageName) >= 0;
}

/* A package counts as a system app when its name starts with "com.android.". */
int IsSystemApp(const char *package)
{
    return package != NULL && strncmp(package, "com.android.", 12) == 0;
}

/*
 * The package name of an apk is taken from its file name: "/a/com.x.game.apk" gives
 * "com.x.game". The apk itself is not read.
 */
void *GetPackageNameFromApk(const char *apk)
{
    const char *name = apk != NULL ? apk : "";
    const char *slash = strrchr(name, '/');
    if (slash != NULL)
    {
        name = slash + 1;
    }
    char *result = CopyString(name);
    size_t length = strlen(result);
    if (length > 4 && strcmp(result + length - 4, ".apk") == 0)
    {
        result[length - 4] = '\0';
    }
    return result;
}

/*
 * package names the installer (the caller passes the launcher's own name); dataUri is
 * "file://" followed by the apk's path, and the package recorded is the one named by that apk.
 */
void InstallAndroidApp(const char *package, const char *dataUri)
{
    const char *path = dataUri != NULL ? dataUri : "";
    if (strncmp(path, "file://", 7) == 0)
    {
        path += 7;
    }
    char *installed = GetPackageNameFromApk(path);
    if (FindPackage(installed) >= 0 || _packageCount == MAX_PACKAGES)
    {
        free(installed);
        return;
    }
    _packages[_packageCount++] = installed;
}

void DeleteAndroidApp(const char *packageName)
{
    int index = FindPackage(packageName);
    if (index < 0 || IsSystemApp(packageName))
    {
        return;
    }
    free(_packages[index]);
    _packages[index] = _packages[--_packageCount];
}

void LaunchAndroidApp(const char *packageName, const char *appName)
{
    if (FindPackage(packageName) >= 0)
    {
        ReplaceString(&_launchedPackage, packageName);
    }
}

/* ---- Wi-Fi: no radio here, so a connect succeeds whenever Wi-Fi is on ---- */

static int FindWifiKey(const char *label)
{
    for (int i = 0; i < _wifiKeyCount; i++)
    {
        if (SameString(_wifiKeys[i].label, label))
        {
            return i;
        }
    }
    return -1;
}

int IsWifiEnable(void)
{
    return _wifiEnabled;
}

int GetConnectStatus(void)
{
    return _wifiEnabled && _connectedWifi != NULL;
}

int WifiOnOff(void)
{
    _wifiEnabled = !_wifiEnabled;
    if (!_wifiEnabled)
    {
        free(_connectedWifi);
        _connectedWifi = NULL;
    }
    return 1;
}

int IsKeySaved(const char *label)
{
    return FindWifiKey(label) >= 0;
}

int WifiConnect(const char *Label, const char *Key, const char *capabilities)
{
    if (!_wifiEnabled)
    {
        return 0;
    }
    int index = FindWifiKey(Label);
    if (index < 0)
    {
        if (_wifiKeyCount == MAX_WIFI_KEYS)
        {
            return 0;
        }
        index = _wifiKeyCount++;
        _wifiKeys[index].label = CopyString(Label);
        _wifiKeys[index].key = NULL;
    }
    ReplaceString(&_wifiKeys[index].key, Key);
    ReplaceString(&_connectedWifi, Label);
    return 1;
}

/* Connects with the key saved earlier; the Key passed in is not used. */
int WifiConnectSaved(const char *Label, const char *Key, const char *capabilities)
{
    if (!_wifiEnabled || FindWifiKey(Label) < 0)
    {
        return 0;
    }
    ReplaceString(&_connectedWifi, Label);
    return 1;
}

int WifiForget(const char *Label)
{
    int index = FindWifiKey(Label);
    if (index < 0)
    {
        return 0;
    }
    free(_wifiKeys[index].label);
    free(_wifiKeys[index].key);
    _wifiKeys[index] = _wifiKeys[--_wifiKeyCount];
    if (_connectedWifi != NULL && SameString(_connectedWifi, Label))
    {
        free(_connectedWifi);
        _connectedWifi = NULL;
    }
    return 1;
}

/* ---- Bluetooth: no radio here; the devices found are those the host added with StandIn_AddBluetoothDevice ---- */

/* The callers' buffers hold 50 entries. */
#define MAX_BLUETOOTH_DEVICES 50

/* One entry of the scan list, laid out as Bluetooth_Item.cs reads it: NUL-terminated UTF-8 strings, then the state. */
typedef struct
{
    char name[256];
    char addr[32];
    int state;
} BluetoothItem;

static BluetoothItem _bluetoothDevices[MAX_BLUETOOTH_DEVICES];
static int _bluetoothDeviceCount;

int IsBluetoothEnable(void)
{
    return _bluetoothEnabled;
}

int BluetoothOnOff(void)
{
    _bluetoothEnabled = !_bluetoothEnabled;
    return 1;
}

void RestartBluetoothDiscovery(void)
{
}

/* Writes the known devices into buffer, back to back, and answers their number; none while Bluetooth is off. */
int GetBluetoothScannedDev(void *buffer)
{
    if (!_bluetoothEnabled)
    {
        return 0;
    }
    memcpy(buffer, _bluetoothDevices, sizeof(BluetoothItem) * _bluetoothDeviceCount);
    return _bluetoothDeviceCount;
}

/* The host's side: a run or a test adds a device that the scan then finds; state is a BluetoothActions STATE_ value. */
void StandIn_AddBluetoothDevice(const char *name, const char *addr, int state)
{
    if (_bluetoothDeviceCount == MAX_BLUETOOTH_DEVICES)
    {
        return;
    }
    BluetoothItem *item = &_bluetoothDevices[_bluetoothDeviceCount++];
    memset(item, 0, sizeof(BluetoothItem));
    strncpy(item->name, name != NULL ? name : "", sizeof(item->name) - 1);
    strncpy(item->addr, addr != NULL ? addr : "", sizeof(item->addr) - 1);
    item->state = state;
}

int BluetoothConnect(const char *name)
{
    return 0;
}

/* ---- shared preferences: int values by file and key, in memory; 0 when not set ---- */

static int FindPreference(const char *file, const char *key)
{
    for (int i = 0; i < _preferenceCount; i++)
    {
        if (SameString(_preferences[i].file, file) && SameString(_preferences[i].key, key))
        {
            return i;
        }
    }
    return -1;
}

void SharedPreferencesSetInt(const char *file, const char *key, int value)
{
    int index = FindPreference(file, key);
    if (index < 0)
    {
        if (_preferenceCount == MAX_PREFERENCES)
        {
            return;
        }
        index = _preferenceCount++;
        _preferences[index].file = CopyString(file);
        _preferences[index].key = CopyString(key);
    }
    _preferences[index].value = value;
}

int SharedPreferencesGetInt(const char *file, const char *key)
{
    int index = FindPreference(file, key);
    return index < 0 ? 0 : _preferences[index].value;
}

void SharedPreferencesRemove(const char *file, const char *key)
{
    int index = FindPreference(file, key);
    if (index < 0)
    {
        return;
    }
    free(_preferences[index].file);
    free(_preferences[index].key);
    _preferences[index] = _preferences[--_preferenceCount];
}

/* ---- device identity ---- */

void *GetSerialNo(void)
{
    return CopyString("STANDIN-0001");
}

void *GetMachineID(void)
{
    return CopyString("STANDIN-MACHINE-0001");
}

/* ---- user account: what the Save* functions stored ---- */

void SaveIsLogin(int login)
{
    _isLogin = login != 0;
}

int IsUserLogin(void)
{
    return _isLogin;
}

void SaveUserId(const char *id)
{
    ReplaceString(&_userId, id);
}

void SaveUserAccount(const char *account)
{
    ReplaceString(&_userAccount, account);
}

void SavePassword(const char *password)
{
    ReplaceString(&_password, password);
}

void SaveNickName(const char *nickname)
{
    ReplaceString(&_nickName, nickname);
}

void SaveAvatar(const char *avatar)
{
    ReplaceString(&_avatar, avatar);
}

void *GetUserID(void)
{
    return CopyString(_userId);
}

void *GetUserName(void)
{
    return CopyString(_userAccount);
}

void *GetPassword(void)
{
    return CopyString(_password);
}

void *GetUserNickname(void)
{
    return CopyString(_nickName);
}

void *GetUserAvatar(void)
{
    return CopyString(_avatar);
}

/* No tips are kept. */
void *GetTips(void)
{
    return CopyString("");
}

void UserLogout(void)
{
    _isLogin = 0;
    ReplaceString(&_userId, NULL);
    ReplaceString(&_userAccount, NULL);
    ReplaceString(&_password, NULL);
    ReplaceString(&_nickName, NULL);
    ReplaceString(&_avatar, NULL);
}

/* The device's real encryption is not rebuilt: both answer their input unchanged. */
void *EncryptPassword(const char *password)
{
    return CopyString(password);
}

void *DecryptPassword(const char *password)
{
    return CopyString(password);
}

/* ---- the host's side: a run or a test changes the device's state through these, and the device reports the change
 * through the callback it was given, from a thread of its own as the real device does ---- */

typedef struct
{
    int level;
    int status;
    int plugged;
} BatteryEvent;

static void *FireBattery(void *arg)
{
    BatteryEvent *event = (BatteryEvent *)arg;
    if (_batteryCallback != NULL)
    {
        _batteryCallback(event->level, event->status, event->plugged);
    }
    free(event);
    return NULL;
}

void StandIn_SetBattery(int level, int status, int plugged)
{
    pthread_t thread;
    BatteryEvent *event = (BatteryEvent *)malloc(sizeof(BatteryEvent));
    _batteryLevel = level;
    _batteryStatus = status;
    event->level = level;
    event->status = status;
    event->plugged = plugged;
    pthread_create(&thread, NULL, FireBattery, event);
    pthread_join(thread, NULL);
}

/* ---- the device's other callbacks: stored as they are given; the device calls them when its state changes ---- */

typedef void (*StatusCallback)(int state, const char *name);
typedef void (*PackageCallback)(const char *package, int returnCode);
typedef void (*IntCallback)(int value);
typedef void (*NewDeviceCallback)(const char *mountPath, int isMounted);
typedef void (*VoidCallback)(void);
typedef void (*CleanedMemoryCallback)(intptr_t size);

static StatusCallback _wifiStatusCallback;
static StatusCallback _bluetoothStateCallback;
static PackageCallback _packageInstallCallback;
static PackageCallback _packageUnInstallCallback;
static IntCallback _keyCodeVolumeCallback;
static NewDeviceCallback _newDeviceCallback;
static VoidCallback _headSetCallback;
static VoidCallback _headSetHookCallback;
static IntCallback _screenStateCallback;
static CleanedMemoryCallback _cleanedMemoryCallback;
static IntCallback _fotaUpdateCallback;

void SetWifiStatusCallback(StatusCallback callback) { _wifiStatusCallback = callback; }
void SetBluetoothStateCallback(StatusCallback callback) { _bluetoothStateCallback = callback; }
void SetPackageInstallCallback(PackageCallback callback) { _packageInstallCallback = callback; }
void SetPackageUnInstallCallback(PackageCallback callback) { _packageUnInstallCallback = callback; }
void SetKeyCodeVolumeCallback(IntCallback callback) { _keyCodeVolumeCallback = callback; }
void SetNewDeviceCallback(NewDeviceCallback callback) { _newDeviceCallback = callback; }
void SetHeadSetCallback(VoidCallback callback) { _headSetCallback = callback; }
void SetKeyCodeHeadSetHookCallback(VoidCallback callback) { _headSetHookCallback = callback; }
void SetScreenStateCallback(IntCallback callback) { _screenStateCallback = callback; }
void SetCleanedMemoryCallback(CleanedMemoryCallback callback) { _cleanedMemoryCallback = callback; }
void SetFotaUpdateCallback(IntCallback callback) { _fotaUpdateCallback = callback; }

/* ---- play controls: the callbacks of the device's media session, stored as they are given ---- */

typedef void (*PlayVideoCallback)(const char *playFile, int playMode, int type);
typedef void (*FloatCallback)(float value);
typedef void (*TextCallback)(const char *text);

static PlayVideoCallback _playVideoCallback;
static VoidCallback _playStopCallback;
static VoidCallback _playPauseCallback;
static FloatCallback _playSeekCallback;
static IntCallback _playerFreezeCallback;
static IntCallback _userControlCallback;
static TextCallback _tokenInfoCallback;
static VoidCallback _prevActivityCallback;

void SetPlayVideoCallback(PlayVideoCallback callback) { _playVideoCallback = callback; }
void SetPlayStopCallback(VoidCallback callback) { _playStopCallback = callback; }
void SetPlayPauseCallback(VoidCallback callback) { _playPauseCallback = callback; }
void SetPlaySeekCallback(FloatCallback callback) { _playSeekCallback = callback; }
void SetPlayerFreezeCallback(IntCallback callback) { _playerFreezeCallback = callback; }
void SetUserControlCallback(IntCallback callback) { _userControlCallback = callback; }
void SetTokenInfoCallback(TextCallback callback) { _tokenInfoCallback = callback; }
void SetPrevActivityCallback(VoidCallback callback) { _prevActivityCallback = callback; }
