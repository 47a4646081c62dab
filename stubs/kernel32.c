/* Stands in for Windows' kernel32.dll as Ixtevik.Common calls it: power request objects (create, set,
   clear, CloseHandle) and GetVersionEx, reporting Windows 10 until a caller sets another version. */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum { ERROR_INVALID_HANDLE = 6, ERROR_NOT_ENOUGH_MEMORY = 8, ERROR_INVALID_PARAMETER = 87,
       ERROR_INSUFFICIENT_BUFFER = 122, MAX = 32, REQUEST_TYPES = 4, POWER_REQUEST_CONTEXT_SIMPLE_STRING = 1 };

typedef struct { uint32_t version, flags; const uint16_t *simple_reason; } POWER_REQUEST_CONTEXT;
typedef struct { uint32_t size, major, minor, build, platform; uint16_t csd_version[128]; } OSVERSIONINFOW;

/* HANDLE = index + 1; each open request counts its sets per request type. */
static struct { int open; int sets[REQUEST_TYPES]; } requests[MAX];
static uint32_t version_major = 10, version_minor = 0, version_build = 19045;

static int request_index(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    return i >= 0 && i < MAX && requests[i].open ? (int)i : -1;
}

void *PowerCreateRequest(const POWER_REQUEST_CONTEXT *context)
{
    if (!context || context->version != 0 || !(context->flags & POWER_REQUEST_CONTEXT_SIMPLE_STRING) || !context->simple_reason) {
        errno = ERROR_INVALID_PARAMETER;
        return (void *)-1;
    }
    for (int i = 0; i < MAX; i++) {
        if (requests[i].open) continue;
        memset(&requests[i], 0, sizeof requests[i]);
        requests[i].open = 1;
        return (void *)(intptr_t)(i + 1);
    }
    errno = ERROR_NOT_ENOUGH_MEMORY;
    return (void *)-1;
}

int32_t PowerSetRequest(void *handle, int32_t type)
{
    int i = request_index(handle);
    if (i < 0) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (type < 0 || type >= REQUEST_TYPES) { errno = ERROR_INVALID_PARAMETER; return 0; }
    requests[i].sets[type]++;
    return 1;
}

/* Clears one earlier set; a type that is not set cannot be cleared. */
int32_t PowerClearRequest(void *handle, int32_t type)
{
    int i = request_index(handle);
    if (i < 0) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (type < 0 || type >= REQUEST_TYPES || requests[i].sets[type] == 0) { errno = ERROR_INVALID_PARAMETER; return 0; }
    requests[i].sets[type]--;
    return 1;
}

/* Closing a request drops whatever it still has set. */
int32_t CloseHandle(void *handle)
{
    int i = request_index(handle);
    if (i < 0) { errno = ERROR_INVALID_HANDLE; return 0; }
    requests[i].open = 0;
    return 1;
}

int32_t GetVersionExW(OSVERSIONINFOW *info)
{
    if (info->size != sizeof(OSVERSIONINFOW) && info->size != sizeof(OSVERSIONINFOW) + 8) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    info->major = version_major;
    info->minor = version_minor;
    info->build = version_build;
    info->platform = 2;   /* VER_PLATFORM_WIN32_NT */
    memset(info->csd_version, 0, sizeof info->csd_version);
    return 1;
}

/* The machine runs another Windows version. */
void stub_set_version(uint32_t major, uint32_t minor, uint32_t build)
{
    version_major = major;
    version_minor = minor;
    version_build = build;
}

/* How many requests are open; how many sets of a type the open requests hold. */
int32_t stub_open_power_requests(void)
{
    int n = 0;
    for (int i = 0; i < MAX; i++) n += requests[i].open;
    return n;
}

int32_t stub_power_request_count(int32_t type)
{
    int n = 0;
    for (int i = 0; i < MAX; i++)
        if (requests[i].open && type >= 0 && type < REQUEST_TYPES) n += requests[i].sets[type];
    return n;
}
