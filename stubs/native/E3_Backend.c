/*
 * Stand-in for the device library E3_Backend: plain replacement so the project's code runs;
 * not the real device library. It exports only the functions that the project's code calls
 * through SolvodexJNI, under the same names: the local-file query, file deletion, free disk
 * space, the URL signing (not rebuilt: the URL comes back unchanged) and ReleasePointerMemory.
 *
 * Every string returned as an IntPtr, here and in almevel_unity, is allocated with malloc and
 * freed by ReleasePointerMemory.
 */
#include <dirent.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <unistd.h>

/*
 * File kinds as FileScrollManager and LocalFileItem read GetFileType: 1 video, 2 picture, 3 apk.
 * The query type is numbered differently: 0 all, 1 video, 2 apk, 3 picture.
 * Extensions are those the project's code uses for each kind: .mp4 and .ts for downloaded
 * videos, .bmp .jpg .gif .png for pictures (LoadFileByIO), .apk for packages.
 */
#define FILE_VIDEO 1
#define FILE_PICTURE 2
#define FILE_APK 3

typedef void (*FileDeleteCallback)(int success, const char *file);
typedef void (*DebugCallback)(const char *message);

typedef struct
{
    char *path;
    uint64_t length;
    int type;
} LocalFile;

static LocalFile *_files;
static int _fileCount;
static int _fileCapacity;

/*
 * Stored only. The caller does not keep the delegate behind this pointer alive, so the
 * stand-in never calls it.
 */
static DebugCallback _debugCallback;

static int FileKind(const char *name)
{
    const char *dot = strrchr(name, '.');
    if (dot == NULL)
    {
        return 0;
    }
    if (strcasecmp(dot, ".mp4") == 0 || strcasecmp(dot, ".ts") == 0)
    {
        return FILE_VIDEO;
    }
    if (strcasecmp(dot, ".bmp") == 0 || strcasecmp(dot, ".jpg") == 0
        || strcasecmp(dot, ".gif") == 0 || strcasecmp(dot, ".png") == 0)
    {
        return FILE_PICTURE;
    }
    if (strcasecmp(dot, ".apk") == 0)
    {
        return FILE_APK;
    }
    return 0;
}

static int KindMatches(int kind, int type)
{
    switch (type)
    {
        case 0:
            return kind != 0;
        case 1:
            return kind == FILE_VIDEO;
        case 2:
            return kind == FILE_APK;
        case 3:
            return kind == FILE_PICTURE;
    }
    return 0;
}

static void ClearFiles(void)
{
    for (int i = 0; i < _fileCount; i++)
    {
        free(_files[i].path);
    }
    _fileCount = 0;
}

static void AddFolder(const char *folder, int type)
{
    DIR *dir = opendir(folder);
    if (dir == NULL)
    {
        return;
    }
    size_t folderLength = strlen(folder);
    const char *separator = (folderLength > 0 && folder[folderLength - 1] == '/') ? "" : "/";
    struct dirent *entry;
    while ((entry = readdir(dir)) != NULL)
    {
        int kind = FileKind(entry->d_name);
        if (!KindMatches(kind, type))
        {
            continue;
        }
        char *path = malloc(folderLength + strlen(separator) + strlen(entry->d_name) + 1);
        strcpy(path, folder);
        strcat(path, separator);
        strcat(path, entry->d_name);
        struct stat info;
        if (stat(path, &info) != 0 || !S_ISREG(info.st_mode))
        {
            free(path);
            continue;
        }
        if (_fileCount == _fileCapacity)
        {
            _fileCapacity = _fileCapacity == 0 ? 16 : _fileCapacity * 2;
            _files = realloc(_files, sizeof(LocalFile) * _fileCapacity);
        }
        _files[_fileCount].path = path;
        _files[_fileCount].length = (uint64_t)info.st_size;
        _files[_fileCount].type = kind;
        _fileCount++;
    }
    closedir(dir);
}

static int ComparePaths(const void *a, const void *b)
{
    return strcmp(((const LocalFile *)a)->path, ((const LocalFile *)b)->path);
}

/* In the file manager's section at the end: the device's report that a query is done. */
static void ReportFileCount(void);

/*
 * path may name several folders separated by commas (the launcher passes its pictures and
 * videos folders that way). Files directly in those folders are listed, sorted by path.
 */
void QueryLocalFiles(const char *path, int type)
{
    ClearFiles();
    char *folders = strdup(path != NULL ? path : "");
    char *rest = folders;
    char *folder;
    while ((folder = strsep(&rest, ",")) != NULL)
    {
        if (folder[0] != '\0')
        {
            AddFolder(folder, type);
        }
    }
    free(folders);
    qsort(_files, _fileCount, sizeof(LocalFile), ComparePaths);
    ReportFileCount();
}

int GetTotalFileNum(void)
{
    return _fileCount;
}

void *GetFilePath(int index)
{
    if (index < 0 || index >= _fileCount)
    {
        return NULL;
    }
    return strdup(_files[index].path);
}

uint64_t GetFileLength(int index)
{
    if (index < 0 || index >= _fileCount)
    {
        return 0;
    }
    return _files[index].length;
}

int GetFileType(int index)
{
    if (index < 0 || index >= _fileCount)
    {
        return 0;
    }
    return _files[index].type;
}

void DeleteLocalFile(const char *path, FileDeleteCallback callback)
{
    int success = path != NULL && unlink(path) == 0;
    if (callback != NULL)
    {
        callback(success, path);
    }
}

/* Free space in whole gigabytes (the caller shows it followed by "G"). */
int GetTargetDiskFreeSpace(const char *disk)
{
    struct stat info;
    const char *folder = "/";
    if (disk != NULL && stat(disk, &info) == 0 && S_ISDIR(info.st_mode))
    {
        folder = disk;
    }
    struct statvfs space;
    if (statvfs(folder, &space) != 0)
    {
        return 0;
    }
    return (int)(((uint64_t)space.f_bavail * space.f_frsize) >> 30);
}

/* The device's URL signing is not rebuilt: the URL comes back unchanged. */
void *GetEncryptUrl(const char *url, const char *timestamp, const char *version)
{
    return strdup(url != NULL ? url : "");
}

void ReleasePointerMemory(void *memaddr)
{
    free(memaddr);
}

void SetDebugCallback(void *fp)
{
    _debugCallback = (DebugCallback)fp;
}

/* ---- file manager events: the callback as it is given, and the report of a finished query ---- */

typedef void (*FileManagerCallback)(int type, int success);

static FileManagerCallback _fileManagerCallback;

void SetFileManagerCallback(FileManagerCallback callback)
{
    _fileManagerCallback = callback;
}

/*
 * Once a query has listed its files, the device tells the launcher through the file manager callback, from a thread
 * of its own, with the type the launcher reads as COUNT_IAMGE (MessageFileManager.optype: DELETE 0, COUNT_IAMGE 1).
 */
#define FILE_OPERATE_COUNT 1

static void *FireFileCount(void *arg)
{
    if (_fileManagerCallback != NULL)
    {
        _fileManagerCallback(FILE_OPERATE_COUNT, 1);
    }
    return NULL;
}

static void ReportFileCount(void)
{
    pthread_t thread;
    pthread_create(&thread, NULL, FireFileCount, NULL);
    pthread_join(thread, NULL);
}
