/*
 * Holds the content-directory metadata that a device reports, as plain settable properties.
 * CdsObject carries the identity, parent, reference and title that every entry has. CdsContainer
 * adds the program, broadcast, recording and resource fields, and Res describes one media
 * resource. Nothing here checks or converts a value, and every property keeps its type's default
 * until the code that builds the object fills it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Data
{
    /// <summary>
    /// コンテンツディレクトリのオブジェクト (what every content of a device has).
    /// </summary>
    public class CdsObject
    {
        /// <summary>オブジェクト ID</summary>
        public string At_objectId { get; set; }

        /// <summary>親コンテナの ID</summary>
        public string At_parentId { get; set; }

        /// <summary>参照元アイテムの ID</summary>
        public string At_refID { get; set; }

        /// <summary>クラス名</summary>
        public string Upnp_class { get; set; }

        /// <summary>タイトル</summary>
        public string Dc_title { get; set; }
    }

    /// <summary>
    /// コンテンツの全メタデータ (built by BMxContentInfo.ToCdsContainer).
    /// </summary>
    public class CdsContainer : CdsObject
    {
        /// <summary>
        /// Multi-valued fields are read-only collections, so a change means assigning a whole new
        /// collection. Program joins the genres with commas.
        /// </summary>
        public ReadOnlyCollection<string> Upnp_genre { get; set; }
        public string Upnp_channelName { get; set; }
        public string Upnp_channelNr { get; set; }
        /// <summary>
        /// These times and flags are nullable: null means the value was never set, which is
        /// distinct from false or any real time. String concatenation prints null as empty text.
        /// </summary>
        public DateTime? Upnp_scheduledStartTime { get; set; }
        public DateTime? Upnp_scheduledEndTime { get; set; }
        public string Upnp_rating { get; set; }
        public Uri Upnp_icon { get; set; }
        public string Upnp_icon_at_arib_resolution { get; set; }
        public DateTime? Dc_date { get; set; }
        public string Dc_description { get; set; }
        /// <summary>
        /// Left unset, this reads as Unknown, the enum's zero value. The same holds for
        /// Res.SeekAvailability, which starts at NotAvailable.
        /// </summary>
        public AribObjectType Arib_objectType { get; set; }
        public ReadOnlyCollection<KeyValuePair<string, string>> Arib_longDescription { get; set; }
        /// <summary>
        /// Video component types stay raw bytes, while the audio list below is typed as
        /// AribAudioComponentType.
        /// </summary>
        public ReadOnlyCollection<byte> Arib_videoComponentType { get; set; }
        public ReadOnlyCollection<AribAudioComponentType> Arib_audioComponentType { get; set; }
        public string Arib_copyControlInfo { get; set; }
        public bool? Arib_dataProgramInfo { get; set; }
        public bool? Arib_dataProgramInfoAtSync { get; set; }
        public bool? Arib_multiViewInfo { get; set; }
        public ReadOnlyCollection<bool> Arib_captionInfo { get; set; }
        public bool? Arib_multiESInfo { get; set; }
        public bool? Arib_caProgramInfo { get; set; }
        public string Arib_caProgramInfoAtPrice { get; set; }
        public bool? Arib_caProgramInfoAtAvailable { get; set; }
        /// <summary>
        /// The AirTuner identifiers and counters are kept as text, so no numeric parsing or range
        /// check happens here.
        /// </summary>
        public string AirTuner_genreCode { get; set; }
        public string AirTuner_networkID { get; set; }
        public string AirTuner_transportStreamID { get; set; }
        public string AirTuner_transportStreamName { get; set; }
        public string AirTuner_serviceID { get; set; }
        public string AirTuner_serviceType { get; set; }
        public string AirTuner_tsRmpMakerID { get; set; }
        public string AirTuner_presentEventID { get; set; }
        public string AirTuner_followingEventID { get; set; }
        public string AirTuner_remoteProhibit { get; set; }
        public string Upnp_signalStrength { get; set; }
        public bool? Upnp_signalLocked { get; set; }
        public bool? Upnp_tuned { get; set; }
        public bool? AirTuner_protection { get; set; }
        public string AirTuner_copyCount { get; set; }
        public string AirTuner_label { get; set; }
        /// <summary>
        /// Link-valued fields are Uri objects rather than text, so whatever builds the object must
        /// have parsed the text into a Uri before assigning it.
        /// </summary>
        public Uri AirTuner_thumbnailURI { get; set; }
        public bool? AirTuner_recordingState { get; set; }
        public string AirTuner_recordedState { get; set; }
        public string AirTuner_recordedSize { get; set; }
        public string AirTuner_recordedTotalSize { get; set; }
        public string AirTuner_startOffset { get; set; }
        public string AirTuner_resumeOffset { get; set; }
        public string AirTuner_viewingState { get; set; }
        public string AirTuner_relationTag { get; set; }
        public Uri AirTuner_relationSiteURI { get; set; }
        public string AirTuner_epg { get; set; }
        /// <summary>
        /// Program reads only the first entry's Uri, and an empty collection gives no URI there.
        /// </summary>
        public ReadOnlyCollection<Res> Res { get; set; }
        public ReadOnlyCollection<string> Upnp_album { get; set; }
        public ReadOnlyCollection<Uri> Upnp_albumArtUri { get; set; }
    }

    /// <summary>
    /// メディアリソース
    /// </summary>
    public sealed class Res
    {
        /// <summary>リソースの URI</summary>
        public Uri Uri { get; set; }

        /// <summary>プロトコル情報</summary>
        public string ProtocolInfo { get; set; }

        /// <summary>サイズ (バイト)</summary>
        public long Size { get; set; }

        /// <summary>再生時間</summary>
        public string Duration { get; set; }

        /// <summary>シーク可否</summary>
        public SeekAvailability SeekAvailability { get; set; }
    }
}
