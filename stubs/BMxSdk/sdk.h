/* Stand-in for the native tuner SDK (libBMxSdk.so): what its parts share. */
#ifndef BMXSDK_SDK_H
#define BMXSDK_SDK_H

#include <stdint.h>
#include "data.h"

/* NativeStatus */
enum { BMX_NO_ERROR = 0, BMX_FAILED = 1, BMX_INVALID_ARGUMENT = 2, BMX_NOT_SUPPORTED = 3,
       BMX_DMS_NOT_FOUND = 4, BMX_OUT_OF_MEMORY = 5, BMX_TIMEOUT = 6 };

typedef void (*update_notify_cb)(void *context);

/* A peer device opened by CreatePeerDevice. `device` is the index of its [device] record in
   the data file; the ATS control reads the device's other records through its `udn` value. */
typedef struct NativeDeviceHandle {
    int device;
    update_notify_cb callback;
    void *context;
    uint8_t udn[16];                 /* the device's UDN, as CreatePeerDevice got it */
    int registered;                  /* what SetRegistrateStatus set last */
    struct NativeDeviceHandle *next; /* the open peer devices (peer.c) */
} NativeDeviceHandle;

/* The 16 UDN bytes (Guid byte order) of a UDN text "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" (a
   leading "uuid:" is allowed); 0 when the text is no UDN. */
int bmx_udn_parse(const char *text, uint8_t udn[16]);
/* Index of the [device] record with this UDN, or -1. */
int bmx_device_find(const uint8_t udn[16]);

#endif
