using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// BMxAtsSrCtrlWrapper ラッパークラス
    /// </summary>
    public sealed class CSrControlWrapper : ISrControlWrapper, IDisposable
    {
        /// <summary>
        /// SRCtrlWrapperインスタンスハンドルポインタ
        /// </summary>
        unsafe private SrControlHandle* weakPtr;
        /// <summary>
        /// 自身のGCHandle
        /// </summary>
        private GCHandle gch;
        /// <summary>
        /// ネイティブ側に渡すバッファのポインタ
        /// </summary>
        unsafe SrNativeBuffer* cbPtr;

        #region コンストラクタ(ドキュメント参照)
        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        unsafe internal CSrControlWrapper(SrControlHandle* ptr)
        {
            // The handle is kept as given. Only DisposeNativeObject passes it to the native
            // destructor.
            this.weakPtr = ptr;
            // Unmanagedのメモリーを確保する
            SrNativeBuffer* ptr2 = (SrNativeBuffer*)Marshal.AllocHGlobal((int)sizeof(SrNativeBuffer));
            bool initialized = false;
            try
            {   // 上で確保したメモリーを初期化する
                if (ptr2 != null)
                {
                    Cppcli.Common.SetClearCallback((SrNativeBufferHeader*)ptr2);
                    this.cbPtr = ptr2;  // ポインタ保存
                }
                else
                {
                    this.cbPtr = null;
                }
                // This is set only after the buffer pointer is stored. If SetClearCallback throws,
                // the finally block frees the buffer and the exception then propagates.
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {   //例外発生の場合は確保したメモリーをMarshalで解放する
                    Marshal.FreeHGlobal((IntPtr)ptr2);
                }
            }
        }
        #endregion

        #region ネイティブ側のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// ネイティブ側のオブジェクトを破棄する
        /// </summary>
        unsafe private void DisposeNativeObject()
        {
            if (this.weakPtr != null)
            {
                // weakPtr is nulled after destruction so that a second call never destroys the
                // handle twice.
                Cppcli.Common.BMx_Ats_SRCtrlWrapper_Destruct(this.weakPtr);  // ネイティブ側で確保したメモリを解放する
                this.weakPtr = null;
            }

            // GCHandle.Free throws on an unallocated handle, hence the check.
            if (gch.IsAllocated)
            {
                gch.Free();
            }
        }

        #endregion

        #region マネージ部のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// マネージ部のオブジェクトを破棄する
        /// </summary>
        unsafe private void DisposeManagedResource()
        {
            if (cbPtr != null)
            {
                // The callback is released before the buffer is freed, because the header lives
                // inside that buffer.
                Cppcli.Common.ReleaseCallback((SrNativeBufferHeader*)cbPtr);

                Marshal.FreeHGlobal((IntPtr)cbPtr);    // Unmanagedのメモリー解放
                // Clearing the pointer makes a second Dispose skip both the release and the free.
                cbPtr = null;
            }
        }
        #endregion

        #region IDisposable メンバ

        #region オブジェクトを破棄する(IDisposableドキュメント参照)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                DisposeManagedResource();   // マネージ部でnewされたオブジェクトを破棄。
            }
            else
            {
                // ネイティブ側でのクラスインスタンスを破棄。
                DisposeNativeObject();
            }
        }
        #endregion

        #region オブジェクトを破棄する(IDisposable ドキュメント)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion
    }
}
