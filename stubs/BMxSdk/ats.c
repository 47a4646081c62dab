/* Stand-in for the tuner SDK's ATS control of a peer device: its ATC, CDS and SR sub-controls and
   the AtsUpdated callback. What the device reports of itself comes from the data file (data.h);
   what a call sets is kept in memory for the life of the control and read back by later calls.

   Data file records, each tied to its device by `device` = the device's UDN (as its [device] udn):
   [tuner]    name, serial, firmware, area_code, attenuator, power_supply, remote_category,
              remote_type, remote_account, last_channel, record_channel, logging_level (0-4),
              cache (0/1), certified (0/1), tuid (text the client-ID cipher uses), client_max
              (default 4), remote_limit (text), channels / programs (what a channel / program
              scan counts, default 12 / 40), scan_ms (how long a scan takes, default 300)
   [storage]  state (StorageState), total, used, total_byte, used_byte, bitrate
   [firmware] uri, version: an update the device can fetch (UpdateFirmware with that uri)
   [card]     enable, ca_system_id, card_id, maker_id, version, original_rmp_maker_id
   [network]  lan (0 wired, 1 wireless), signal_quality, signal_level, signal_noise,
              connection_mode, mac, wlan_channel, dhcp, ip, mask, gateway, dns, ssid, band
   [message]  type (0 EMM, 1 receiver message), id, object_id, date, text, group_id,
              receiver_type, read (0/1); one record per message
   [xmpp]     server, port, username, password, id
   [recorded] id, protected (0/1), viewing_state (0-2); one record per recorded content
   A scan runs on its own thread and reports its end as atsEvent 9 (channel scan) or 10 (program
   scan) with atsResult = the BMxAtsScanState it ended in (1 COMPLETE, 2 CANCELED).
   bmxsdk_raise_ats_event and bmxsdk_set_schedule_state play the rest of the device for tests.
   The calls of one control come one at a time; only its scan threads run beside them. */
#include <pthread.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "sdk.h"

typedef struct { uint32_t type_mask; char udp_static[280], tcp_static[280]; } CloudTunerRemoteSettingNative;
typedef struct { char server[160], port[32], username[4120], password[160], id[160]; } CloudTunerXmppAccountNative;
typedef struct {
    char object_id[1024]; int32_t result, signal_quality, signal_level, signal_noise, connection_mode;
    char mac_address[256]; int32_t lan_type, wlan_channel, dhcp;
    char ip_address[256], subnet_mask[256], gateway[256], dns[256], station_ssid[256]; int32_t station_band;
} NetworkInfoItemNative;
typedef struct { int32_t category, type; char account[256]; } RemoteControlNative;
typedef struct {
    char object_id[1024]; int32_t result; char device_name[256], serial_number[256], fw_version[256];
    int32_t attenuator, power_supply, storage_state, storage_total, storage_used, storage_free;
    int64_t storage_total_byte, storage_used_byte, storage_free_byte;
    int32_t storage_assume_bitrate, area_code; RemoteControlNative remote_control;
} TunerInfoNative;
typedef struct { char card_id[256]; int32_t maker_id, version; } CardIdNative;
typedef struct { char object_id[1024]; int32_t result, enable, ca_system_id; CardIdNative card_id; char original_rmp_maker_id[256]; } CardInfoNative;
typedef struct {
    int32_t message_type; char object_id[20], date[20], description[400];
    int32_t broadcaster_group_id, message_id, reading; char receiver_message_type[256];
} NativeMailRecord;
typedef struct {
    int32_t at_id; char title[256], label[256]; int32_t reservation_class; char reserved[256];
    int32_t desired_priority, desired_record_quality, scheduled_event_id, scheduled_network_id,
            scheduled_transport_stream_id; uint16_t scheduled_service_id; int32_t scheduled_broadcast_type;
    char scheduled_start_date_time[256];
    int32_t scheduled_duration_sec, total_desired_record_count, time_migration, schedule_state,
            current_record_count, fail_record_count, fail_record_state, repeat_day_of_the_week;
    char keyword[256]; int32_t genre_code;
} NativeRecSchedule;

/* the offsets that the managed readers use */
_Static_assert(sizeof(CloudTunerRemoteSettingNative) == 564 && offsetof(CloudTunerRemoteSettingNative, tcp_static) == 284, "remote setting");
_Static_assert(sizeof(CloudTunerXmppAccountNative) == 4632 && offsetof(CloudTunerXmppAccountNative, id) == 4472, "xmpp");
_Static_assert(sizeof(NetworkInfoItemNative) == 2596 && offsetof(NetworkInfoItemNative, lan_type) == 1300 && offsetof(NetworkInfoItemNative, station_band) == 2592, "network");
_Static_assert(sizeof(TunerInfoNative) == 2120 && offsetof(TunerInfoNative, storage_total_byte) == 1824 && offsetof(TunerInfoNative, remote_control) == 1856, "tuner");
_Static_assert(sizeof(CardInfoNative) == 1556 && offsetof(CardInfoNative, card_id) == 1036 && offsetof(CardInfoNative, original_rmp_maker_id) == 1300, "card");
_Static_assert(sizeof(NativeMailRecord) == 712 && offsetof(NativeMailRecord, reading) == 452, "mail");
_Static_assert(sizeof(NativeRecSchedule) == 1352 && offsetof(NativeRecSchedule, scheduled_service_id) == 796 && offsetof(NativeRecSchedule, scheduled_broadcast_type) == 800
               && offsetof(NativeRecSchedule, scheduled_duration_sec) == 1060 && offsetof(NativeRecSchedule, genre_code) == 1348, "schedule");

