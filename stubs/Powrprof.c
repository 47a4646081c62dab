/* Stands in for Windows' Powrprof.dll: PowerRegisterSuspendResumeNotification and its unregister,
   keeping the registered callbacks; stub_fire_power_event plays the system's power events to them. */
#include <stdint.h>

enum { ERROR_SUCCESS = 0, ERROR_INVALID_HANDLE = 6, ERROR_INVALID_PARAMETER = 87, DEVICE_NOTIFY_CALLBACK = 2, MAX = 32 };

typedef uint32_t (*DEVICE_NOTIFY_CALLBACK_ROUTINE)(void *context, uint32_t type, void *setting);
typedef struct { DEVICE_NOTIFY_CALLBACK_ROUTINE callback; void *context; } DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS;

/* Registration handle = index + 1. */
static DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS registrations[MAX];

uint32_t PowerRegisterSuspendResumeNotification(uint32_t flags, const DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS *recipient, void **handle)
{
    if (flags != DEVICE_NOTIFY_CALLBACK || !recipient || !recipient->callback || !handle) return ERROR_INVALID_PARAMETER;
    for (int i = 0; i < MAX; i++) {
        if (registrations[i].callback) continue;
        registrations[i] = *recipient;
        *handle = (void *)(intptr_t)(i + 1);
        return ERROR_SUCCESS;
    }
    return ERROR_INVALID_PARAMETER;
}

uint32_t PowerUnregisterSuspendResumeNotification(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    if (i < 0 || i >= MAX || !registrations[i].callback) return ERROR_INVALID_HANDLE;
    registrations[i].callback = 0;
    return ERROR_SUCCESS;
}

/* The system sends a power event (PBT_APMSUSPEND, PBT_APMRESUMEAUTOMATIC, ...) to every registered
   callback; returns how many got it. */
int32_t stub_fire_power_event(uint32_t type, void *setting)
{
    int n = 0;
    for (int i = 0; i < MAX; i++) {
        DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS r = registrations[i];
        if (r.callback) { r.callback(r.context, type, setting); n++; }
    }
    return n;
}
