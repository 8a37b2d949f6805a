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
#include <stdio.h>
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

/* The firmware release the host made available (StandIn_SetRelease), none at first. */
static char *_releaseVersion;
static char *_releaseNotes;
static int _releaseForced;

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

/* The update and the reboot are not rebuilt: the release counts as installed, and the updater reports success (100)
 * from its own thread. */
static void *FireFotaStatus(void *arg);

void RebootUpgrade(void)
{
    pthread_t thread;
    free(_releaseVersion);
    free(_releaseNotes);
    _releaseVersion = NULL;
    _releaseNotes = NULL;
    _releaseForced = 0;
    pthread_create(&thread, NULL, FireFotaStatus, (void *)(intptr_t)100);
    pthread_join(thread, NULL);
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

/* ---- firmware update: the release the host made available ---- */

int GetIsForceUpgrade(void)
{
    return _releaseForced;
}

void *GetReleaseVersion(void)
{
    return CopyString(_releaseVersion != NULL ? _releaseVersion : "");
}

void *GetReleaseNotes(void)
{
    return CopyString(_releaseNotes != NULL ? _releaseNotes : "");
}

/* ---- packages: those installed through InstallAndroidApp or added by the host (StandIn_AddPackage) ---- */

/* In the section on what the device keeps across starts: the file is written again after each change. */
static void SaveState(void);

/* Return codes of the install and uninstall reports: 1 is success, as the launcher reads it. */
#define PACKAGE_SUCCEEDED 1
#define PACKAGE_FAILED -1

/* In the installed packages' section at the end: the reports to the launcher, and the launch count. */
static void ReportPackageInstall(const char *package, int returnCode);
static void ReportPackageUnInstall(const char *package, int returnCode);
static void CountPackageUsage(const char *package);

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
        /* An installed package is replaced by the new apk; a full list takes no more. */
        ReportPackageInstall(installed, FindPackage(installed) >= 0 ? PACKAGE_SUCCEEDED : PACKAGE_FAILED);
        free(installed);
        return;
    }
    _packages[_packageCount++] = installed;
    SaveState();
    ReportPackageInstall(installed, PACKAGE_SUCCEEDED);
}

void DeleteAndroidApp(const char *packageName)
{
    int index = FindPackage(packageName);
    if (index < 0 || IsSystemApp(packageName))
    {
        ReportPackageUnInstall(packageName, PACKAGE_FAILED);
        return;
    }
    free(_packages[index]);
    _packages[index] = _packages[--_packageCount];
    SaveState();
    ReportPackageUnInstall(packageName, PACKAGE_SUCCEEDED);
}

void LaunchAndroidApp(const char *packageName, const char *appName)
{
    if (FindPackage(packageName) >= 0)
    {
        ReplaceString(&_launchedPackage, packageName);
        CountPackageUsage(packageName);
    }
}

/* ---- Wi-Fi: no radio here; the networks in range are those the host added with StandIn_AddWifiNetwork, and a
 * connect to one succeeds when the key is the network's. The device reports its changes through the Wi-Fi status
 * callback (with the states of WifiActions.cs) ---- */

#define WIFI_STATE_CONNECTED 1
#define WIFI_STATE_AUTH_FAILED 3
#define WIFI_STATE_SCANING_RESULT 4
#define WIFI_STATE_SCANING 5
#define WIFI_STATE_DISABLE 6

/* Defined with the settings at the end of the file. */
static int WifiKeyMatches(const char *label, const char *key);
static void ReportWifiStatus(int state, const char *label);
static void ReportBluetoothState(int state, const char *name);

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
        ReportWifiStatus(WIFI_STATE_DISABLE, NULL);
    }
    else
    {
        ReportWifiStatus(WIFI_STATE_SCANING, NULL);
        ReportWifiStatus(WIFI_STATE_SCANING_RESULT, NULL);
    }
    return 1;
}

int IsKeySaved(const char *label)
{
    return FindWifiKey(label) >= 0;
}

