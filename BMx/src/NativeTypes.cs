// Handles, codes and structs of the native tuner SDK (library "BMxSdk"). The structs that the
// wrappers read at fixed byte offsets are laid out here at exactly those offsets.
using System;
using System.Runtime.InteropServices;

#pragma warning disable 0649 // the fields are written by the native SDK

#region Opaque handles
/// <summary>デバイスファインダーのハンドル (opaque).</summary>
internal struct FinderHandle
{
}

/// <summary>ピアデバイスのハンドル (opaque).</summary>
internal struct NativeDeviceHandle
{
}

/// <summary>クラウドトンネルマネージャーのハンドル (opaque).</summary>
internal struct NativeManager
{
}

/// <summary>ATS コントロールのハンドル (opaque).</summary>
internal struct NativeAtsHandle
{
}

/// <summary>ATC コントロールのハンドル (opaque).</summary>
internal struct AtcControlHandle
{
}

/// <summary>CDS コントロールのハンドル (opaque).</summary>
internal struct CdsControlHandle
{
}

/// <summary>SR コントロールのハンドル (opaque).</summary>
internal struct SrControlHandle
{
}
#endregion

#region Codes
/// <summary>
/// Result of an SDK call. Zero is success under both names that the wrappers use.
/// </summary>
internal enum NativeStatus
{
    Succeeded = 0,
    BMX_NO_ERROR = 0,
    Failed = 1,
    InvalidArgument = 2,
    NotSupportedError = 3,
    DmsNotFoundError = 4,
    OutOfMemory = 5,
    Timeout = 6,
}

/// <summary>
/// Event codes of the cloud tunnel manager.
/// </summary>
internal enum NativeEventCode
{
    BMX_PXJF_EVENT_LOGIN_SUCCESS = 0,
    BMX_PXJF_EVENT_LOGIN_ALREADY_AUTHENTICATED = 1,
    BMX_PXJF_EVENT_LOGIN_INCORRECT_USERNAME = 2,
    BMX_PXJF_EVENT_LOGIN_INCORRECT_PASSWORD = 3,
    BMX_PXJF_EVENT_LOGIN_INVALID_RESPONSE = 4,
    BMX_PXJF_EVENT_LOGIN_NO_RESPONSE = 5,
    BMX_PXJF_EVENT_LOGIN_SOCKET_ERROR = 6,
    BMX_PXJF_EVENT_LOGIN_UNEXPECTED_ERROR = 7,
    BMX_PXJF_EVENT_LOGOUT_SUCCESS = 8,
    BMX_PXJF_EVENT_LOCK_FAILED = 9,
    BMX_PXJF_EVENT_SET_PRESENCE_ONLINE = 10,
    BMX_PXJF_EVENT_SET_PRESENCE_CHAT = 11,
    BMX_PXJF_EVENT_SET_PRESENCE_DND = 12,
    BMX_PXJF_EVENT_SET_PRESENCE_XA = 13,
    BMX_PXJF_EVENT_SET_PRESENCE_AWAY = 14,
    BMX_PXJF_EVENT_SET_PRESENCE_INVISIBLE = 15,
    BMX_PXJF_EVENT_SET_PRESENCE_CUSTOM = 16,
    BMX_PXJF_EVENT_SET_PRESENCE_ERROR = 17,
    BMX_PXJF_EVENT_CONNECTIVITY_ERROR = 18,
    BMX_PXJF_EVENT_PINGSVR_ERROR = 19,
    BMX_PXJF_EVENT_TUNNEL_START_SUCCESS = 20,
    BMX_PXJF_EVENT_TUNNEL_START_ALREADY_BEGUN = 21,
    BMX_PXJF_EVENT_TUNNEL_START_GETTING_NUMBER = 22,
    BMX_PXJF_EVENT_TUNNEL_START_NOT_AUTHENTICATED = 23,
    BMX_PXJF_EVENT_TUNNEL_START_GET_TUNNEL_NUMBER_FAILED = 24,
    BMX_PXJF_EVENT_TUNNEL_START_TUNNEL_NUMBER_ALREADY_IN_USE = 25,
    BMX_PXJF_EVENT_TUNNEL_START_INITIALIZATION_FAILED = 26,
    BMX_PXJF_EVENT_TUNNEL_START_UNEXPECTED_ERROR = 27,
    BMX_PXJF_EVENT_TUNNEL_START_SOCKET_ERROR = 28,
}

