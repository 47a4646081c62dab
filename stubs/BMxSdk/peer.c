/* Stand-in for the tuner SDK's peer device: a device of the data file (finder.c) opened by its
   UDN, with its content directory.

   One [content] record per content of a device:
     device=<udn>         the udn of its [device] record
     is_container=1       a container (0 or missing: an item)
     arib_object_type     0 unknown 1 ARIB_TB 2 ARIB_BS 3 ARIB_CS1 4 ARIB_CS2
     arib_copy_control_info  0 CopyFree 2 CopyOnce 3 CopyNever
     flags, -1 (or missing) unknown, 0 false, 1 true: arib_data_program_info,
       arib_data_program_info_at_sync, arib_multi_view_info, arib_multi_es_info,
       arib_ca_program_info, arib_ca_program_info_at_available, upnp_signal_locked, upnp_tuned,
       air_tuner_protection, air_tuner_recording_state
     texts (missing: none), named as in `texts` below: object_id, parent_id, upnp_class, title,
       channel_name, scheduled_start_time (ISO 8601, as date and scheduled_end_time), icon (a
       URI, as thumbnail, relation_site_uri and epg) ...
     lists, items split at '|': genres=ニュース|スポーツ, long_descriptions=key:value|key:value,
       video_component_types=0xB3|0x01, audio_component_types=3|2 (1 SingleMono 2 DualMono
       3 Stereo 9 Surround), caption_info=1|0
     res=<uri> <protocol_info> <duration> <size> <seek>|...   one media resource per item, its
       fields split at blanks; seek 0 none, 1 by range, 2 online
   bmxsdk_notify_update(udn) tells the SDK that a device's contents changed (the data file was
   rewritten): it reads the file again and calls the update callback of every open peer device
   with that UDN. */
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "sdk.h"

enum { MAX_LIST = 32, FLAGS = 10, TEXTS = 39 };

typedef struct {
    const char *uri, *protocol_info, *duration;
    int64_t size;
    int32_t seek_availability;
} dmx_res_t;

typedef struct {
    int32_t arib_object_type, arib_copy_control_info, res_count, is_container;
    int32_t flag[FLAGS];
    int32_t genre_count, long_description_count, video_component_count, audio_component_count, caption_count;
    const dmx_res_t *res;
    const char **genres, **long_descriptions;
    const uint8_t *video_component_types;
    const int32_t *audio_component_types, *caption_info;
    const char *text[TEXTS];
} NativeContentInfo;
_Static_assert(sizeof(dmx_res_t) == 40 && offsetof(dmx_res_t, seek_availability) == 32, "dmx_res_t");
_Static_assert(offsetof(NativeContentInfo, is_container) == 12 && offsetof(NativeContentInfo, flag) == 16
               && offsetof(NativeContentInfo, genre_count) == 56 && offsetof(NativeContentInfo, caption_count) == 72
               && offsetof(NativeContentInfo, res) == 80 && offsetof(NativeContentInfo, caption_info) == 120
               && offsetof(NativeContentInfo, text) == 128 && sizeof(NativeContentInfo) == 440, "NativeContentInfo");

static const char *const flags[FLAGS] = {
    "arib_data_program_info", "arib_data_program_info_at_sync", "arib_multi_view_info", "arib_multi_es_info",
    "arib_ca_program_info", "arib_ca_program_info_at_available", "upnp_signal_locked", "upnp_tuned",
    "air_tuner_protection", "air_tuner_recording_state" };
static const char *const texts[TEXTS] = {
    "object_id", "parent_id", "ref_id", "upnp_class", "channel_name", "channel_nr", "scheduled_start_time",
    "scheduled_end_time", "rating", "icon", "icon_arib_resolution", "title", "date", "description", "extra",
    "ca_program_info_price", "genre_code", "network_id", "transport_stream_id", "transport_stream_name",
    "service_id", "service_type", "ts_rmp_maker_id", "present_event_id", "following_event_id", "remote_prohibit",
    "signal_strength", "copy_count", "label", "thumbnail", "recorded_state", "recorded_size",
    "recorded_total_size", "start_offset", "resume_offset", "viewing_state", "relation_tag", "relation_site_uri",
    "epg" };

typedef void (*cds_enumerate_cb)(uint32_t fileId, uint32_t objId, const NativeContentInfo *info, void *context);

static NativeDeviceHandle *open_devices;

static char *trim(char *s)
{
    char *end;
    while (*s == ' ' || *s == '\t') s++;
    end = s + strlen(s);
    while (end > s && (end[-1] == ' ' || end[-1] == '\t')) *--end = 0;
    return s;
}

/* Splits a copy (in buf) of the content's `key` value at '|'; gives the number of items. */
static int split(int content, const char *key, char *buf, size_t size, char **items)
{
    const char *value = bmx_data_get("content", content, key);
    int n = 0;
    if (value == NULL || *value == 0) return 0;
    snprintf(buf, size, "%s", value);
    for (char *s = buf, *bar; n < MAX_LIST; s = bar + 1) {
        if ((bar = strchr(s, '|')) != NULL) *bar = 0;
        items[n++] = trim(s);
        if (bar == NULL) break;
    }
    return n;
}

/* the device's [device] record when it is still on the network and a content server */
static int32_t server(NativeDeviceHandle *d)
{
    if (d == NULL) return BMX_INVALID_ARGUMENT;
    if ((d->device = bmx_device_find(d->udn)) < 0) return BMX_DMS_NOT_FOUND;
    return (bmx_data_num("device", d->device, "type", 0) & 1) ? BMX_NO_ERROR : BMX_NOT_SUPPORTED;
}