typedef void (*ats_event_cb)(int32_t atsEvent, int32_t atsResult, const void *info, void *context);
typedef void (*sr_browse_cb)(uint32_t currentIdx, uint32_t totalCount, const NativeRecSchedule *schedule, void *context);
typedef void (*sr_state_cb)(void *context);

enum { EV_CHANNELSCAN = 9, EV_EPGSCAN = 10, SCAN_PROGRESS = 0, SCAN_COMPLETE = 1, SCAN_CANCELED = 2, SCAN_UNKNOWN = 3 };
enum { STORAGE_NOT_CONNECTED = 0, STORAGE_READY = 1, STORAGE_ERROR = 3, REC_RECORDING = 3, MAX_CLID = 64, MAX_ATS = 64 };

typedef struct NativeAtsHandle NativeAtsHandle;
typedef struct AtcControlHandle { NativeAtsHandle *ats; } AtcControlHandle;
typedef struct CdsControlHandle { NativeAtsHandle *ats; } CdsControlHandle;
typedef struct SrControlHandle { NativeAtsHandle *ats; } SrControlHandle;

typedef struct {
    NativeAtsHandle *ats; int event, state, running, cancel, has_thread, serial, ms, area;
    uint32_t count, total; char id[64]; pthread_t thread;
} scan_t;
typedef struct { uint8_t id[MAX_CLID]; int32_t length; char date[16]; } client_t;
typedef struct { int type; uint32_t id; int read; } read_t;
typedef struct { uint32_t id; int protect, deleted, viewing_state; uint32_t position; } content_t;

struct NativeAtsHandle {
    NativeAtsHandle *next;
    uint8_t udn[16];
    char firmware[256];
    ats_event_cb callback; void *context;
    sr_state_cb state_change; void *state_context;
    pthread_mutex_t lock; /* the callback, the scans and area_code, which the scan threads share */
    AtcControlHandle atc; CdsControlHandle cds; SrControlHandle sr;
    int closing, formatted, logging_level, attenuator, power_supply, area_code, cache, certified, fw_update_state;
    int storage_state, storage_total, storage_used; int64_t storage_total_byte, storage_used_byte;
    CloudTunerRemoteSettingNative remote;
    scan_t scans[2]; /* the BMxAtsScanType numbers: 0 program (EPG) scan, 1 channel scan */
    client_t *clients; int client_count;
    read_t *reads; int read_count;
    content_t *contents; int content_count;
    char (*observed)[256]; int observed_count;
    NativeRecSchedule *schedules; int schedule_count;
};

static pthread_mutex_t all_lock = PTHREAD_MUTEX_INITIALIZER;
static NativeAtsHandle *all; /* the live controls, for the functions that play the device */

/* whether the index-th record of `section` belongs to the control's device */
static int mine(const NativeAtsHandle *a, const char *section, int index)
{
    uint8_t udn[16];
    return bmx_udn_parse(bmx_data_get(section, index, "device"), udn) && memcmp(udn, a->udn, 16) == 0;
}

/* index of the device's record in `section`, or -1 */
static int record(const NativeAtsHandle *a, const char *section)
{
    for (int i = 0; i < bmx_data_count(section); i++)
        if (mine(a, section, i)) return i;
    return -1;
}

static const char *text(const char *section, int index, const char *key)
{
    const char *value = index < 0 ? NULL : bmx_data_get(section, index, key);
    return value != NULL ? value : "";
}

static long long num(const char *section, int index, const char *key, long long fallback)
{
    return index < 0 ? fallback : bmx_data_num(section, index, key, fallback);
}

#define COPY(field, value) snprintf(field, sizeof(field), "%s", value)

/* grows a list by one zeroed element and returns it */
static void *append(void *list, int *count, size_t size)
{
    char **items = list;
    *items = realloc(*items, size * (size_t)(*count + 1));
    return memset(*items + size * (size_t)(*count)++, 0, size);
}

/* the live controls of the device with UDN text `udn` (at most MAX_ATS) */
static int controls(const char *udn, NativeAtsHandle **found)
{
    uint8_t bytes[16];
    int count = 0;
    if (!bmx_udn_parse(udn, bytes)) return 0;
    pthread_mutex_lock(&all_lock);
    for (NativeAtsHandle *a = all; a != NULL && count < MAX_ATS; a = a->next)
        if (memcmp(a->udn, bytes, 16) == 0) found[count++] = a;
    pthread_mutex_unlock(&all_lock);
    return count;
}

/* ------------------------------------------------------------------ ATS control */

