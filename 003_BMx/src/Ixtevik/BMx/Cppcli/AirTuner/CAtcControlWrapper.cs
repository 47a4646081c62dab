using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Xml.Serialization;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Cppcli.AirTuner;


namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// BMxAtsATCCtrlWrapper ラッパークラス
    /// </summary>
    public sealed class CAtcControlWrapper : IAtcControlWrapper, IDisposable
    {
        /// <summary>
        /// ATCCtrlWrapperインスタンスハンドルポインタ
        /// </summary>
        unsafe private AtcControlHandle* weakPtr;

        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        unsafe internal CAtcControlWrapper(AtcControlHandle* ptr)
        {
            // The handle is stored as given, null included, and this class never dereferences or
            // frees it.
            this.weakPtr = ptr;
        }

        #region IDisposable メンバ

        #region オブジェクトを破棄する(IDisposableドキュメント参照)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Dispose() passes true, so from there only DisposeManagedResource runs.
            // DisposeNativeObject is reached only when disposing is false. Both bodies are empty
            // here.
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

        #region マネージ部のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// マネージ部のオブジェクトを破棄する
        /// </summary>
        private void DisposeManagedResource()
        {
        }
        #endregion

        #region ネイティブ側のオブジェクトを破棄する(IDisposable ドキュメント参照)
        unsafe private void DisposeNativeObject()
        {
        }
        #endregion

        #endregion
    }
}
