/* Stand-in for the tuner SDK's device finder: it searches the network that the data file
   describes (data.h) and reports its devices through the finder's callback.

   One [device] record per device on the network:
     udn=4d454930-0200-1000-8001-a4c0e1000001   a GUID text ("uuid:" may lead); BMxDevInfo.Udn
                          shows the same text
     type=1               bit 0 DMS (content server), bit 1 DMR (renderer)
     friendly_name, manufacturer, model_name, serial_number, manufacturer_id   texts
     adapter_type=1       0 unknown, 1 wired, 2 wireless, 3 virtual
     ipv4=192.168.0.10    missing: none; a device with an address is found only from a local
                          address of its subnet, one without from any
     mac=a4:c0:e1:00:00:01  missing: none
     air_tuner=1          an air tuner: the only devices found when airTunerOnly is set
     registration=0       the device's answer to SetRegistrateStatus (a NativeStatus, 0 accepts)
   A search reports a device new to the finder as AddedInProbing, a known one as
   UpdatedInProbing. There is no timer: the network changes only when the data file does, and
   bmxsdk_network_changed() tells the SDK so, as the devices' announcements would; while probing
   runs it reports new devices as AddedInRunning and gone ones as RemovedInRunning. */
#include <arpa/inet.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "sdk.h"

enum { DEV_ADDED_IN_PROBING = 0, DEV_UPDATED_IN_PROBING = 1, DEV_ADDED_IN_RUNNING = 2,
       DEV_REMOVED_IN_RUNNING = 3, MAX_KNOWN = 256 };

typedef struct {
    uint8_t udn[16];
    uint32_t type;
    const char *friendly_name, *manufacturer, *model_name, *serial_number, *manufacturer_id;
    int32_t a_adapter_type;
    uint32_t Ipv4address;
    uint8_t Mac[6];
} dmx_device_info_t;
_Static_assert(offsetof(dmx_device_info_t, type) == 16 && offsetof(dmx_device_info_t, friendly_name) == 24
               && offsetof(dmx_device_info_t, manufacturer_id) == 56 && offsetof(dmx_device_info_t, a_adapter_type) == 64
               && offsetof(dmx_device_info_t, Ipv4address) == 68 && offsetof(dmx_device_info_t, Mac) == 72
               && sizeof(dmx_device_info_t) == 80, "dmx_device_info_t");

typedef void (*device_event_cb)(int32_t kind, const dmx_device_info_t *info, void *context);

typedef struct FinderHandle {
    struct FinderHandle *next;
    device_event_cb callback;
    void *context;
    int probing, air_tuner_only;   /* ProbeDevice's search, which network changes extend */
    uint32_t address, mask;
    int known_count;
    uint8_t known[MAX_KNOWN][16];  /* the devices reported and not gone */
} FinderHandle;

static FinderHandle *finders;
static int error_records;          /* the error records of failed calls, until deleted */

int bmx_udn_parse(const char *text, uint8_t udn[16])
{
    unsigned int d1, d2, d3, b[8];
    if (text == NULL) return 0;
    if (strncmp(text, "uuid:", 5) == 0) text += 5;
    if (sscanf(text, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d1, &d2, &d3,
               &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) != 11) return 0;
    udn[0] = d1; udn[1] = d1 >> 8; udn[2] = d1 >> 16; udn[3] = d1 >> 24;
    udn[4] = d2; udn[5] = d2 >> 8; udn[6] = d3; udn[7] = d3 >> 8;
    for (int i = 0; i < 8; i++) udn[8 + i] = b[i];
    return 1;
}

int bmx_device_find(const uint8_t udn[16])
{
    uint8_t other[16];
    for (int i = 0; i < bmx_data_count("device"); i++)
        if (bmx_udn_parse(bmx_data_get("device", i, "udn"), other) && memcmp(other, udn, 16) == 0) return i;
    return -1;
}

/* host order, 0 for none */
static uint32_t ipv4(const char *text)
{
    struct in_addr a;
    return text != NULL && inet_pton(AF_INET, text, &a) == 1 ? ntohl(a.s_addr) : 0;
}

/* reports the index-th [device] record (or, for -1, only the UDN of a gone device) */
static void report(FinderHandle *f, int32_t kind, int index, const uint8_t udn[16])
{
    dmx_device_info_t info;
    const char *mac = index < 0 ? NULL : bmx_data_get("device", index, "mac");
    memset(&info, 0, sizeof info);
    memcpy(info.udn, udn, 16);
    if (index >= 0) {
        info.type = (uint32_t)bmx_data_num("device", index, "type", 0);
        info.friendly_name = bmx_data_get("device", index, "friendly_name");
        info.manufacturer = bmx_data_get("device", index, "manufacturer");
        info.model_name = bmx_data_get("device", index, "model_name");
        info.serial_number = bmx_data_get("device", index, "serial_number");
        info.manufacturer_id = bmx_data_get("device", index, "manufacturer_id");
        info.a_adapter_type = (int32_t)bmx_data_num("device", index, "adapter_type", 0);
        info.Ipv4address = ipv4(bmx_data_get("device", index, "ipv4"));
    }
    if (mac != NULL)
        sscanf(mac, "%hhx:%hhx:%hhx:%hhx:%hhx:%hhx", &info.Mac[0], &info.Mac[1], &info.Mac[2], &info.Mac[3], &info.Mac[4], &info.Mac[5]);
    if (f->callback != NULL) f->callback(kind, &info, f->context);
}