/* A wrong key is taken, and then reported as an authentication failure, as a device does. */
int WifiConnect(const char *Label, const char *Key, const char *capabilities)
{
    int match = WifiKeyMatches(Label, Key);
    if (!_wifiEnabled || match < 0)
    {
        return 0;
    }
    if (match == 0)
    {
        ReportWifiStatus(WIFI_STATE_AUTH_FAILED, Label);
        return 1;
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
    ReportWifiStatus(WIFI_STATE_CONNECTED, Label);
    return 1;
}

/* Connects with the key saved earlier; the Key passed in is not used. */
int WifiConnectSaved(const char *Label, const char *Key, const char *capabilities)
{
    int index = FindWifiKey(Label);
    if (!_wifiEnabled || index < 0 || WifiKeyMatches(Label, _wifiKeys[index].key) != 1)
    {
        return 0;
    }
    ReplaceString(&_connectedWifi, Label);
    ReportWifiStatus(WIFI_STATE_CONNECTED, Label);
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

/* ---- Bluetooth: no radio here; the devices found are those the host added with StandIn_AddBluetoothDevice. The
 * device reports its changes through the Bluetooth state callback (with the values of BluetoothActions.cs) ---- */

#define BLUETOOTH_ACTION_FOUND 2
#define BLUETOOTH_ACTION_DEVICE_ON 3
#define BLUETOOTH_ACTION_DEVICE_OFF 4
#define BLUETOOTH_STATE_CONNECTED 10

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
    ReportBluetoothState(_bluetoothEnabled ? BLUETOOTH_ACTION_DEVICE_ON : BLUETOOTH_ACTION_DEVICE_OFF, NULL);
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
    if (_bluetoothEnabled)
    {
        ReportBluetoothState(BLUETOOTH_ACTION_FOUND, item->name);
    }
}

/* The caller passes the device's address; the device connects to it and reports it connected. */
int BluetoothConnect(const char *name)
{
    for (int i = 0; i < _bluetoothDeviceCount && _bluetoothEnabled; i++)
    {
        if (SameString(_bluetoothDevices[i].addr, name))
        {
            _bluetoothDevices[i].state = BLUETOOTH_STATE_CONNECTED;
            ReportBluetoothState(BLUETOOTH_STATE_CONNECTED, _bluetoothDevices[i].name);
            return 1;
        }
    }
    return 0;
}

/* ---- shared preferences: int values by file and key; 0 when not set ---- */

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
    SaveState();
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
    SaveState();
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
    SaveState();
}

int IsUserLogin(void)
{
    return _isLogin;
}

void SaveUserId(const char *id)
{
    ReplaceString(&_userId, id);
    SaveState();
}

void SaveUserAccount(const char *account)
{
    ReplaceString(&_userAccount, account);
    SaveState();
}

void SavePassword(const char *password)
{
    ReplaceString(&_password, password);
    SaveState();
}

void SaveNickName(const char *nickname)
{
    ReplaceString(&_nickName, nickname);
    SaveState();
}

void SaveAvatar(const char *avatar)
{
    ReplaceString(&_avatar, avatar);
    SaveState();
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
    SaveState();
}

/* ---- what the device keeps across starts: the account fields, the shared preferences and the installed packages,
 * a line each in "device.txt" in the folder the host names (the launcher's persistentDataPath); fields are separated
 * by tabs ---- */

static char *_stateFile;

static void SaveState(void)
{
    FILE *file = _stateFile != NULL ? fopen(_stateFile, "w") : NULL;
    if (file == NULL)
    {
        return;
    }
    fprintf(file, "login\t%d\nuserid\t%s\naccount\t%s\npassword\t%s\nnickname\t%s\navatar\t%s\n", _isLogin,
            _userId != NULL ? _userId : "", _userAccount != NULL ? _userAccount : "", _password != NULL ? _password : "",
            _nickName != NULL ? _nickName : "", _avatar != NULL ? _avatar : "");
    for (int i = 0; i < _preferenceCount; i++)
    {
        fprintf(file, "pref\t%s\t%s\t%d\n", _preferences[i].file, _preferences[i].key, _preferences[i].value);
    }
    for (int i = 0; i < _packageCount; i++)
    {
        fprintf(file, "package\t%s\n", _packages[i]);
    }
    fclose(file);
}

