/*
 * Holds one program event's data (start time, duration, IDs, name, description, content bytes,
 * rating, flags, and component and shared-event lists) and exposes each field through a read-only
 * property. ToProgramInfo turns it into a ProgramInfo: scalar fields are copied, content bytes
 * become genre pairs, and the lists are wrapped as read-only collections. Because the only
 * constructor is private and sets nothing, any list may be null, which is why ToProgramInfo checks
 * each one before use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Data.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner {
    // ::Ixtevik::BMx::Data::ATS::EventInfo
    public sealed class CEventInfo {
        /// <summary>開始時刻</summary>
        private DateTime startTime;

        /// <summary>継続時間</summary>
        private TimeSpan duration;

        /// <summary>イベント ID</summary>
        private ushort eventId;

        /// <summary>サービス ID</summary>
        private ushort serviceId;

        /// <summary>イベント名称</summary>
        private string eventName;

        /// <summary>番組詳細</summary>
        private string eventDescription;

        /// <summary>コンテント種別</summary>
        private List<byte> contentNibble;

        /// <summary>パレンタル・レート</summary>
        private byte rating;

        /// <summary>フリー CA モードであるか</summary>
        private bool freeCAMode;

        /// <summary>存在のフラグ</summary>
        private byte existFlag;

        /// <summary>映像コンポーネント種別リスト</summary>
        private List<VideoComponentType> videoComponentTypeList;

        /// <summary>音声コンポーネント種別リスト</summary>
        private List<AudioComponentType> audioComponentTypeList;

        /// <summary>音声コンポーネント品質識別リスト</summary>
        private List<AudioQualityIndicator> audioQualityIndicatorList;

        /// <summary>イベント共有情報サービス ID リスト</summary>
        private List<ushort> eventSharedServiceIdList;

        /// <summary>イベント共有情報イベント ID リスト</summary>
        private List<ushort> eventSharedEventIdList;

        /// <summary>字幕情報が含まれているか</summary>
        private bool hasSubtitle;

        /// <summary>
        /// Leaves every field at its default, so IDs and rating start at zero, flags at false, and
        /// strings and lists at null.
        /// </summary>
        private CEventInfo() { }

        /// <summary>
        /// Builds a new ProgramInfo on each call. A null list leaves the matching ProgramInfo
        /// member unset rather than empty, and ServiceId and ExistFlag are not carried over.
        /// </summary>
        public ProgramInfo ToProgramInfo() {
            ProgramInfo pi = new ProgramInfo();

            pi.EventID = this.eventId;
            pi.Title = this.eventName;
            pi.StartTime = this.startTime;
            pi.Duration = this.duration;
            pi.Description = this.eventDescription;

            pi.CaptionInfo = this.hasSubtitle;
            pi.FreeCAMode = this.freeCAMode;
            // Each content byte packs two nibbles: the high one becomes the pair's key and the low
            // one its value, so 0x3A gives the pair (3, 10).
            if (this.contentNibble != null) {
                List<KeyValuePair<byte, byte>> lkvp = new List<KeyValuePair<byte, byte>>();
                foreach (byte contentByte in this.contentNibble) {
                    byte major = (byte)(contentByte >> 4);
                    // Bytes whose high nibble is 14 add no pair, so 0xE5 is dropped. Input made
                    // only of such bytes yields an empty GenreCode, not a null one.
                    if (major != 14) { // ユーザ定義
                        lkvp.Add(new KeyValuePair<byte, byte>(major, (byte)(contentByte & 0x0f)));
                    }
                }
                pi.GenreCode = new ReadOnlyCollection<KeyValuePair<byte, byte>>(lkvp);
            }
            // These wrappers do not copy, so later changes made to the field lists through the
            // list-returning properties show up in the returned ProgramInfo.
            if (videoComponentTypeList != null) {
                pi.VideoComponentType = new ReadOnlyCollection<VideoComponentType>(videoComponentTypeList);
            }
            if (audioComponentTypeList != null) {
                pi.AudioComponentType = new ReadOnlyCollection<AudioComponentType>(audioComponentTypeList);
            }
            if (audioQualityIndicatorList != null) {
                pi.AudioComponentQualityIndicator = new ReadOnlyCollection<AudioQualityIndicator>(audioQualityIndicatorList);
            }
            // Shared entries pair the two ID lists by index, so they are built only when the event
            // ID list exists and both lists have equal length. Otherwise SharedEventList stays
            // unset.
            if (eventSharedEventIdList != null && eventSharedServiceIdList.Count.Equals(eventSharedEventIdList.Count)) {
                List<EventShared> les = new List<EventShared>();
                // With service IDs [1024, 1025] and event IDs [10, 20], this yields two entries:
                // (1024, 10) and (1025, 20).
                for (int i = 0; i < eventSharedServiceIdList.Count; i++) {
                    EventShared es = new EventShared();
                    es.ServiceID = eventSharedServiceIdList[i];
                    es.EventID = eventSharedEventIdList[i];
                    les.Add(es);
                }
                pi.SharedEventList = new ReadOnlyCollection<EventShared>(les);
            }
            // The rating byte is copied unchanged, with no range check.
            pi.ParentalRate = this.rating;
            return pi;
        }

        /// <summary>
        /// 開始時刻を取得する.
        /// </summary>
        /// <returns>開始時刻</returns>
        public DateTime StartTime {
            get {
                return this.startTime;
            }
        }

        /// <summary>
        /// 継続時間を取得する.
        /// </summary>
        /// <returns>継続時間</returns>
        public TimeSpan Duration {
            get {
                return this.duration;
            }
        }

        /// <summary>
        /// イベント ID を取得する.
        /// </summary>
        /// <returns>イベント ID</returns>
        public ushort EventId {
            get {
                return this.eventId;
            }
        }

        /// <summary>
        /// サービス ID を取得する.
        /// </summary>
        /// <returns>サービス ID</returns>
        public ushort ServiceId {
            get {
                return this.serviceId;
            }
        }

        /// <summary>
        /// イベント名称を取得する.
        /// </summary>
        /// <returns>イベント名称</returns>
        public string EventName {
            get {
                return this.eventName;
            }
        }

        /// <summary>
        /// 番組詳細を取得する.
        /// </summary>
        /// <returns>番組詳細</returns>
        public string EventDescription {
            get {
                return this.eventDescription;
            }
        }

        /// <summary>
        /// コンテント種別を取得する.
        /// </summary>
        /// <returns>コンテント種別</returns>
        public List<byte> ContentNibble {
            // Returns the stored list itself, not a copy, so a caller that modifies it changes
            // what later ToProgramInfo calls produce.
            get {
                return this.contentNibble;
            }
        }

        /// <summary>
        /// パレンタル・レートを取得する.
        /// </summary>
        /// <returns>パレンタル・レート</returns>
        public byte Rating {
            get {
                return this.rating;
            }
        }

        /// <summary>
        /// フリー CA モードであるかの判定.
        /// </summary>
        /// <returns>フリー CA モードであるか</returns>
        public bool FreeCAMode {
            get {
                return this.freeCAMode;
            }
        }

        /// <summary>
        /// 存在のフラグを取得する.
        /// </summary>
        /// <returns>存在のフラグ</returns>
        public byte ExistFlag {
            get {
                return this.existFlag;
            }
        }

        /// <summary>
        /// 映像コンポーネント種別リストを取得する.
        /// </summary>
        /// <returns>映像コンポーネント種別リスト</returns>
        public List<VideoComponentType> VideoComponentTypeList {
            get {
                return this.videoComponentTypeList;
            }
        }

        /// <summary>
        /// 音声コンポーネント種別リストを取得する.
        /// </summary>
        /// <returns>音声コンポーネント種別リスト</returns>
        public List<AudioComponentType> AudioComponentTypeList {
            get {
                return this.audioComponentTypeList;
            }
        }

        /// <summary>
        /// 音声コンポーネント品質識別リストを取得する.
        /// </summary>
        /// <returns>音声コンポーネント品質識別リスト</returns>
        public List<AudioQualityIndicator> AudioQualityIndicatorList {
            get {
                return this.audioQualityIndicatorList;
            }
        }

        /// <summary>
        /// イベント共有情報サービス ID リストを取得する.
        /// </summary>
        /// <returns>イベント共有情報サービス ID リスト</returns>
        public List<ushort> EventSharedServiceIdList {
            // Index i here matches index i of EventSharedEventIdList, and ToProgramInfo relies on
            // that pairing.
            get {
                return this.eventSharedServiceIdList;
            }
        }

        /// <summary>
        /// イベント共有情報イベント ID リストを取得する.
        /// </summary>
        /// <returns>イベント共有情報イベント ID リスト</returns>
        public List<ushort> EventSharedEventIdList {
            get {
                return this.eventSharedEventIdList;
            }
        }

        /// <summary>
        /// 字幕情報が含まれているかの判定.
        /// </summary>
        /// <returns>字幕情報が含まれているか</returns>
        public bool HasSubtitle {
            get {
                return this.hasSubtitle;
            }
        }
    }
}