/// <summary>
/// What the device finder reports about a device.
/// </summary>
internal enum DeviceEventKind
{
    AddedInProbing = 0,
    UpdatedInProbing = 1,
    AddedInRunning = 2,
    RemovedInRunning = 3,
}

internal enum dmx_network_adapter_type
{
    ADAPTER_UNKNOWN = 0,
    ADAPTER_WIRED = 1,
    ADAPTER_WIRELESS = 2,
    ADAPTER_VIRTUAL = 3,
}

internal enum dmx_seek_bytes_available_type
{
    kSeekBytesAvailableNone = 0,
    kSeekBytesAvailableByRange = 1,
    kSeekBytesAvailableOnline = 2,
}
#endregion

#region Device finder and peer device
/// <summary>
/// A device that the finder reports (also named DeviceInfoNative). The UDN is the first member.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct dmx_device_info_t
{
    public fixed byte udn[16];
    /// <summary>bit 0: DMS, bit 1: DMR.</summary>
    public uint type;
    public sbyte* friendly_name;
    public sbyte* manufacturer;
    public sbyte* model_name;
    public sbyte* serial_number;
    public sbyte* manufacturer_id;
    public dmx_network_adapter_type a_adapter_type;
    /// <summary>IPv4 address in host order (192.168.0.1 is 0xC0A80001), 0 for none.</summary>
    public uint Ipv4address;
    public fixed byte Mac[6];
}

/// <summary>
/// One media resource of a content.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct dmx_res_t
{
    public sbyte* uri;
    public sbyte* protocol_info;
    public sbyte* duration;
    public long size;
    public dmx_seek_bytes_available_type seek_availability;
}

/// <summary>
/// One content that the peer device enumerates. The int at byte offset 12 (is_container) is
/// read directly by the enumeration callback. Flags: -1 unknown, 0 false, other true. Texts are
/// UTF-8, null for none; dates are ISO 8601 texts.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct NativeContentInfo
{
    public int arib_object_type;
    public int arib_copy_control_info;
    public int res_count;
    public int is_container;
    public int arib_data_program_info;
    public int arib_data_program_info_at_sync;
    public int arib_multi_view_info;
    public int arib_multi_es_info;
    public int arib_ca_program_info;
    public int arib_ca_program_info_at_available;
    public int upnp_signal_locked;
    public int upnp_tuned;
    public int air_tuner_protection;
    public int air_tuner_recording_state;
    public int genre_count;
    public int long_description_count;
    public int video_component_count;
    public int audio_component_count;
    public int caption_count;
    public dmx_res_t* res;
    public sbyte** genres;
    /// <summary>key, value, key, value ... (2 * long_description_count texts).</summary>
    public sbyte** long_descriptions;
    public byte* video_component_types;
    public int* audio_component_types;
    public int* caption_info;
    public sbyte* object_id;
    public sbyte* parent_id;
    public sbyte* ref_id;
    public sbyte* upnp_class;
    public sbyte* channel_name;
    public sbyte* channel_nr;
    public sbyte* scheduled_start_time;
    public sbyte* scheduled_end_time;
    public sbyte* rating;
    public sbyte* icon;
    public sbyte* icon_arib_resolution;
    public sbyte* title;
    public sbyte* date;
    public sbyte* description;
    public sbyte* extra;
    public sbyte* ca_program_info_price;
    public sbyte* genre_code;
    public sbyte* network_id;
    public sbyte* transport_stream_id;
    public sbyte* transport_stream_name;
    public sbyte* service_id;
    public sbyte* service_type;
    public sbyte* ts_rmp_maker_id;
    public sbyte* present_event_id;
    public sbyte* following_event_id;
    public sbyte* remote_prohibit;
    public sbyte* signal_strength;
    public sbyte* copy_count;
    public sbyte* label;
    public sbyte* thumbnail;
    public sbyte* recorded_state;
    public sbyte* recorded_size;
    public sbyte* recorded_total_size;
    public sbyte* start_offset;
    public sbyte* resume_offset;
    public sbyte* viewing_state;
    public sbyte* relation_tag;
    public sbyte* relation_site_uri;
    public sbyte* epg;
}