/* hands the content-th [content] record to the callback */
static void report(int content, uint32_t objId, cds_enumerate_cb callback, void *context)
{
    NativeContentInfo info;
    char buf[4][4096], *genres[MAX_LIST], *longs[MAX_LIST], *numbers[MAX_LIST], *res[MAX_LIST];
    const char *pairs[2 * MAX_LIST];
    uint8_t video[MAX_LIST];
    int32_t audio[MAX_LIST], caption[MAX_LIST];
    dmx_res_t resources[MAX_LIST];
    int i;
    memset(&info, 0, sizeof info);
    info.arib_object_type = (int32_t)bmx_data_num("content", content, "arib_object_type", 0);
    info.arib_copy_control_info = (int32_t)bmx_data_num("content", content, "arib_copy_control_info", 0);
    info.is_container = (int32_t)bmx_data_num("content", content, "is_container", 0);
    for (i = 0; i < FLAGS; i++) info.flag[i] = (int32_t)bmx_data_num("content", content, flags[i], -1);
    for (i = 0; i < TEXTS; i++) info.text[i] = bmx_data_get("content", content, texts[i]);
    info.genre_count = split(content, "genres", buf[0], sizeof buf[0], genres);
    info.genres = (const char **)genres;
    info.long_description_count = split(content, "long_descriptions", buf[1], sizeof buf[1], longs);
    for (i = 0; i < info.long_description_count; i++) {
        char *colon = strchr(longs[i], ':');
        if (colon != NULL) *colon = 0;
        pairs[2 * i] = trim(longs[i]);
        pairs[2 * i + 1] = colon != NULL ? trim(colon + 1) : "";
    }
    info.long_descriptions = pairs;
    info.video_component_count = split(content, "video_component_types", buf[2], sizeof buf[2], numbers);
    for (i = 0; i < info.video_component_count; i++) video[i] = (uint8_t)strtol(numbers[i], NULL, 0);
    info.video_component_types = video;
    info.audio_component_count = split(content, "audio_component_types", buf[2], sizeof buf[2], numbers);
    for (i = 0; i < info.audio_component_count; i++) audio[i] = (int32_t)strtol(numbers[i], NULL, 0);
    info.audio_component_types = audio;
    info.caption_count = split(content, "caption_info", buf[2], sizeof buf[2], numbers);
    for (i = 0; i < info.caption_count; i++) caption[i] = (int32_t)strtol(numbers[i], NULL, 0);
    info.caption_info = caption;
    info.res_count = split(content, "res", buf[3], sizeof buf[3], res);
    for (i = 0; i < info.res_count; i++) {
        char *field[5] = { NULL }, *save = NULL;
        for (int f = 0; f < 5; f++) field[f] = strtok_r(f == 0 ? res[i] : NULL, " \t", &save);
        resources[i] = (dmx_res_t){ field[0], field[1], field[2], field[3] != NULL ? strtoll(field[3], NULL, 0) : 0,
                                    field[4] != NULL ? (int32_t)strtol(field[4], NULL, 0) : 0 };
    }
    info.res = resources;
    callback((uint32_t)content, objId, &info, context);
}

int32_t CreatePeerDevice(const uint8_t udn[16], update_notify_cb callback, void *context, NativeDeviceHandle **device)
{
    NativeDeviceHandle *d;
    int index;
    if (udn == NULL || device == NULL) return BMX_INVALID_ARGUMENT;
    if ((index = bmx_device_find(udn)) < 0) return BMX_DMS_NOT_FOUND;
    if ((d = calloc(1, sizeof *d)) == NULL) return BMX_OUT_OF_MEMORY;
    d->device = index;
    d->callback = callback;
    d->context = context;
    memcpy(d->udn, udn, 16);
    d->next = open_devices;
    open_devices = d;
    *device = d;
    return BMX_NO_ERROR;
}

int32_t SetRegistrateStatus(NativeDeviceHandle *d, int32_t isRegistered)
{
    int32_t status = server(d);
    if (status == BMX_NO_ERROR) status = (int32_t)bmx_data_num("device", d->device, "registration", BMX_NO_ERROR);
    if (status == BMX_NO_ERROR) d->registered = isRegistered != 0;
    return status;
}

int32_t EnumerateContents(NativeDeviceHandle *d, cds_enumerate_cb callback, void *context)
{
    uint8_t udn[16];
    uint32_t objId = 0;
    int32_t status = server(d);
    if (status != BMX_NO_ERROR) return status;
    if (callback == NULL) return BMX_INVALID_ARGUMENT;
    for (int i = 0; i < bmx_data_count("content"); i++)
        if (bmx_udn_parse(bmx_data_get("content", i, "device"), udn) && memcmp(udn, d->udn, 16) == 0)
            report(i, objId++, callback, context);
    return BMX_NO_ERROR;
}

void DestroyPeerDevice(NativeDeviceHandle *d)
{
    NativeDeviceHandle **p = &open_devices;
    if (d == NULL) return;
    while (*p != NULL && *p != d) p = &(*p)->next;
    if (*p != NULL) *p = d->next;
    d->callback = NULL;
    d->context = NULL;
}

void DeletePeerDevice(NativeDeviceHandle *d)
{
    free(d);
}

/* For tests: the contents of device `udn` changed. */
void bmxsdk_notify_update(const char *udn)
{
    uint8_t bytes[16];
    NativeDeviceHandle *d, *next;
    bmx_data_load();
    if (!bmx_udn_parse(udn, bytes)) return;
    for (d = open_devices; d != NULL; d = next) {
        next = d->next;
        if (memcmp(d->udn, bytes, 16) == 0 && d->callback != NULL) d->callback(d->context);
    }
}
