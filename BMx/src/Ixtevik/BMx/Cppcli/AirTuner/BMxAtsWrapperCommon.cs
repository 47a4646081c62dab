/*
 * Builds managed snapshots of two native records. BMxAutoDisplayMessage reads a display mode, two
 * positions and a description from fixed byte offsets of a native auto-display message.
 * BMxRecScheduleInfo reads a native recording schedule the same way, maps integer codes onto the
 * AirTuner enums and converts its strings from UTF-8. Both copy everything in the constructor and
 * keep no native pointer afterwards, so their Dispose methods release nothing. BMxRecScheduleInfo
 * can also be built empty and filled through its setters, which change only its managed fields.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using Ixtevik.BMx.Type.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// Read-only view of a native auto-display message; all four values are fixed at construction.
    /// </summary>
    public sealed class BMxAutoDisplayMessage : IDisposable
    {
        private BMxAtsAutoDisplayMessageDisplay 
            display;
        private BMxAtsAutoDisplayMessageHorizontalPosition 
            horizontalPosition;
        private BMxAtsAutoDisplayMessageVerticalPosition 
            verticalPosition;
        private string description;

        /// <summary>
        /// The native struct is read by raw byte offset. The ints at 24, 28 and 32 are cast
        /// straight to the three enums without a range check, so an unknown code becomes an unnamed
        /// enum value.
        /// </summary>
        internal unsafe BMxAutoDisplayMessage(NativeAutoDisplayMessage* autoDisplayMessageStruct)
        {
            this.display = (BMxAtsAutoDisplayMessageDisplay)(*(int*)((nint)autoDisplayMessageStruct + 24));
            this.horizontalPosition = (BMxAtsAutoDisplayMessageHorizontalPosition)(*(int*)((nint)autoDisplayMessageStruct + 28));
            this.verticalPosition = (BMxAtsAutoDisplayMessageVerticalPosition)(*(int*)
                                ((nint)autoDisplayMessageStruct + 32));
            sbyte* text;
            // The int at byte 20 decides where the text is. At 16 or more, the first bytes of the
            // struct hold a pointer to the text; below 16, the text sits inline from offset 0. For
            // example, a value of 15 reads inline and 16 follows the pointer.
            if ((uint)16 <= (uint)*(int*)((nint)autoDisplayMessageStruct + 20))
            {
                text = *(sbyte**)autoDisplayMessageStruct;
            } else
            {
                text = (sbyte*)autoDisplayMessageStruct;
            }
            // The text is converted from UTF-8 into a managed string, so the object no longer
            // needs the native struct.
            this.description = NativeApi.ToManagedString(text, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Empty, because the object holds only managed copies and has nothing to release.
        /// </summary>
        private void g_InvokeDispose()
        {
        }

        public BMxAtsAutoDisplayMessageDisplay Display
        {
            get
            {
                return this.display;
            }
        }

        public BMxAtsAutoDisplayMessageHorizontalPosition HorizontalPosition
        {
            get
            {
                return this.horizontalPosition;
            }
        }

        public BMxAtsAutoDisplayMessageVerticalPosition VerticalPosition
        {
            get
            {
                return this.verticalPosition;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDisposing)
        {
            if (isDisposing)
                g_InvokeDispose();
        }

        /// <summary>
        /// Has no effect beyond suppressing finalization, since g_InvokeDispose does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Managed copy of one schedule entry. Every property is read-write, and nothing in this class
    /// sends values back to native code.
    /// </summary>
    public sealed class BMxRecScheduleInfo : System.IDisposable
    {
        private uint atId;
        private string title;
        private string label;
        private Ixtevik.BMx.Type.AirTuner.ReservationTypes 
            reservationClass;
        private Ixtevik.BMx.Type.AirTuner.RecordProtection 
            desiredPriority;
        private Ixtevik.BMx.Type.AirTuner.VideoQuality 
            desiredRecordQuality;
        private uint scheduledEventId;
        private uint scheduledNetworkId;
        private uint scheduledTransportStreamId;
        private ushort scheduledServiceId;
        private Ixtevik.BMx.Type.AirTuner.BroadcastTypes 
            scheduledBroadcastType;
        private System.DateTime scheduledStartDateTime;
        private System.TimeSpan scheduledDuration;
        private uint totalDesiredRecordCount;
        private bool timeMigration;
        private Ixtevik.BMx.Type.AirTuner.RecScheduleState 
            scheduleState;
        private uint currentRecordCount;
        private uint failRecordCount;
        private uint failRecordState;
        /// <summary>
        /// Copied as a raw uint; this class does not interpret it.
        /// </summary>
        private uint repeatDayOfTheWeek;
        private string keyword;
        private uint genreCode;

        /// <summary>
        /// Only this constructor sets DesiredRecordQuality to Default explicitly; every other field
        /// starts at its zero value.
        /// </summary>
        public BMxRecScheduleInfo()
        {
            this.desiredRecordQuality = 
            Ixtevik.BMx.Type.AirTuner.VideoQuality.Default;
        }

        /// <summary>
        /// Copies a native schedule record by fixed byte offsets. A null pointer leaves every field
        /// at its zero value, including DesiredRecordQuality, which the public constructor sets to
        /// Default instead.
        /// </summary>
        internal unsafe BMxRecScheduleInfo(NativeRecSchedule* recScheduleInfo)
        {
            if (recScheduleInfo != null)
            {
                // Signed ints are reinterpreted as uint, so a native -1 becomes 4294967295.
                this.atId = (uint)*(int*)recScheduleInfo;
                // Title and label are UTF-8 strings starting at bytes 4 and 260, converted through
                // ToManagedString.
                this.title = NativeApi.ToManagedString((sbyte*)recScheduleInfo + 4, System.Text.Encoding.UTF8);
                this.label = NativeApi.ToManagedString((sbyte*)recScheduleInfo + 260, 
                    System.Text.Encoding.UTF8);
                // Codes 0 to 2 map to the three reservation types; any other code leaves Class at
                // its zero value.
                switch (*(int*)((nint)recScheduleInfo + 516))
                {
                    case 0:
                        this.reservationClass = 
                        Ixtevik.BMx.Type.AirTuner.ReservationTypes.ViewSchedule;
                        break;
                    case 1:
                        this.reservationClass = 
                        Ixtevik.BMx.Type.AirTuner.ReservationTypes.RecSchedule;
                        break;
                    case 2:
                        this.reservationClass = 
                        Ixtevik.BMx.Type.AirTuner.ReservationTypes.KeywordRecSchedule;
                        break;
                    default:
                        break;
                }
                // Codes other than 0 and 1 leave DesiredPriority at its zero value.
                switch (*(int*)((nint)recScheduleInfo + 776))
                {
                    case 0:
                        this.desiredPriority = 
                        Ixtevik.BMx.Type.AirTuner.RecordProtection.Normal;
                        break;
                    case 1:
                        this.desiredPriority = 
                        Ixtevik.BMx.Type.AirTuner.RecordProtection.High;
                        break;
                    default:
                        break;
                }
                // Code 4 maps to D4P. Code 3 and codes outside 0 to 4 assign nothing, so the field
                // keeps default(VideoQuality).
                switch (*(int*)((nint)recScheduleInfo + 780))
                {
                    case 0:
                        this.desiredRecordQuality = 
                        Ixtevik.BMx.Type.AirTuner.VideoQuality.Default;
                        break;
                    case 1:
                        this.desiredRecordQuality = 
                        Ixtevik.BMx.Type.AirTuner.VideoQuality.SdP;
                        break;
                    case 2:
                        this.desiredRecordQuality = 
                        Ixtevik.BMx.Type.AirTuner.VideoQuality.HdP;
                        break;
                    case 3:
                        break;
                    case 4:
                        this.desiredRecordQuality = 
                        Ixtevik.BMx.Type.AirTuner.VideoQuality.D4P;
                        break;
                    default:
                        break;
                }
                // Event, network and transport stream ids are ints at 784, 788 and 792,
                // reinterpreted as uint; the service id is a 16-bit read at 796.
                this.scheduledEventId = (uint)*(int*)((nint)recScheduleInfo + 784);
                this.scheduledNetworkId = (uint)*(int*)((nint)recScheduleInfo + 788);
                this.scheduledTransportStreamId = (uint)*(int*)((nint)recScheduleInfo + 792);
                this.scheduledServiceId = *(ushort*)((nint)recScheduleInfo + 796);
                // Unlike the other switches, this one assigns default(BroadcastTypes) explicitly
                // for an unknown code.
                switch (*(int*)((nint)recScheduleInfo + 800))
                {
                    case 0:
                        this.scheduledBroadcastType = 
                        Ixtevik.BMx.Type.AirTuner.BroadcastTypes.Terrestrial;
                        break;
                    case 1:
                        this.scheduledBroadcastType = 
                        Ixtevik.BMx.Type.AirTuner.BroadcastTypes.Cs;
                        break;
                    case 2:
                        this.scheduledBroadcastType = 
                        Ixtevik.BMx.Type.AirTuner.BroadcastTypes.Bs;
                        break;
                    default:
                        this.scheduledBroadcastType = 
                        default(Ixtevik.BMx.Type.AirTuner.BroadcastTypes);
                        break;
                }
                // The start time is stored as text at byte 804 and parsed by Convert.ToDateTime
                // with the current culture. Text it cannot parse throws FormatException out of
                // this constructor.
                this.scheduledStartDateTime = Convert.ToDateTime(NativeApi.ToManagedString((sbyte*)
                    recScheduleInfo + 804, 
                    System.Text.Encoding.UTF8));
                // The duration is a count of seconds; for example, 5400 becomes 1 hour 30 minutes.
                this.scheduledDuration = new System.TimeSpan(0, 0, 
                    *(int*)((nint)recScheduleInfo + 1060));
                this.totalDesiredRecordCount = (uint)*(int*)((nint)recScheduleInfo + 1064);
                // Any nonzero int counts as true.
                this.timeMigration = *(int*)((nint)recScheduleInfo + 1068) != 0;
                // Codes 0 to 4 map to the five states; any other code leaves ScheduleState at its
                // zero value.
                switch (*(int*)((nint)recScheduleInfo + 1072))
                {
                    case 0:
                        this.scheduleState = 
                        Ixtevik.BMx.Type.AirTuner.RecScheduleState.NotObtained;
                        break;
                    case 1:
                        this.scheduleState = 
                        Ixtevik.BMx.Type.AirTuner.RecScheduleState.SuccessToRecord;
                        break;
                    case 2:
                        this.scheduleState = 
                        Ixtevik.BMx.Type.AirTuner.RecScheduleState.FailToRecord;
                        break;
                    case 3:
                        this.scheduleState = 
                        Ixtevik.BMx.Type.AirTuner.RecScheduleState.Recording;
                        break;
                    case 4:
                        this.scheduleState = 
                        Ixtevik.BMx.Type.AirTuner.RecScheduleState.Waiting;
                        break;
                    default:
                        break;
                }
                // The counters and the fail state are ints reinterpreted as uint without checks.
                this.currentRecordCount = (uint)*(int*)((nint)recScheduleInfo + 1076);
                this.failRecordCount = (uint)*(int*)((nint)recScheduleInfo + 1080);
                this.failRecordState = (uint)*(int*)((nint)recScheduleInfo + 1084);
                this.repeatDayOfTheWeek = (uint)*(int*)((nint)recScheduleInfo + 1088);
                // The keyword is text at byte 1092, converted from UTF-8 like the title.
                this.keyword = NativeApi.ToManagedString((sbyte*)recScheduleInfo + 1092, 
                    System.Text.Encoding.UTF8);
                // The genre code is the last value read, at byte 1348.
                this.genreCode = (uint)*(int*)((nint)recScheduleInfo + 1348);
            }
        }

        /// <summary>
        /// Empty, because the object holds only managed copies.
        /// </summary>
        private void g_InvokeDispose()
        {
        }

        /// <summary>
        /// This setter and every later one store the value as given, without checks, and change
        /// only this object.
        /// </summary>
        public uint AtId
        {
            get
            {
                return this.atId;
            }
            set
            {
                this.atId = value;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
            }
        }

        /// <summary>
        /// Exposed as Class but stored in reservationClass.
        /// </summary>
        public Ixtevik.BMx.Type.AirTuner.ReservationTypes Class
        {
            get
            {
                return this.reservationClass;
            }
            set
            {
                this.reservationClass = value;
            }
        }

        public Ixtevik.BMx.Type.AirTuner.RecordProtection DesiredPriority
        {
            get
            {
                return this.desiredPriority;
            }
            set
            {
                this.desiredPriority = value;
            }
        }

        public Ixtevik.BMx.Type.AirTuner.VideoQuality DesiredRecordQuality
        {
            get
            {
                return this.desiredRecordQuality;
            }
            set
            {
                this.desiredRecordQuality = value;
            }
        }

        public uint ScheduledEventId
        {
            get
            {
                return this.scheduledEventId;
            }
            set
            {
                this.scheduledEventId = value;
            }
        }

        public uint ScheduledNetworkId
        {
            get
            {
                return this.scheduledNetworkId;
            }
            set
            {
                this.scheduledNetworkId = value;
            }
        }

        public uint ScheduledTransportStreamId
        {
            get
            {
                return this.scheduledTransportStreamId;
            }
            set
            {
                this.scheduledTransportStreamId = value;
            }
        }

        public ushort ScheduledServiceId
        {
            get
            {
                return this.scheduledServiceId;
            }
            set
            {
                this.scheduledServiceId = value;
            }
        }

        public Ixtevik.BMx.Type.AirTuner.BroadcastTypes 
            ScheduledBroadcastType
        {
            get
            {
                return this.scheduledBroadcastType;
            }
            set
            {
                this.scheduledBroadcastType = value;
            }
        }

        public System.DateTime ScheduledStartDateTime
        {
            get
            {
                return this.scheduledStartDateTime;
            }
            set
            {
                this.scheduledStartDateTime = value;
            }
        }

        /// <summary>
        /// Holds whole seconds when filled from a native record; the setter accepts any TimeSpan.
        /// </summary>
        public System.TimeSpan ScheduledDuration
        {
            get
            {
                return this.scheduledDuration;
            }
            set
            {
                this.scheduledDuration = value;
            }
        }

        public Ixtevik.BMx.Type.AirTuner.RecScheduleState
            ScheduleState
        {
            get
            {
                return this.scheduleState;
            }
            set
            {
                this.scheduleState = value;
            }
        }

        public uint TotalDesiredRecordCount
        {
            get
            {
                return this.totalDesiredRecordCount;
            }
            set
            {
                this.totalDesiredRecordCount = value;
            }
        }

        /// <summary>
        /// The U1 attributes describe the bool as one byte for interop callers; inside this class
        /// it is an ordinary field.
        /// </summary>
        public bool TimeMigration
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.timeMigration;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.timeMigration = value;
            }
        }

        public uint CurrentRecordCount
        {
            get
            {
                return this.currentRecordCount;
            }
            set
            {
                this.currentRecordCount = value;
            }
        }

        public uint FailRecordCount
        {
            get
            {
                return this.failRecordCount;
            }
            set
            {
                this.failRecordCount = value;
            }
        }

        /// <summary>
        /// Kept as the raw native number; it is not mapped to RecScheduleState.
        /// </summary>
        public uint FailRecordState
        {
            get
            {
                return this.failRecordState;
            }
            set
            {
                this.failRecordState = value;
            }
        }

        public uint RepeatDayOfTheWeek
        {
            get
            {
                return this.repeatDayOfTheWeek;
            }
            set
            {
                this.repeatDayOfTheWeek = value;
            }
        }

        public string Keyword
        {
            get
            {
                return this.keyword;
            }
            set
            {
                this.keyword = value;
            }
        }

        public uint GenreCode
        {
            get
            {
                return this.genreCode;
            }
            set
            {
                this.genreCode = value;
            }
        }

        /// <summary>
        /// With true it runs the empty g_InvokeDispose; with false it does nothing.
        /// </summary>
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDisposing)
        {
            if (isDisposing)
                g_InvokeDispose();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
