/*
 * Copies three byte-array fields from a native RawRecordData record when built, then exposes them
 * read-only. The unsafe internal constructor is the only place they are set.
 */
using System;

namespace Ixtevik.BMx.Cppcli {
    // 録画ファイル情報(無音区間認識型日別リスト)
    public sealed class BMxRecByDayInfo {
        // 無音区間認識型日別リスト ID
        private byte[] at_objectId;

        // 無音区間認識型日別リストの親の ID
        private byte[] at_parentId;

        // クラス名
        private byte[] upnp_class;

        /// <summary>
        /// Returns the array itself, so callers can change its contents.
        /// </summary>
        public byte[] At_objectId {
            get { return this.at_objectId; }
        }

        public byte[] At_parentId {
            get { return this.at_parentId; }
        }

        public byte[] Upnp_class {
            get { return this.upnp_class; }
        }

        internal unsafe BMxRecByDayInfo(RawRecordData* native) {
            // A null pointer is rejected before any field is read, so no partly filled object is
            // returned.
            if (native == null)
                throw new Exception("E_INVALIDARG");

            this.at_objectId = Helpers.GetStringFromHString(native->at_objectId);
            this.at_parentId = Helpers.GetStringFromHString(native->at_parentId);
            this.upnp_class = Helpers.GetStringFromHString(native->upnp_class);
        }
    }
}