/// <summary>
/// A day list record of recorded files.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct RawRecordData
{
    public sbyte* at_objectId;
    public sbyte* at_parentId;
    public sbyte* upnp_class;
}
#endregion

#region ATS control
/// <summary>Remote connection setting: mask at 0, UDP text at 4, TCP text at 284.</summary>
[StructLayout(LayoutKind.Explicit, Size = 564)]
internal unsafe struct CloudTunerRemoteSettingNative
{
    [FieldOffset(0)] public uint type_mask;
    [FieldOffset(4)] public fixed byte udp_static[280];
    [FieldOffset(284)] public fixed byte tcp_static[280];
}

/// <summary>XMPP account: server 0, port 160, username 192, password 4312, id 4472.</summary>
[StructLayout(LayoutKind.Explicit, Size = 4632)]
internal unsafe struct CloudTunerXmppAccountNative
{
    [FieldOffset(0)] public fixed byte server[160];
    [FieldOffset(160)] public fixed byte port[32];
    [FieldOffset(192)] public fixed byte username[4120];
    [FieldOffset(4312)] public fixed byte password[160];
    [FieldOffset(4472)] public fixed byte id[160];
}

/// <summary>Network information item; the first 1028 bytes are the item header.</summary>
[StructLayout(LayoutKind.Explicit, Size = 2596)]
internal unsafe struct NetworkInfoItemNative
{
    [FieldOffset(0)] public fixed byte object_id[1024];
    [FieldOffset(1024)] public int result;
    [FieldOffset(1028)] public int signal_quality;
    [FieldOffset(1032)] public int signal_level;
    [FieldOffset(1036)] public int signal_noise;
    [FieldOffset(1040)] public int connection_mode;
    [FieldOffset(1044)] public fixed byte mac_address[256];
    [FieldOffset(1300)] public int lan_type;
    [FieldOffset(1304)] public int wlan_channel;
    [FieldOffset(1308)] public int dhcp;
    [FieldOffset(1312)] public fixed byte ip_address[256];
    [FieldOffset(1568)] public fixed byte subnet_mask[256];
    [FieldOffset(1824)] public fixed byte gateway[256];
    [FieldOffset(2080)] public fixed byte dns[256];
    [FieldOffset(2336)] public fixed byte station_ssid[256];
    [FieldOffset(2592)] public int station_band;
}

/// <summary>Remote control block: category at 0, type at 4, account text at 8.</summary>
[StructLayout(LayoutKind.Explicit, Size = 264)]
internal unsafe struct RemoteControlNative
{
    [FieldOffset(0)] public int category;
    [FieldOffset(4)] public int type;
    [FieldOffset(8)] public fixed byte account[256];
}

/// <summary>Tuner information; the first 1028 bytes are the item header.</summary>
[StructLayout(LayoutKind.Explicit, Size = 2120)]
internal unsafe struct TunerInfoNative
{
    [FieldOffset(0)] public fixed byte object_id[1024];
    [FieldOffset(1024)] public int result;
    [FieldOffset(1028)] public fixed byte device_name[256];
    [FieldOffset(1284)] public fixed byte serial_number[256];
    [FieldOffset(1540)] public fixed byte fw_version[256];
    [FieldOffset(1796)] public int attenuator;
    [FieldOffset(1800)] public int power_supply;
    [FieldOffset(1804)] public int storage_state;
    [FieldOffset(1808)] public int storage_total;
    [FieldOffset(1812)] public int storage_used;
    [FieldOffset(1816)] public int storage_free;
    [FieldOffset(1824)] public long storage_total_byte;
    [FieldOffset(1832)] public long storage_used_byte;
    [FieldOffset(1840)] public long storage_free_byte;
    [FieldOffset(1848)] public int storage_assume_bitrate;
    [FieldOffset(1852)] public int area_code;
    [FieldOffset(1856)] public RemoteControlNative remote_control;
}