int32_t CreateAtsCtrl(NativeDeviceHandle *d, ats_event_cb callback, void *context, NativeAtsHandle **ats)
{
    NativeAtsHandle *a;
    int t, s;
    if ((a = calloc(1, sizeof *a)) == NULL) return BMX_OUT_OF_MEMORY;
    memcpy(a->udn, d->udn, 16);
    a->callback = callback;
    a->context = context;
    pthread_mutex_init(&a->lock, NULL);
    a->atc.ats = a->cds.ats = a->sr.ats = a;
    t = record(a, "tuner");
    s = record(a, "storage");
    COPY(a->firmware, text("tuner", t, "firmware"));
    a->logging_level = (int)num("tuner", t, "logging_level", 0);
    a->attenuator = (int)num("tuner", t, "attenuator", 0);
    a->power_supply = (int)num("tuner", t, "power_supply", 0);
    a->area_code = (int)num("tuner", t, "area_code", 0);
    a->cache = (int)num("tuner", t, "cache", 0);
    a->certified = (int)num("tuner", t, "certified", 0);
    a->storage_state = (int)num("storage", s, "state", STORAGE_NOT_CONNECTED);
    a->storage_total = (int)num("storage", s, "total", 0);
    a->storage_used = (int)num("storage", s, "used", 0);
    a->storage_total_byte = num("storage", s, "total_byte", 0);
    a->storage_used_byte = num("storage", s, "used_byte", 0);
    for (int i = 0; i < 2; i++)
        a->scans[i] = (scan_t){ .ats = a, .event = i == 0 ? EV_EPGSCAN : EV_CHANNELSCAN, .state = SCAN_UNKNOWN, .total = 0xFFFFFFFFu };
    pthread_mutex_lock(&all_lock);
    a->next = all;
    all = a;
    pthread_mutex_unlock(&all_lock);
    *ats = a;
    return BMX_NO_ERROR;
}

AtcControlHandle *GetAtcControl(NativeAtsHandle *a) { return &a->atc; }
CdsControlHandle *GetCdsControl(NativeAtsHandle *a) { return &a->cds; }
SrControlHandle *GetSrControl(NativeAtsHandle *a) { return &a->sr; }

/* waits for a scan's thread to end (a scan thread that destroys its own control leaves it detached) */
static void join_scan(scan_t *scan)
{
    if (!scan->has_thread) return;
    scan->has_thread = 0;
    if (pthread_equal(scan->thread, pthread_self())) pthread_detach(scan->thread);
    else pthread_join(scan->thread, NULL);
}

void DestroyAtsCtrl(NativeAtsHandle *a)
{
    pthread_mutex_lock(&all_lock);
    for (NativeAtsHandle **p = &all; *p != NULL; p = &(*p)->next)
        if (*p == a) { *p = a->next; break; }
    pthread_mutex_unlock(&all_lock);
    pthread_mutex_lock(&a->lock);
    a->closing = 1; /* no more events; running scans stop */
    a->scans[0].cancel = a->scans[1].cancel = 1;
    pthread_mutex_unlock(&a->lock);
    join_scan(&a->scans[0]);
    join_scan(&a->scans[1]);
    pthread_mutex_destroy(&a->lock);
    free(a->clients); free(a->reads); free(a->contents); free(a->observed); free(a->schedules);
    free(a);
}

static void raise_event(NativeAtsHandle *a, int event, int result, const void *info)
{
    ats_event_cb callback;
    pthread_mutex_lock(&a->lock);
    callback = a->closing ? NULL : a->callback;
    pthread_mutex_unlock(&a->lock);
    if (callback != NULL) callback(event, result, info, a->context);
}

/* Plays the device: raises ATS event `atsEvent` with `info` (as its DTVEvent carries it) to every
   ATS control of device `udn`; gives the number of controls reached. */
int32_t bmxsdk_raise_ats_event(const char *udn, int32_t atsEvent, int32_t atsResult, const void *info)
{
    NativeAtsHandle *found[MAX_ATS];
    int count = controls(udn, found);
    for (int i = 0; i < count; i++) raise_event(found[i], atsEvent, atsResult, info);
    return count;
}

/* ------------------------------------------------------------------ ATC */

static void *scan_run(void *arg)
{
    scan_t *scan = arg;
    NativeAtsHandle *a = scan->ats;
    pthread_mutex_lock(&a->lock);
    while (!scan->cancel && scan->count < scan->total) {
        pthread_mutex_unlock(&a->lock);
        usleep(1000u * (unsigned)scan->ms / scan->total);
        pthread_mutex_lock(&a->lock);
        scan->count++;
    }
    scan->state = scan->cancel ? SCAN_CANCELED : SCAN_COMPLETE;
    if (scan->state == SCAN_COMPLETE && scan->event == EV_CHANNELSCAN) a->area_code = scan->area;
    scan->running = 0;
    pthread_mutex_unlock(&a->lock);
    raise_event(a, scan->event, scan->state, NULL);
    return NULL;
}

