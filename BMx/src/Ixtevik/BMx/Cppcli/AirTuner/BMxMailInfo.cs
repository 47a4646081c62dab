/*
 * Turns one native mail record into a managed object by reading fields at fixed byte offsets from
 * the record's start and decoding its strings as UTF-8. The int at offset 0 is a message type that
 * decides which type-specific fields are read. The read flag and the three leading strings are
 * read for every record.
 */
using System.Text;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    public sealed class BMxMailInfo
    {
        internal string RawObjectId;

        internal string RawDate;

        /// <summary>
        /// Stays 0 unless the record's type is EMM_MESSAGE, as does RawMessageId.
        /// </summary>
        internal int RawBroadcasterGroupId;

        internal string RawDescription;

        internal int RawMessageId;

        internal bool RawReading;

        /// <summary>
        /// Stays null unless the record's type is RECEIVER_MESSAGE.
        /// </summary>
        internal string RawReceiverMessageType;

        internal unsafe BMxMailInfo(NativeMailRecord* src)
        {
            // A null pointer leaves every field at its default: null strings, zero ids and false.
            if (null != src)
            {
                Encoding enc = Encoding.UTF8;
                // Byte pointer arithmetic lets each field be reached by its byte offset instead of
                // through the struct's declared members.
                byte* raw = (byte*)src;

                this.RawObjectId = NativeString.ToManagedString((sbyte*)(raw + 4), enc);
                this.RawDate = NativeString.ToManagedString((sbyte*)(raw + 24), enc);
                this.RawDescription = NativeString.ToManagedString((sbyte*)(raw + 44), enc);
                // Any other type reads no type-specific fields.
                switch (*(int*)raw)
                {
                    case (int)BMxAtsMessageType.EMM_MESSAGE:
                        this.RawBroadcasterGroupId = *(int*)(raw + 444);
                        this.RawMessageId = *(int*)(raw + 448);
                        break;
                    case (int)BMxAtsMessageType.RECEIVER_MESSAGE:
                        this.RawReceiverMessageType = NativeString.ToManagedString((sbyte*)(raw + 456), enc);
                        break;
                }
                // Any nonzero value counts as read, so 2 gives true.
                this.RawReading = (0 == *(int*)(raw + 452)) ? false : true;
            }
        }

        public string ObjectID
        {
            get
            {
                return this.RawObjectId;
            }
        }

        public string Date
        {
            get
            {
                return this.RawDate;
            }
        }

        public int CaBroadcasterGroupID
        {
            get
            {
                return this.RawBroadcasterGroupId;
            }
        }

        public string Discription
        {
            get
            {
                return this.RawDescription;
            }
        }

        public int MessageID
        {
            get
            {
                return this.RawMessageId;
            }
        }

        public bool Reading
        {
            get
            {
                return this.RawReading;
            }
        }

        public string ReceiverMessageType
        {
            get
            {
                return this.RawReceiverMessageType;
            }
        }
    }
}
