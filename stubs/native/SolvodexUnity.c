/*
 * Stand-in for the headset runtime library SolvodexUnity: plain replacement so the launcher's code runs; not the
 * real runtime. It keeps the runtime's settings as key/value pairs (the headset's display figures, refresh rate
 * and back light, set below as its starting state) and the textures handed to the compositor; nothing is shown.
 * Of the peripherals, one key-mouse is connected, whose pointer position and keys the host sets with
 * StandIn_MoveKeyMouse and StandIn_SetKeyMouseButton; no Polaris controller is connected.
 */
#include <stdlib.h>
#include <string.h>

#define MAX_SETTINGS 64
#define MAX_LAYERS 8

typedef struct { float x, y, w, h; } solvodexRect;

typedef struct
{
    char key[64];
    float value;
} Setting;

static Setting _settings[MAX_SETTINGS] = {
    { "ipd", 0.064f },
    { "resolution_x", 2560 },
    { "resolution_y", 1440 },
    { "fov_x", 96.0f },
    { "fov_y", 96.0f },
    { "refresh_rate", 70.0f },
    { "back_light", 17 },
};
static int _settingCount = 7;

static void *_layerTextures[MAX_LAYERS][2];

static Setting *Find(const char *key)
{
    for (int i = 0; i < _settingCount; i++)
    {
        if (strcmp(_settings[i].key, key) == 0)
        {
            return &_settings[i];
        }
    }
    return NULL;
}

void DpnuSetIntValue(const char *key, int value)
{
    Setting *setting = Find(key);
    if (setting == NULL && _settingCount < MAX_SETTINGS)
    {
        setting = &_settings[_settingCount++];
        strncpy(setting->key, key, sizeof(setting->key) - 1);
    }
    if (setting != NULL)
    {
        setting->value = (float)value;
    }
}

int DpnuGetIntValue(const char *key, int defaultValue)
{
    Setting *setting = Find(key);
    return setting != NULL ? (int)setting->value : defaultValue;
}

float DpnuGetFloatValue(const char *key, int defaultValue)
{
    Setting *setting = Find(key);
    return setting != NULL ? setting->value : (float)defaultValue;
}

void DpnuSetTextureEx(int layer, void *texture, int eye, int count, solvodexRect viewport)
{
    if (layer >= 0 && layer < MAX_LAYERS && eye >= 0 && eye < 2)
    {
        _layerTextures[layer][eye] = texture;
    }
}

/* ---- peripherals: the key-mouse; DpnpUnity's device types are numbered KEYMOUSE 0, POLARIS 1 ---- */

#define DEVICE_TYPE_KEYMOUSE 0
#define KEYMOUSE_BUTTONS 256

typedef struct
{
    float position[3];
    int buttons[KEYMOUSE_BUTTONS];
} KeyMouse;

static KeyMouse _keyMouse;

void *DpnupGetDeviceId(int type, int index)
{
    return type == DEVICE_TYPE_KEYMOUSE && index == 0 ? &_keyMouse : NULL;
}

void *DpnupOpenDevice(void *deviceId)
{
    return deviceId;
}

void DpnupCloseDevice(void *device)
{
}

/* The caller's buffer holds 9 floats: position, velocity and acceleration; the pointer is read at rest. */
int DpnupReadDevicePosition(void *device, int index, float *position)
{
    if (device != &_keyMouse)
    {
        return 0;
    }
    memset(position, 0, 9 * sizeof(float));
    memcpy(position, _keyMouse.position, sizeof(_keyMouse.position));
    return 1;
}

/* 1 while the key at the index is down. */
int DpnupReadDeviceButton(void *device, int index)
{
    return device == &_keyMouse && index >= 0 && index < KEYMOUSE_BUTTONS ? _keyMouse.buttons[index] : 0;
}

/* The key-mouse has no axes. */
float DpnupReadDeviceAxis(void *device, int index)
{
    return 0;
}

void StandIn_MoveKeyMouse(float x, float y, float z)
{
    _keyMouse.position[0] = x;
    _keyMouse.position[1] = y;
    _keyMouse.position[2] = z;
}

void StandIn_SetKeyMouseButton(int index, int pressed)
{
    if (index >= 0 && index < KEYMOUSE_BUTTONS)
    {
        _keyMouse.buttons[index] = pressed;
    }
}