static int known(const FinderHandle *f, const uint8_t udn[16])
{
    for (int k = 0; k < f->known_count; k++)
        if (memcmp(f->known[k], udn, 16) == 0) return k;
    return -1;
}

/* Reports the devices seen from address/mask: new ones as `added`, known ones as
   UpdatedInProbing when `updated` is set. */
static void search(FinderHandle *f, uint32_t address, uint32_t mask, int airTunerOnly, int32_t added, int updated)
{
    uint8_t udn[16];
    for (int i = 0; i < bmx_data_count("device"); i++) {
        uint32_t ip = ipv4(bmx_data_get("device", i, "ipv4"));
        if (!bmx_udn_parse(bmx_data_get("device", i, "udn"), udn) || (ip != 0 && ((ip ^ address) & mask) != 0)
            || (airTunerOnly && !bmx_data_num("device", i, "air_tuner", 0))) continue;
        if (known(f, udn) < 0 && f->known_count < MAX_KNOWN) {
            memcpy(f->known[f->known_count++], udn, 16);
            report(f, added, i, udn);
        } else if (known(f, udn) >= 0 && updated) {
            report(f, DEV_UPDATED_IN_PROBING, i, udn);
        }
    }
}

static int32_t probe(FinderHandle *f, const char *address, uint8_t prefixLength, int32_t airTunerOnly, int keep)
{
    struct in_addr a;
    uint32_t mask = prefixLength == 0 ? 0 : 0xFFFFFFFFu << (32 - prefixLength);
    if (f == NULL || address == NULL || inet_pton(AF_INET, address, &a) != 1 || prefixLength > 32) {
        error_records++;
        return BMX_INVALID_ARGUMENT;
    }
    if (!bmx_data_load()) {
        error_records++;
        return BMX_FAILED;
    }
    if (keep) {
        f->probing = 1;
        f->address = ntohl(a.s_addr);
        f->mask = mask;
        f->air_tuner_only = airTunerOnly != 0;
    }
    search(f, ntohl(a.s_addr), mask, airTunerOnly != 0, DEV_ADDED_IN_PROBING, 1);
    return BMX_NO_ERROR;
}

FinderHandle *DevManager_New(device_event_cb callback, void *context)
{
    FinderHandle *f = calloc(1, sizeof *f);
    if (f == NULL) return NULL;
    f->callback = callback;
    f->context = context;
    f->next = finders;
    finders = f;
    return f;
}

int32_t ProbeDevice(FinderHandle *f, const char *address, uint8_t prefixLength, int32_t intervalSec, int32_t airTunerOnly)
{
    (void)intervalSec; /* no timer: see the top */
    return probe(f, address, prefixLength, airTunerOnly, 1);
}

int32_t ProbeDeviceOnly1th(FinderHandle *f, const char *address, uint8_t prefixLength, int32_t intervalSec, int32_t airTunerOnly)
{
    (void)intervalSec;
    return probe(f, address, prefixLength, airTunerOnly, 0);
}

int32_t StopProbing(FinderHandle *f)
{
    if (f == NULL) {
        error_records++;
        return BMX_INVALID_ARGUMENT;
    }
    f->probing = 0;
    return BMX_NO_ERROR;
}

void BMxResultValue_Delete(int32_t status)
{
    (void)status;
    if (error_records > 0) error_records--;
}

void DevManager_Free(FinderHandle *f)
{
    if (f == NULL) return;
    f->probing = 0;
    f->callback = NULL;
    f->context = NULL;
}

void DevManager_Delete(FinderHandle *f)
{
    FinderHandle **p = &finders;
    while (*p != NULL && *p != f) p = &(*p)->next;
    if (*p != NULL) *p = f->next;
    free(f);
}

/* For tests: the network changed (the data file was rewritten). */
void bmxsdk_network_changed(void)
{
    bmx_data_load();
    for (FinderHandle *f = finders; f != NULL; f = f->next) {
        if (!f->probing) continue;
        for (int k = 0; k < f->known_count; k++) {
            uint8_t udn[16];
            if (bmx_device_find(f->known[k]) >= 0) continue;
            memcpy(udn, f->known[k], 16);
            f->known_count--;
            memmove(f->known[k], f->known[k + 1], (size_t)(f->known_count - k) * 16);
            k--;
            report(f, DEV_REMOVED_IN_RUNNING, -1, udn);
        }
        search(f, f->address, f->mask, f->air_tuner_only, DEV_ADDED_IN_RUNNING, 0);
    }
}