static int32_t start_scan(AtcControlHandle *atc, int type, int area, char *reportContainerId, char *scanId, int32_t size)
{
    NativeAtsHandle *a = atc->ats;
    scan_t *scan = &a->scans[type];
    int t = record(a, "tuner"), running;
    pthread_mutex_lock(&a->lock);
    running = scan->running;
    pthread_mutex_unlock(&a->lock);
    if (running) return BMX_FAILED;
    join_scan(scan); /* the scan before has ended: its thread is done or returning */
    pthread_mutex_lock(&a->lock);
    scan->running = 1;
    scan->cancel = 0;
    scan->state = SCAN_PROGRESS;
    scan->count = 0;
    scan->total = (uint32_t)num("tuner", t, type == 1 ? "channels" : "programs", type == 1 ? 12 : 40);
    scan->total += scan->total == 0;
    scan->ms = (int)num("tuner", t, "scan_ms", 300);
    scan->area = area;
    snprintf(scan->id, sizeof scan->id, "%s-%d", type == 1 ? "channelscan" : "epgscan", ++scan->serial);
    snprintf(reportContainerId, (size_t)size, "%s/report", scan->id);
    snprintf(scanId, (size_t)size, "%s", scan->id);
    scan->has_thread = scan->running = pthread_create(&scan->thread, NULL, scan_run, scan) == 0;
    pthread_mutex_unlock(&a->lock);
    return scan->has_thread ? BMX_NO_ERROR : BMX_FAILED;
}

/* 0 when `scanId` names the running scan (its thread then reports it canceled), else -1 */
static int32_t cancel_scan(AtcControlHandle *atc, int type, const char *scanId)
{
    NativeAtsHandle *a = atc->ats;
    int32_t result = -1;
    pthread_mutex_lock(&a->lock);
    if (a->scans[type].running && scanId != NULL && strcmp(scanId, a->scans[type].id) == 0) {
        a->scans[type].cancel = 1;
        result = 0;
    }
    pthread_mutex_unlock(&a->lock);
    return result;
}

/* a completed channel scan makes areaCode the tuner's area */
int32_t BMx_Ats_ATC_StartChannelScan(AtcControlHandle *atc, int32_t broadcastType, int32_t areaCode, char *reportContainerId, char *scanId, int32_t size)
{
    if (broadcastType < 0 || broadcastType > 2 || areaCode < 1 || areaCode > 8) return BMX_INVALID_ARGUMENT;
    return start_scan(atc, 1, areaCode, reportContainerId, scanId, size);
}

int32_t BMx_Ats_ATC_CancelChannelScan(AtcControlHandle *atc, const char *scanId) { return cancel_scan(atc, 1, scanId); }

int32_t BMx_Ats_ATC_StartProgramScan(AtcControlHandle *atc, char *reportContainerId, char *scanId, int32_t size)
{
    return start_scan(atc, 0, 0, reportContainerId, scanId, size);
}

int32_t BMx_Ats_ATC_CancelProgramScan(AtcControlHandle *atc, const char *scanId) { return cancel_scan(atc, 0, scanId); }

/* clears what the device keeps for its users: schedules, protections, observations */
int32_t BMx_Ats_ATC_ResetAll(AtcControlHandle *atc)
{
    NativeAtsHandle *a = atc->ats;
    a->schedule_count = 0;
    a->observed_count = 0;
    for (int i = 0; i < a->content_count; i++) a->contents[i].protect = 0;
    return 0;
}

int32_t BMx_Ats_ATC_GetLastChannel(AtcControlHandle *atc, char *objectId, int32_t size)
{
    snprintf(objectId, (size_t)size, "%s", text("tuner", record(atc->ats, "tuner"), "last_channel"));
    return BMX_NO_ERROR;
}

/* fetches the device's [firmware] update at `uri` and puts its version in place */
int32_t BMx_Ats_ATC_UpdateFirmware(AtcControlHandle *atc, const uint8_t *uri, int32_t length)
{
    NativeAtsHandle *a = atc->ats;
    for (int i = 0; i < bmx_data_count("firmware"); i++) {
        const char *u = text("firmware", i, "uri");
        if (!mine(a, "firmware", i) || (int32_t)strlen(u) != length || memcmp(u, uri, (size_t)length) != 0) continue;
        COPY(a->firmware, text("firmware", i, "version"));
        a->fw_update_state = 1;
        return BMX_NO_ERROR;
    }
    return BMX_INVALID_ARGUMENT;
}

/* registers this client with the device (the simple certification) */
int32_t BMx_Ats_ATC_ExecutePairing(AtcControlHandle *atc, int32_t authentication)
{
    (void)authentication;
    atc->ats->certified = 1;
    return 0;
}

