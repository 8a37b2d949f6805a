/*
 * Stand-in for the device library texmng: plain replacement so the project's code runs; not the
 * real texture library. It exports only the functions that TextureManager calls, under the same
 * names. RequestTextureFromMem reads the image's size from the PNG or JPEG header in the given
 * memory (no pixels are decoded and no texture is made; the texture id is a plain counter) and
 * queues the result; Process and ProcessOne deliver queued results by calling the stored callback
 * on the calling thread. A buffer that is neither PNG nor JPEG is reported with error -1.
 *
 * Marshalling on Linux: a C# bool is a 4-byte BOOL (int here) and a delegate is a plain (cdecl)
 * function pointer. The data is pinned only during the call, so its header is read before the
 * call returns.
 */
#include <stdlib.h>
#include <string.h>

/* TextureManager.ErrorCode */
#define TEX_OK 0
#define TEX_FAILED (-1)

/* TextureManager.Format */
#define TF_RGBA 0
#define TF_RGB 1

typedef void (*OnCompleteCallback)(int tid, int w, int h, int format, int error, void *userData);

typedef struct Result
{
    int tid;
    int w;
    int h;
    int format;
    int error;
    OnCompleteCallback callback;
    void *userData;
    struct Result *next;
} Result;

static Result *_first;
static Result *_last;
static int _lastTid;

static int ReadBE16(const unsigned char *p)
{
    return (p[0] << 8) | p[1];
}

static long ReadBE32(const unsigned char *p)
{
    return ((long)p[0] << 24) | ((long)p[1] << 16) | ((long)p[2] << 8) | (long)p[3];
}

/* PNG: the signature, then the IHDR chunk with width, height, bit depth and colour type. */
static int ReadPng(const unsigned char *p, int bytes, int *w, int *h, int *format)
{
    static const unsigned char signature[8] = { 0x89, 'P', 'N', 'G', '\r', '\n', 0x1A, '\n' };
    long width;
    long height;
    int colorType;

    if (bytes < 26 || memcmp(p, signature, 8) != 0 || memcmp(p + 12, "IHDR", 4) != 0)
    {
        return 0;
    }
    width = ReadBE32(p + 16);
    height = ReadBE32(p + 20);
    colorType = p[25];
    if (width <= 0 || height <= 0 || width > 0x7FFFFFFF || height > 0x7FFFFFFF)
    {
        return 0;
    }
    *w = (int)width;
    *h = (int)height;
    /* Colour types 4 (grey and alpha) and 6 (RGB and alpha) carry alpha. */
    *format = (colorType == 4 || colorType == 6) ? TF_RGBA : TF_RGB;
    return 1;
}

/* JPEG: SOI, then the segments up to the first start-of-frame, which holds height and width. */
static int ReadJpeg(const unsigned char *p, int bytes, int *w, int *h, int *format)
{
    int pos = 2;

    if (bytes < 4 || p[0] != 0xFF || p[1] != 0xD8)
    {
        return 0;
    }
    while (pos + 1 < bytes)
    {
        int marker;
        int length;

        if (p[pos] != 0xFF)
        {
            return 0;
        }
        marker = p[pos + 1];
        pos += 2;
        if (marker == 0xFF)
        {
            /* fill byte */
            pos -= 1;
            continue;
        }
        if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
        {
            /* markers without a length */
            continue;
        }
        if (marker == 0xD9 || marker == 0xDA || pos + 2 > bytes)
        {
            /* end of image or start of scan before any frame header */
            return 0;
        }
        length = ReadBE16(p + pos);
        if (length < 2)
        {
            return 0;
        }
        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
        {
            /* SOFn: length, precision, height, width */
            if (pos + 7 > bytes)
            {
                return 0;
            }
            *h = ReadBE16(p + pos + 3);
            *w = ReadBE16(p + pos + 5);
            *format = TF_RGB;
            return *w > 0 && *h > 0;
        }
        pos += length;
    }
    return 0;
}

void RequestTextureFromMem(const void *data, int bytes, OnCompleteCallback callback, void *userData)
{
    Result *result = calloc(1, sizeof(Result));
    int w = 0;
    int h = 0;
    int format = TF_RGBA;

    if (data != NULL && bytes > 0
        && (ReadPng(data, bytes, &w, &h, &format) || ReadJpeg(data, bytes, &w, &h, &format)))
    {
        result->tid = ++_lastTid;
        result->w = w;
        result->h = h;
        result->format = format;
        result->error = TEX_OK;
    }
    else
    {
        result->error = TEX_FAILED;
    }
    result->callback = callback;
    result->userData = userData;

    if (_last != NULL)
    {
        _last->next = result;
    }
    else
    {
        _first = result;
    }
    _last = result;
}

/* Delivers the oldest queued result; answers whether there was one. */
int ProcessOne(void)
{
    Result *result = _first;

    if (result == NULL)
    {
        return 0;
    }
    /* Taken off the queue first, so a callback may request again. */
    _first = result->next;
    if (_first == NULL)
    {
        _last = NULL;
    }
    if (result->callback != NULL)
    {
        result->callback(result->tid, result->w, result->h, result->format, result->error, result->userData);
    }
    free(result);
    return 1;
}

void Process(void)
{
    while (ProcessOne())
    {
    }
}
