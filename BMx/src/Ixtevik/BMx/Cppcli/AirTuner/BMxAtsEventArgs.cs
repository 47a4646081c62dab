using System;
using System.Collections.ObjectModel;
using Ixtevik.BMx.Type.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Ats", Justification = "BMxAts を名称にそのまま使いたい")]
    public sealed class BMxAtsEventArgs : EventArgs {
        private DTVEvent eventId;
        private ReadOnlyCollection<object> parameters;

        /// <summary>
        /// Parameters are stored as given, not copied, so callers must not keep mutating the
        /// underlying list after raising the event.
        /// </summary>
        public BMxAtsEventArgs(DTVEvent eventId, ReadOnlyCollection<object> parameters) {
            this.eventId = eventId;
            this.parameters = parameters;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "System.Int32 について int は対象外にする必要がある.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "uint", Justification = "System.UInt32 について uint は対象外にする必要がある.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "Common.ATSBool について bool は対象外にする必要がある.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "uint", Justification = "uintパラメータがあるため")]
        public DTVEvent DtvEvent {
            get {
                return this.eventId;
            }
        }

        /// <summary>
        /// Args の順序は以下の通りである.<br />
        /// BMxATS_SSSPEED 時には int が1つ<br />
        /// BMxATS_VOLUME 時には int が1つ<br />
        /// BMxATS_MUTE 時には bool が1つ<br />
        /// BMxATS_SRVC_CHANGE 時には int が1つ<br />
        /// BMxATS_SRVC_CHANGE_RESULT 時には int が1つ<br />
        /// BMxATS_SRVC_STATUS 時には uint が3つ(代表ビデオ PID, 代表音声 PID, 映像種別)<br />
        /// BMxATS_RECVIEW_STATUS 時には uint が4つ(録画時間経過, 再生フラグ, 一時停止フラグ, 巻戻しフラグ)<br />
        /// BMxATS_RECVIEW_RESUME時には long (비트레이트, 再生位置)<br />
        /// BMxATS_CURRENTTIME_CHANGE 時には long が1つ
        /// </summary>
        public ReadOnlyCollection<object> Args {
            get {
                return this.parameters;
            }
        }
    }
}