/* The host's side, at each start: the state saved in the folder takes the place of the one in memory. */
void StandIn_SetDataFolder(const char *folder)
{
    char line[2048];
    free(_stateFile);
    _stateFile = malloc(strlen(folder) + 12);
    sprintf(_stateFile, "%s/device.txt", folder);
    FILE *file = fopen(_stateFile, "r");
    if (file == NULL)
    {
        return;
    }
    while (_packageCount > 0)
    {
        free(_packages[--_packageCount]);
    }
    while (_preferenceCount > 0)
    {
        _preferenceCount--;
        free(_preferences[_preferenceCount].file);
        free(_preferences[_preferenceCount].key);
    }
    while (fgets(line, sizeof(line), file) != NULL)
    {
        char *rest = line;
        line[strcspn(line, "\n")] = '\0';
        char *kind = strsep(&rest, "\t");
        char *value = rest != NULL ? strsep(&rest, "\t") : "";
        if (strcmp(kind, "login") == 0)
            _isLogin = atoi(value);
        else if (strcmp(kind, "userid") == 0)
            ReplaceString(&_userId, value);
        else if (strcmp(kind, "account") == 0)
            ReplaceString(&_userAccount, value);
        else if (strcmp(kind, "password") == 0)
            ReplaceString(&_password, value);
        else if (strcmp(kind, "nickname") == 0)
            ReplaceString(&_nickName, value);
        else if (strcmp(kind, "avatar") == 0)
            ReplaceString(&_avatar, value);
        else if (strcmp(kind, "package") == 0 && _packageCount < MAX_PACKAGES)
            _packages[_packageCount++] = CopyString(value);
        else if (strcmp(kind, "pref") == 0 && rest != NULL && _preferenceCount < MAX_PREFERENCES)
        {
            _preferences[_preferenceCount].file = CopyString(value);
            _preferences[_preferenceCount].key = CopyString(strsep(&rest, "\t"));
            _preferences[_preferenceCount++].value = rest != NULL ? atoi(rest) : 0;
        }
    }
    fclose(file);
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

static void *FireFotaStatus(void *arg)
{
    if (_fotaUpdateCallback != NULL)
    {
        _fotaUpdateCallback((int)(intptr_t)arg);
    }
    return NULL;
}

/* The host's side: a new release is available; the updater reports it (status 1) from its own thread. */
void StandIn_SetRelease(const char *version, const char *notes, int forced)
{
    pthread_t thread;
    free(_releaseVersion);
    free(_releaseNotes);
    _releaseVersion = CopyString(version);
    _releaseNotes = CopyString(notes);
    _releaseForced = forced;
    pthread_create(&thread, NULL, FireFotaStatus, (void *)(intptr_t)1);
    pthread_join(thread, NULL);
}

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

/* ---- the host's side of the play controls: the device's media session asks the launcher to play a file, through
 * the callback it was given, from a thread of its own ---- */

typedef struct
{
    char *file;
    int mode;
    int type;
} PlayVideoEvent;

static void *FirePlayVideo(void *arg)
{
    PlayVideoEvent *event = (PlayVideoEvent *)arg;
    if (_playVideoCallback != NULL)
    {
        _playVideoCallback(event->file, event->mode, event->type);
    }
    free(event->file);
    free(event);
    return NULL;
}

void StandIn_PlayVideo(const char *file, int mode, int type)
{
    pthread_t thread;
    PlayVideoEvent *event = (PlayVideoEvent *)malloc(sizeof(PlayVideoEvent));
    event->file = CopyString(file);
    event->mode = mode;
    event->type = type;
    pthread_create(&thread, NULL, FirePlayVideo, event);
    pthread_join(thread, NULL);
}

/* The media session's other controls, by name: stop, pause, seek (seconds), freeze (1 or 0), usercontrol (1 or 0),
 * token (a text) and prevactivity; each through its callback, from a thread of its own. */
typedef struct
{
    char *control;
    char *value;
} PlayControlEvent;

static void *FirePlayControl(void *arg)
{
    PlayControlEvent *event = (PlayControlEvent *)arg;
    if (strcmp(event->control, "stop") == 0 && _playStopCallback != NULL)
        _playStopCallback();
    else if (strcmp(event->control, "pause") == 0 && _playPauseCallback != NULL)
        _playPauseCallback();
    else if (strcmp(event->control, "seek") == 0 && _playSeekCallback != NULL)
        _playSeekCallback((float)atof(event->value));
    else if (strcmp(event->control, "freeze") == 0 && _playerFreezeCallback != NULL)
        _playerFreezeCallback(atoi(event->value));
    else if (strcmp(event->control, "usercontrol") == 0 && _userControlCallback != NULL)
        _userControlCallback(atoi(event->value));
    else if (strcmp(event->control, "token") == 0 && _tokenInfoCallback != NULL)
        _tokenInfoCallback(event->value);
    else if (strcmp(event->control, "prevactivity") == 0 && _prevActivityCallback != NULL)
        _prevActivityCallback();
    free(event->control);
    free(event->value);
    free(event);
    return NULL;
}

void StandIn_PlayControl(const char *control, const char *value)
{
    pthread_t thread;
    PlayControlEvent *event = (PlayControlEvent *)malloc(sizeof(PlayControlEvent));
    event->control = CopyString(control);
    event->value = CopyString(value);
    pthread_create(&thread, NULL, FirePlayControl, event);
    pthread_join(thread, NULL);
}

/* ---- installed packages as the launcher lists them, and the device's reports of installs and uninstalls through
 * the callbacks it was given, from a thread of its own ---- */

int GetInstalledAppNum(void)
{
    return _packageCount;
}

/* The caller's buffer holds the longest name (it passes no size); an index out of range gives "". */
void GetPackageName(int index, char *buffer)
{
    strcpy(buffer, index >= 0 && index < _packageCount ? _packages[index] : "");
}

/* No labels are kept: an app's name is its package name. */
void GetAppName(int index, char *buffer)
{
    GetPackageName(index, buffer);
}

/* Each launch is counted in the shared preferences "packageusage", by package; the launcher orders its apps by it. */
static void CountPackageUsage(const char *package)
{
    SharedPreferencesSetInt("packageusage", package, SharedPreferencesGetInt("packageusage", package) + 1);
}

typedef struct
{
    PackageCallback callback;
    const char *package;
    int returnCode;
} PackageEvent;

static void *FirePackage(void *arg)
{
    PackageEvent *event = (PackageEvent *)arg;
    if (event->callback != NULL)
    {
        event->callback(event->package, event->returnCode);
    }
    return NULL;
}

static void ReportPackage(PackageCallback callback, const char *package, int returnCode)
{
    pthread_t thread;
    PackageEvent event = { callback, package, returnCode };
    pthread_create(&thread, NULL, FirePackage, &event);
    pthread_join(thread, NULL);
}

static void ReportPackageInstall(const char *package, int returnCode)
{
    ReportPackage(_packageInstallCallback, package, returnCode);
}

static void ReportPackageUnInstall(const char *package, int returnCode)
{
    ReportPackage(_packageUnInstallCallback, package, returnCode);
}

/* The host's side: a package put on the device from elsewhere (a system app, or one a run brings), reported as an
 * install is. */
void StandIn_AddPackage(const char *package)
{
    if (FindPackage(package) >= 0 || _packageCount == MAX_PACKAGES)
    {
        return;
    }
    _packages[_packageCount++] = CopyString(package);
    SaveState();
    ReportPackageInstall(package, PACKAGE_SUCCEEDED);
}

/* ---- settings: the Wi-Fi networks in range, the device's Wi-Fi and Bluetooth reports, the volume key and storage
 * cleaning. The host changes these through the StandIn_ functions, and the device reports each change through the
 * callback the launcher gave it, from a thread of its own ---- */

#define MAX_WIFI_NETWORKS 50

/* A network's state in the scan list (WifiState.cs). */
#define WIFI_NETWORK_DISCONNECTED 0
#define WIFI_NETWORK_CONNECTED 1

typedef struct
{
    char *ssid;
    char *capabilities;
    int rssi;
    char *key;
} WifiNetwork;

/* One entry of the scan list, laid out as WIFI_ITEM.cs reads it: its strings point at the names kept here. */
typedef struct
{
    const char *ssid;
    const char *capabilities;
    int state;
    int rssi;
} WifiItem;

typedef struct
{
    int kind;
    int value;
    char *name;
} SettingsReport;

enum
{
    SETTINGS_WIFI,
    SETTINGS_BLUETOOTH,
    SETTINGS_VOLUME_KEY,
    SETTINGS_CLEANED_MEMORY,
    SETTINGS_NEW_DEVICE
};

static WifiNetwork _wifiNetworks[MAX_WIFI_NETWORKS];
static int _wifiNetworkCount;

/* What a clean frees, in MB. */
static int _cleanableMemory;

static void *FireSettingsReport(void *arg)
{
    SettingsReport *report = (SettingsReport *)arg;
    switch (report->kind)
    {
    case SETTINGS_WIFI:
        if (_wifiStatusCallback != NULL)
        {
            _wifiStatusCallback(report->value, report->name);
        }
        break;
    case SETTINGS_BLUETOOTH:
        if (_bluetoothStateCallback != NULL)
        {
            _bluetoothStateCallback(report->value, report->name);
        }
        break;
    case SETTINGS_VOLUME_KEY:
        if (_keyCodeVolumeCallback != NULL)
        {
            _keyCodeVolumeCallback(report->value);
        }
        break;
    case SETTINGS_CLEANED_MEMORY:
        if (_cleanedMemoryCallback != NULL)
        {
            _cleanedMemoryCallback((intptr_t)report->value);
        }
        break;
    case SETTINGS_NEW_DEVICE:
        if (_newDeviceCallback != NULL)
        {
            _newDeviceCallback(report->name, report->value);
        }
        break;
    }
    free(report->name);
    free(report);
    return NULL;
}

static void ReportSettings(int kind, int value, const char *name)
{
    pthread_t thread;
    SettingsReport *report = (SettingsReport *)malloc(sizeof(SettingsReport));
    report->kind = kind;
    report->value = value;
    report->name = CopyString(name);
    pthread_create(&thread, NULL, FireSettingsReport, report);
    pthread_join(thread, NULL);
}

static void ReportWifiStatus(int state, const char *label)
{
    ReportSettings(SETTINGS_WIFI, state, label);
}

static void ReportBluetoothState(int state, const char *name)
{
    ReportSettings(SETTINGS_BLUETOOTH, state, name);
}

/* -1 when no such network is in range, 1 when key is its key, 0 when it is not. */
static int WifiKeyMatches(const char *label, const char *key)
{
    for (int i = 0; i < _wifiNetworkCount; i++)
    {
        if (SameString(_wifiNetworks[i].ssid, label))
        {
            return SameString(_wifiNetworks[i].key, key);
        }
    }
    return -1;
}

/* The networks in range, none while Wi-Fi is off. */
int GetWifiScanResultNumber(void)
{
    return _wifiEnabled ? _wifiNetworkCount : 0;
}

/* Writes GetWifiScanResultNumber() entries into buffer, back to back. */
void GetWifiScanList(void *buffer)
{
    WifiItem *items = (WifiItem *)buffer;
    for (int i = 0; i < GetWifiScanResultNumber(); i++)
    {
        items[i].ssid = _wifiNetworks[i].ssid;
        items[i].capabilities = _wifiNetworks[i].capabilities;
        items[i].state = _connectedWifi != NULL && SameString(_connectedWifi, _wifiNetworks[i].ssid) ? WIFI_NETWORK_CONNECTED : WIFI_NETWORK_DISCONNECTED;
        items[i].rssi = _wifiNetworks[i].rssi;
    }
}

void *GetConnectedWifiName(void)
{
    return CopyString(_connectedWifi);
}

/* The host's side: a network comes in range, with its capabilities (as "[WPA2-PSK-CCMP]"), signal strength in dBm
 * and key ("" for an open network); while Wi-Fi is on, the device's scan finds it. */
void StandIn_AddWifiNetwork(const char *ssid, const char *capabilities, int rssi, const char *key)
{
    if (_wifiNetworkCount == MAX_WIFI_NETWORKS)
    {
        return;
    }
    WifiNetwork *network = &_wifiNetworks[_wifiNetworkCount++];
    network->ssid = CopyString(ssid);
    network->capabilities = CopyString(capabilities);
    network->rssi = rssi;
    network->key = CopyString(key);
    if (_wifiEnabled)
    {
        ReportWifiStatus(WIFI_STATE_SCANING_RESULT, NULL);
    }
}

/* The host's side: the volume key is pressed, 1 up and -1 down. The launcher steps the volume. */
void StandIn_VolumeKey(int direction)
{
    ReportSettings(SETTINGS_VOLUME_KEY, direction, NULL);
}

/* The host's side: a storage device is mounted (1) at the path, or removed (0). */
void StandIn_MountDevice(const char *path, int mounted)
{
    ReportSettings(SETTINGS_NEW_DEVICE, mounted, path);
}

/* The host's side: what the next clean frees, in MB. */
void StandIn_SetCleanableMemory(int megabytes)
{
    _cleanableMemory = megabytes;
}

void OneClickRemoval(void)
{
    int freed = _cleanableMemory;
    _cleanableMemory = 0;
    ReportSettings(SETTINGS_CLEANED_MEMORY, freed, NULL);
}