/// <summary>Card ID block: ID text at 0, maker ID at 256, version at 260.</summary>
[StructLayout(LayoutKind.Explicit, Size = 264)]
internal unsafe struct CardIdNative
{
    [FieldOffset(0)] public fixed byte card_id[256];
    [FieldOffset(256)] public int maker_id;
    [FieldOffset(260)] public int version;
}

/// <summary>Card information; the first 1028 bytes are the item header.</summary>
[StructLayout(LayoutKind.Explicit, Size = 1556)]
internal unsafe struct CardInfoNative
{
    [FieldOffset(0)] public fixed byte object_id[1024];
    [FieldOffset(1024)] public int result;
    [FieldOffset(1028)] public int enable;
    [FieldOffset(1032)] public int ca_system_id;
    [FieldOffset(1036)] public CardIdNative card_id;
    [FieldOffset(1300)] public fixed byte original_rmp_maker_id[256];
}

/// <summary>One message: the int at 0 selects the filled fields (0 EMM, 1 receiver message).</summary>
[StructLayout(LayoutKind.Explicit, Size = 712)]
internal unsafe struct NativeMailRecord
{
    [FieldOffset(0)] public int message_type;
    [FieldOffset(4)] public fixed byte object_id[20];
    [FieldOffset(24)] public fixed byte date[20];
    [FieldOffset(44)] public fixed byte description[400];
    [FieldOffset(444)] public int broadcaster_group_id;
    [FieldOffset(448)] public int message_id;
    [FieldOffset(452)] public int reading;
    [FieldOffset(456)] public fixed byte receiver_message_type[256];
}

/// <summary>One recording schedule, 1352 bytes; the codes are the ones BMxRecScheduleInfo maps.</summary>
[StructLayout(LayoutKind.Explicit, Size = 1352)]
internal unsafe struct NativeRecSchedule
{
    [FieldOffset(0)] public int at_id;
    [FieldOffset(4)] public fixed byte title[256];
    [FieldOffset(260)] public fixed byte label[256];
    [FieldOffset(516)] public int reservation_class;
    [FieldOffset(520)] public fixed byte reserved[256];
    [FieldOffset(776)] public int desired_priority;
    [FieldOffset(780)] public int desired_record_quality;
    [FieldOffset(784)] public int scheduled_event_id;
    [FieldOffset(788)] public int scheduled_network_id;
    [FieldOffset(792)] public int scheduled_transport_stream_id;
    [FieldOffset(796)] public ushort scheduled_service_id;
    [FieldOffset(800)] public int scheduled_broadcast_type;
    [FieldOffset(804)] public fixed byte scheduled_start_date_time[256];
    [FieldOffset(1060)] public int scheduled_duration_sec;
    [FieldOffset(1064)] public int total_desired_record_count;
    [FieldOffset(1068)] public int time_migration;
    [FieldOffset(1072)] public int schedule_state;
    [FieldOffset(1076)] public int current_record_count;
    [FieldOffset(1080)] public int fail_record_count;
    [FieldOffset(1084)] public int fail_record_state;
    [FieldOffset(1088)] public int repeat_day_of_the_week;
    [FieldOffset(1092)] public fixed byte keyword[256];
    [FieldOffset(1348)] public int genre_code;
}

/// <summary>
/// Auto-display message: the text lies inline at 0 when its capacity (int at 20) is below 16,
/// else the pointer at 0 holds it; display, horizontal and vertical position at 24, 28, 32.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 40)]
internal unsafe struct NativeAutoDisplayMessage
{
    [FieldOffset(0)] public fixed byte text[16];
    [FieldOffset(0)] public sbyte* text_pointer;
    [FieldOffset(16)] public int length;
    [FieldOffset(20)] public int capacity;
    [FieldOffset(24)] public int display;
    [FieldOffset(28)] public int horizontal_position;
    [FieldOffset(32)] public int vertical_position;
}

/// <summary>
/// Head of the SR control's callback buffer: GCHandles (as IntPtr, zero for none) of the managed
/// callbacks that the buffer carries.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SrNativeBufferHeader
{
    public IntPtr browseCallback;
    public IntPtr stateChangeCallback;
}

/// <summary>
/// Buffer that the SR control hands to the SDK as the context of its callbacks.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SrNativeBuffer
{
    public SrNativeBufferHeader header;
}
#endregion
