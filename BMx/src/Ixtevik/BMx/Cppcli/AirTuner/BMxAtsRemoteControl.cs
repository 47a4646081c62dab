/*
 * Reads the remote control block of a native tuner record: a category and a type, each a 4-byte
 * integer, followed by an account text. BMxAtsTunerInfo builds it from the block at offset 1856 of
 * its own record.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Type.AirTuner;


namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsRemoteControl
    public sealed class BMxAtsRemoteControl : IDisposable
    {
        private RemoteControlCategory at_rctCategory;
        private RemoteControlType at_rctType;
        private String at_rctAccount;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ptr"></param>
        internal unsafe BMxAtsRemoteControl(RemoteControlNative* ptr)
        {
            Encoding enc = Encoding.UTF8;

            // Both integers are cast to their enums unchecked, so undefined values pass through.
            at_rctCategory = (RemoteControlCategory)(*(Int32*)ptr);
            at_rctType = (RemoteControlType)(*(Int32*)((Byte*)ptr + sizeof(Int32)));
            // The account text starts right after the two integers, at byte 8 of the block.
            at_rctAccount = Cppcli.Common.Ptr2Str((SByte*)((Byte*)ptr + sizeof(Int32) + sizeof(Int32)), enc);
        }

        public RemoteControlCategory RemoteControl { get { return this.at_rctCategory; } }
        public RemoteControlType Type { get { return this.at_rctType; } }
        public String Account { get { return this.at_rctAccount; } }

        #region IDisposable メンバ
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
    #endregion

}