/* leaves an empty drive: the recorded contents are gone; fails without a working drive */
int32_t BMx_Ats_ATC_FormatDrive(AtcControlHandle *atc)
{
    NativeAtsHandle *a = atc->ats;
    if (a->storage_state == STORAGE_NOT_CONNECTED || a->storage_state == STORAGE_ERROR) return BMX_FAILED;
    a->storage_state = STORAGE_READY;
    a->storage_used = 0;
    a->storage_used_byte = 0;
    a->formatted = 1;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_SetLoggingLevel(AtcControlHandle *atc, int32_t level)
{
    if (level < 0 || level > 4) return BMX_INVALID_ARGUMENT;
    atc->ats->logging_level = level;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_GetLoggingLevel(AtcControlHandle *atc, int32_t *level)
{
    *level = atc->ats->logging_level;
    return BMX_NO_ERROR;
}

/* the device clock: local time as ISO 8601 text */
int32_t BMx_Ats_ATC_GetSystemTime(AtcControlHandle *atc, char *timeText, int32_t size)
{
    time_t now = time(NULL);
    struct tm local;
    (void)atc;
    strftime(timeText, (size_t)size, "%Y-%m-%dT%H:%M:%S", localtime_r(&now, &local));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_SetRemoteSetting(AtcControlHandle *atc, const CloudTunerRemoteSettingNative *setting)
{
    atc->ats->remote = *setting;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_GetRemoteSetting(AtcControlHandle *atc, CloudTunerRemoteSettingNative *setting)
{
    *setting = atc->ats->remote;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_GetXmppAccount(AtcControlHandle *atc, CloudTunerXmppAccountNative *account)
{
    int x = record(atc->ats, "xmpp");
    if (x < 0) return BMX_NOT_SUPPORTED; /* a device without a cloud tuner account */
    COPY(account->server, text("xmpp", x, "server"));
    COPY(account->port, text("xmpp", x, "port"));
    COPY(account->username, text("xmpp", x, "username"));
    COPY(account->password, text("xmpp", x, "password"));
    COPY(account->id, text("xmpp", x, "id"));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_GetStateVersatile(AtcControlHandle *atc, char *lastChannel, char *currentRecordChannel, int32_t *storageState, char *fwVersion, int32_t size)
{
    int t = record(atc->ats, "tuner");
    snprintf(lastChannel, (size_t)size, "%s", text("tuner", t, "last_channel"));
    snprintf(currentRecordChannel, (size_t)size, "%s", text("tuner", t, "record_channel"));
    snprintf(fwVersion, (size_t)size, "%s", atc->ats->firmware);
    *storageState = atc->ats->storage_state;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_SetTunerSetting(AtcControlHandle *atc, int32_t attenuator, int32_t powerSupply)
{
    atc->ats->attenuator = attenuator != 0;
    atc->ats->power_supply = powerSupply != 0;
    return 0;
}

/* client IDs: at most [tuner] client_max registered */
static client_t *find_client(NativeAtsHandle *a, const uint8_t *clid, int32_t length)
{
    for (int i = 0; i < a->client_count; i++)
        if (a->clients[i].length == length && memcmp(a->clients[i].id, clid, (size_t)length) == 0) return &a->clients[i];
    return NULL;
}

/* res: the ID can be registered (not registered yet, a place free); clnum: the places free */
static int32_t check_client(NativeAtsHandle *a, const uint8_t *clid, int32_t length, int32_t *res, uint32_t *clnum, int regist)
{
    int max = (int)num("tuner", record(a, "tuner"), "client_max", 4);
    if (length <= 0 || length > MAX_CLID) return BMX_INVALID_ARGUMENT;
    *res = find_client(a, clid, length) == NULL && a->client_count < max;
    if (*res && regist) {
        client_t *c = append(&a->clients, &a->client_count, sizeof *c);
        time_t now = time(NULL);
        struct tm local;
        memcpy(c->id, clid, (size_t)length);
        c->length = length;
        strftime(c->date, sizeof c->date, "%Y-%m-%d", localtime_r(&now, &local));
    }
    *clnum = (uint32_t)(max - a->client_count);
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_RegistClientID(AtcControlHandle *atc, const uint8_t *clid, int32_t length, int32_t *res, uint32_t *clnum)
{
    return check_client(atc->ats, clid, length, res, clnum, 1);
}

int32_t BMx_Ats_ATC_VerifyClientID(AtcControlHandle *atc, const uint8_t *clid, int32_t length, int32_t *res, uint32_t *clnum)
{
    return check_client(atc->ats, clid, length, res, clnum, 0);
}

/* the stand-in's cipher for a registered client: `data` XOR the client ID (repeated), as a byte output */
static int32_t cipher(NativeAtsHandle *a, const uint8_t *clid, int32_t length, const uint8_t *data, int32_t dataLength, uint8_t *out, int32_t *outLength)
{
    if (find_client(a, clid, length) == NULL || *outLength < dataLength) return BMX_INVALID_ARGUMENT;
    for (int32_t i = 0; i < dataLength; i++) out[i] = data[i] ^ clid[i % length];
    *outLength = dataLength;
    return BMX_NO_ERROR;
}

/* the device's tuid enciphered for the client */
int32_t BMx_Ats_ATC_GetTunerString(AtcControlHandle *atc, const uint8_t *clid, int32_t length, uint8_t *tunerString, int32_t *tunerStringLength)
{
    const char *tuid = text("tuner", record(atc->ats, "tuner"), "tuid");
    return cipher(atc->ats, clid, length, (const uint8_t *)tuid, (int32_t)strlen(tuid), tunerString, tunerStringLength);
}

/* a tuner string enciphered with the client ID (one from GetTunerString gives the tuid back) */
int32_t BMx_Ats_ATC_EncryptClientID(AtcControlHandle *atc, const uint8_t *clid, int32_t length, const uint8_t *tunerString, int32_t tunerStringLength, uint8_t *encrypted, int32_t *encryptedLength)
{
    return cipher(atc->ats, clid, length, tunerString, tunerStringLength, encrypted, encryptedLength);
}

/* the client's registration date and the device's remaining remote viewing time, as texts */
int32_t BMx_Ats_ATC_GetRemoteLimit(AtcControlHandle *atc, const uint8_t *clid, int32_t length, uint8_t *date, int32_t *dateLength, uint8_t *remaining, int32_t *remainingLength)
{
    const char *limit = text("tuner", record(atc->ats, "tuner"), "remote_limit");
    client_t *c = find_client(atc->ats, clid, length);
    if (c == NULL || *dateLength < (int32_t)strlen(c->date) || *remainingLength < (int32_t)strlen(limit)) return BMX_INVALID_ARGUMENT;
    memcpy(date, c->date, (size_t)(*dateLength = (int32_t)strlen(c->date)));
    memcpy(remaining, limit, (size_t)(*remainingLength = (int32_t)strlen(limit)));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_DeleteClientID(AtcControlHandle *atc, const uint8_t *clid, int32_t length)
{
    NativeAtsHandle *a = atc->ats;
    client_t *c = find_client(a, clid, length);
    if (c == NULL) return BMX_INVALID_ARGUMENT;
    *c = a->clients[--a->client_count];
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_ATC_ResetClientID(AtcControlHandle *atc)
{
    atc->ats->client_count = 0;
    return BMX_NO_ERROR;
}

/* ------------------------------------------------------------------ CDS */

int32_t BMx_Ats_CDS_IsCacheEnabled(CdsControlHandle *cds) { return cds->ats->cache; }

int32_t BMx_Ats_CDS_GenerateCache(CdsControlHandle *cds)
{
    cds->ats->cache = 1;
    return BMX_NO_ERROR;
}

/* index of an observed object, or -1 */
static int observed(NativeAtsHandle *a, const char *objectId)
{
    for (int i = 0; i < a->observed_count; i++)
        if (strcmp(a->observed[i], objectId) == 0) return i;
    return -1;
}

int32_t BMx_Ats_CDS_StartObserve(CdsControlHandle *cds, const char *objectId, int32_t scanType)
{
    NativeAtsHandle *a = cds->ats;
    if (objectId == NULL || *objectId == 0 || scanType < 0 || scanType > 1) return -1;
    if (observed(a, objectId) < 0) COPY(*(char (*)[256])append(&a->observed, &a->observed_count, sizeof *a->observed), objectId);
    return 0;
}

int32_t BMx_Ats_CDS_StopObserve(CdsControlHandle *cds, const char *objectId)
{
    NativeAtsHandle *a = cds->ats;
    int i = objectId != NULL ? observed(a, objectId) : -1;
    if (i < 0) return -1;
    memmove(a->observed[i], a->observed[--a->observed_count], sizeof *a->observed);
    return 0;
}

int32_t BMx_Ats_CDS_GetCardInfo(CdsControlHandle *cds, int32_t queryDirect, CardInfoNative *info)
{
    int c = record(cds->ats, "card");
    (void)queryDirect;
    if (c < 0) return BMX_NOT_SUPPORTED; /* no card */
    info->enable = (int32_t)num("card", c, "enable", 0);
    info->ca_system_id = (int32_t)num("card", c, "ca_system_id", 0);
    COPY(info->card_id.card_id, text("card", c, "card_id"));
    info->card_id.maker_id = (int32_t)num("card", c, "maker_id", 0);
    info->card_id.version = (int32_t)num("card", c, "version", 0);
    COPY(info->original_rmp_maker_id, text("card", c, "original_rmp_maker_id"));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_CDS_GetScanInfo(CdsControlHandle *cds, int32_t scanType, int32_t queryDirect, int32_t *scanState, uint32_t *progressCount, uint32_t *progressTotal)
{
    NativeAtsHandle *a = cds->ats;
    (void)queryDirect;
    if (scanType < 0 || scanType > 1) return BMX_INVALID_ARGUMENT;
    pthread_mutex_lock(&a->lock);
    *scanState = a->scans[scanType].state;
    *progressCount = a->scans[scanType].count;
    *progressTotal = a->scans[scanType].total;
    pthread_mutex_unlock(&a->lock);
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_CDS_GetTunerInfo(CdsControlHandle *cds, int32_t queryDirect, TunerInfoNative *info)
{
    NativeAtsHandle *a = cds->ats;
    int t = record(a, "tuner");
    (void)queryDirect;
    COPY(info->device_name, text("tuner", t, "name"));
    COPY(info->serial_number, text("tuner", t, "serial"));
    COPY(info->fw_version, a->firmware);
    info->attenuator = a->attenuator;
    info->power_supply = a->power_supply;
    info->storage_state = a->storage_state;
    info->storage_total = a->storage_total;
    info->storage_used = a->storage_used;
    info->storage_free = a->storage_total - a->storage_used;
    info->storage_total_byte = a->storage_total_byte;
    info->storage_used_byte = a->storage_used_byte;
    info->storage_free_byte = a->storage_total_byte - a->storage_used_byte;
    info->storage_assume_bitrate = (int32_t)num("storage", record(a, "storage"), "bitrate", 0);
    pthread_mutex_lock(&a->lock);
    info->area_code = a->area_code;
    pthread_mutex_unlock(&a->lock);
    info->remote_control.category = (int32_t)num("tuner", t, "remote_category", 0);
    info->remote_control.type = (int32_t)num("tuner", t, "remote_type", 0);
    COPY(info->remote_control.account, text("tuner", t, "remote_account"));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_CDS_GetNetworkInfo(CdsControlHandle *cds, int32_t lanType, int32_t queryDirect, int32_t timeoutSec, NetworkInfoItemNative *info)
{
    (void)queryDirect; (void)timeoutSec;
    for (int n = 0; n < bmx_data_count("network"); n++) {
        if (!mine(cds->ats, "network", n) || num("network", n, "lan", 0) != lanType) continue;
        info->signal_quality = (int32_t)num("network", n, "signal_quality", 0);
        info->signal_level = (int32_t)num("network", n, "signal_level", 0);
        info->signal_noise = (int32_t)num("network", n, "signal_noise", 0);
        info->connection_mode = (int32_t)num("network", n, "connection_mode", 0);
        COPY(info->mac_address, text("network", n, "mac"));
        info->lan_type = lanType;
        info->wlan_channel = (int32_t)num("network", n, "wlan_channel", 0);
        info->dhcp = (int32_t)num("network", n, "dhcp", 0);
        COPY(info->ip_address, text("network", n, "ip"));
        COPY(info->subnet_mask, text("network", n, "mask"));
        COPY(info->gateway, text("network", n, "gateway"));
        COPY(info->dns, text("network", n, "dns"));
        COPY(info->station_ssid, text("network", n, "ssid"));
        info->station_band = (int32_t)num("network", n, "band", 0);
        return BMX_NO_ERROR;
    }
    return BMX_NOT_SUPPORTED; /* the device has no such LAN adapter */
}

int32_t BMx_Ats_CDS_GetSimpleCertifyState(CdsControlHandle *cds) { return cds->ats->certified; }

static int is_message(NativeAtsHandle *a, int m, int type)
{
    return mine(a, "message", m) && num("message", m, "type", 0) == type;
}

/* the read state that ReadMessage set, else NULL */
static read_t *read_state(NativeAtsHandle *a, int type, uint32_t id)
{
    for (int i = 0; i < a->read_count; i++)
        if (a->reads[i].type == type && a->reads[i].id == id) return &a->reads[i];
    return NULL;
}

int32_t BMx_Ats_CDS_GetMessageList(CdsControlHandle *cds, int32_t messageType, int32_t queryDirect, NativeMailRecord *records, int32_t capacity, int32_t *count)
{
    NativeAtsHandle *a = cds->ats;
    int32_t total = 0;
    (void)queryDirect;
    for (int m = 0; m < bmx_data_count("message"); m++) {
        uint32_t id = (uint32_t)num("message", m, "id", 0);
        read_t *read = read_state(a, messageType, id);
        NativeMailRecord *r;
        if (!is_message(a, m, messageType) || total++ >= capacity) continue;
        r = memset(records + total - 1, 0, sizeof *r);
        r->message_type = messageType;
        COPY(r->object_id, text("message", m, "object_id"));
        COPY(r->date, text("message", m, "date"));
        COPY(r->description, text("message", m, "text"));
        r->broadcaster_group_id = (int32_t)num("message", m, "group_id", 0);
        r->message_id = (int32_t)id;
        r->reading = read != NULL ? read->read : (int32_t)num("message", m, "read", 0);
        COPY(r->receiver_message_type, text("message", m, "receiver_type"));
    }
    *count = total;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_CDS_ReadMessage(CdsControlHandle *cds, int32_t messageType, uint32_t id, int32_t isRead)
{
    NativeAtsHandle *a = cds->ats;
    read_t *r;
    int m = 0;
    while (m < bmx_data_count("message") && !(is_message(a, m, messageType) && (uint32_t)num("message", m, "id", 0) == id)) m++;
    if (m == bmx_data_count("message")) return -1;
    if ((r = read_state(a, messageType, id)) == NULL) r = append(&a->reads, &a->read_count, sizeof *r);
    *r = (read_t){ messageType, id, isRead != 0 };
    return 0;
}

/* the state of recorded content `id` (taken from its [recorded] record on first use), or NULL when
   the device has no such content */
static content_t *content(NativeAtsHandle *a, uint32_t id)
{
    if (a->formatted) return NULL;
    for (int i = 0; i < a->content_count; i++)
        if (a->contents[i].id == id) return a->contents[i].deleted ? NULL : &a->contents[i];
    for (int r = 0; r < bmx_data_count("recorded"); r++) {
        content_t *c;
        if (!mine(a, "recorded", r) || (uint32_t)num("recorded", r, "id", 0) != id) continue;
        c = append(&a->contents, &a->content_count, sizeof *c);
        *c = (content_t){ id, (int)num("recorded", r, "protected", 0), 0, (int)num("recorded", r, "viewing_state", 0), 0 };
        return c;
    }
    return NULL;
}

int32_t BMx_Ats_CDS_SetProtection(CdsControlHandle *cds, uint32_t id, int32_t isValid)
{
    content_t *c = content(cds->ats, id);
    if (c == NULL) return -1;
    c->protect = isValid != 0;
    return 0;
}

/* moves a content from its current playing state (which must be the kept one) to the new one */
int32_t BMx_Ats_CDS_SetPlayingState(CdsControlHandle *cds, uint32_t id, int32_t currentState, uint32_t currentPosition, int32_t newState, uint32_t newPosition)
{
    content_t *c = content(cds->ats, id);
    (void)currentPosition;
    if (c == NULL || c->viewing_state != currentState || newState < 0 || newState > 2) return -1;
    c->viewing_state = newState;
    c->position = newPosition;
    return 0;
}

/* -1 for an unknown or a protected content */
int32_t BMx_Ats_CDS_DeleteContent(CdsControlHandle *cds, uint32_t id)
{
    content_t *c = content(cds->ats, id);
    if (c == NULL || c->protect) return -1;
    c->deleted = 1;
    return 0;
}

/* 0 no update run, 1 an update put its version in place */
int32_t BMx_Ats_CDS_GetFwUpdateState(CdsControlHandle *cds) { return cds->ats->fw_update_state; }

/* ------------------------------------------------------------------ SR */

static NativeRecSchedule *schedule(NativeAtsHandle *a, uint32_t id)
{
    for (int i = 0; i < a->schedule_count; i++)
        if ((uint32_t)a->schedules[i].at_id == id) return &a->schedules[i];
    return NULL;
}

/* moves a schedule to `state`, calling the state change callback when that changes it */
static void set_state(NativeAtsHandle *a, NativeRecSchedule *s, int32_t state)
{
    int changed = s->schedule_state != state;
    s->schedule_state = state;
    if (changed && a->state_change != NULL) a->state_change(a->state_context);
}

/* stores a schedule; one with the same at_id is replaced */
int32_t BMx_Ats_SR_SetRecordSchedule(SrControlHandle *sr, const NativeRecSchedule *s)
{
    NativeAtsHandle *a = sr->ats;
    NativeRecSchedule *old = schedule(a, (uint32_t)s->at_id);
    if (old == NULL) {
        *(NativeRecSchedule *)append(&a->schedules, &a->schedule_count, sizeof *s) = *s;
        return BMX_NO_ERROR;
    }
    int32_t state = old->schedule_state;
    *old = *s;
    old->schedule_state = state;
    set_state(a, old, s->schedule_state);
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_SR_DeleteRecordSchedule(SrControlHandle *sr, uint32_t id)
{
    NativeAtsHandle *a = sr->ats;
    NativeRecSchedule *s = schedule(a, id);
    if (s == NULL) return BMX_INVALID_ARGUMENT;
    memmove(s, s + 1, sizeof *s * (size_t)(a->schedules + --a->schedule_count - s));
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_SR_GetRecordScheduleList(SrControlHandle *sr, NativeRecSchedule *schedules, int32_t capacity, int32_t *count)
{
    NativeAtsHandle *a = sr->ats;
    for (int i = 0; i < a->schedule_count && i < capacity; i++) schedules[i] = a->schedules[i];
    *count = a->schedule_count;
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_SR_BrowseRecordSchedules(SrControlHandle *sr, sr_browse_cb callback, void *context)
{
    NativeAtsHandle *a = sr->ats;
    for (int i = 0; i < a->schedule_count; i++) callback((uint32_t)i, (uint32_t)a->schedule_count, &a->schedules[i], context);
    return BMX_NO_ERROR;
}

/* recording while a schedule is in the Recording state: that schedule's broadcast type and service */
int32_t BMx_Ats_SR_GetRecordState(SrControlHandle *sr, int32_t *isRecording, int32_t *broadcastType, uint16_t *serviceId)
{
    NativeAtsHandle *a = sr->ats;
    *isRecording = *broadcastType = *serviceId = 0;
    for (int i = 0; i < a->schedule_count && !*isRecording; i++)
        if (a->schedules[i].schedule_state == REC_RECORDING) {
            *isRecording = 1;
            *broadcastType = a->schedules[i].scheduled_broadcast_type;
            *serviceId = a->schedules[i].scheduled_service_id;
        }
    return BMX_NO_ERROR;
}

int32_t BMx_Ats_SR_SetStateChangeCallback(SrControlHandle *sr, sr_state_cb callback, void *context)
{
    sr->ats->state_change = callback;
    sr->ats->state_context = context;
    return BMX_NO_ERROR;
}

void BMx_Ats_SRCtrlWrapper_Destruct(SrControlHandle *sr)
{
    sr->ats->state_change = NULL;
}

/* Plays the device's recorder: moves schedule `id` of every ATS control of device `udn` to `state`
   (RecScheduleState), as a recording starts or ends; BMX_INVALID_ARGUMENT when none has it. */
int32_t bmxsdk_set_schedule_state(const char *udn, uint32_t id, int32_t state)
{
    NativeAtsHandle *found[MAX_ATS];
    int count = controls(udn, found), status = BMX_INVALID_ARGUMENT;
    for (int i = 0; i < count; i++) {
        NativeRecSchedule *s = schedule(found[i], id);
        if (s == NULL) continue;
        set_state(found[i], s, state);
        status = BMX_NO_ERROR;
    }
    return status;
}
