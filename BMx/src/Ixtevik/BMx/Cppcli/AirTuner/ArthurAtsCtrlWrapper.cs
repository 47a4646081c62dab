/*
 * Wraps one native ATS control created for a device. It turns the control's native event callbacks
 * into the managed AtsUpdated event and exposes its ATC, CDS and SR sub-controls as wrapper
 * objects. The constructor builds a callback delegate and a GCHandle to this instance, passes both
 * to the native create call, and then asks the new control for its three sub-controls. Native
 * events arrive in OnAtsEvent, which reads the payload according to the event kind and raises
 * AtsUpdated. Release disposes the sub-control wrappers, destroys the native control and frees the
 * GCHandle last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    public sealed class ArthurAtsCtrlWrapper : IArthurAtsCtrl, IDisposable
    {
        /// <summary>
        /// Signature of the native event callback; the Cdecl attribute fixes how the function
        /// pointer made from it is called.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void AtsEventCallback(int atsEvent, int atsResult, void* pAtsEventInfo, void* conextData);
        /// <summary>
        /// Native control pointer, set to null once ReleaseResources destroys it so that a repeated
        /// release skips the destroy.
        /// </summary>
        private unsafe NativeAtsHandle* h_ArthurAtsCtrlHandle;
        private ICdsControlWrapper cdsControlWrapperInner;
        private IAtcControlWrapper atcControlWrapper;
        private ISrControlWrapper srControlWrapperInner;
        private bool isDisposed;
        /// <summary>
        /// Kept in a field so the delegate behind the registered function pointer is not collected
        /// while the native control can still call it.
        /// </summary>
        private AtsEventCallback atsUpdatedDelegate;
        /// <summary>
        /// Handle to this instance that is given to native code as context; it is freed on creation
        /// failure or at the end of ReleaseResources.
        /// </summary>
        private GCHandle thisHandle;
        private EventHandler<BMxAtsEventArgs> atsUpdatedHandler;

        /// <summary>
        /// Creates the native ATS control of the device, registers atsUpdatedDelegate for its
        /// events, and wraps the control's ATC, CDS and SR sub-controls. A failure throws as
        /// ThrowIfFailed does.
        /// </summary>
        internal unsafe ArthurAtsCtrlWrapper(NativeDeviceHandle* device)
        {
            NativeAtsHandle* ats;
            // The delegate and the handle must both exist before CreateAtsCtrl, because that call
            // receives both of them.
            this.atsUpdatedDelegate = new AtsEventCallback(this.OnAtsEvent);
            this.thisHandle = GCHandle.Alloc(this);
            NativeStatus result = NativeApi.CreateAtsCtrl(device, Marshal.GetFunctionPointerForDelegate(this.atsUpdatedDelegate), GCHandle.ToIntPtr(this.thisHandle), &ats);
            if (result != NativeStatus.Succeeded)
            {
                // On failure no control pointer is stored, so only the handle is freed before the
                // status becomes an exception.
                this.thisHandle.Free();
                NativeApi.ThrowIfFailed(result);
            }
            this.h_ArthurAtsCtrlHandle = ats;
            // Sub-controls are fetched only after creation succeeded; ReleaseResources disposes
            // their wrappers before it destroys the control they came from.
            this.atcControlWrapper = new CAtcControlWrapper(NativeApi.GetAtcControl(ats));
            this.cdsControlWrapperInner = new CCdsControlWrapper(NativeApi.GetCdsControl(ats));
            this.srControlWrapperInner = new CSrControlWrapper(NativeApi.GetSrControl(ats));
        }

        /// <summary>
        /// Turns a native ATS event into AtsUpdated. The event info holds the Args that
        /// BMxAtsEventArgs lists for the event (int32, int32 for bool, uint32 x3 or x4, int64 x2,
        /// int64); any other event carries atsResult as its one int.
        /// </summary>
        private unsafe void OnAtsEvent(int atsEvent, int atsResult, void* pAtsEventInfo, void* conextData)
        {
            List<object> args = new List<object>();
            switch ((DTVEvent)atsEvent)
            {
                case DTVEvent.BMxATS_SSSPEED:
                case DTVEvent.BMxATS_VOLUME:
                case DTVEvent.BMxATS_SRVC_CHANGE:
                case DTVEvent.BMxATS_SRVC_CHANGE_RESULT:
                    args.Add(*(int*)pAtsEventInfo);
                    break;
                case DTVEvent.BMxATS_MUTE:
                    args.Add(*(int*)pAtsEventInfo != 0);
                    break;
                case DTVEvent.BMxATS_SRVC_STATUS:
                case DTVEvent.BMxATS_RECVIEW_STATUS:
                    // Both status events carry consecutive uint32 values: SRVC_STATUS reads three
                    // at byte offsets 0, 4 and 8, and RECVIEW_STATUS reads a fourth at 12.
                    int count = (DTVEvent)atsEvent == DTVEvent.BMxATS_SRVC_STATUS ? 3 : 4;
                    for (int i = 0; i < count; i++)
                    {
                        args.Add(((uint*)pAtsEventInfo)[i]);
                    }
                    break;
                case DTVEvent.BMxATS_RECVIEW_RESUME:
                    args.Add(((long*)pAtsEventInfo)[0]);
                    args.Add(((long*)pAtsEventInfo)[1]);
                    break;
                case DTVEvent.BMxATS_CURRENTTIME_CHANGE:
                    args.Add(*(long*)pAtsEventInfo);
                    break;
                default:
                    args.Add(atsResult);
                    break;
            }
            // Handlers run synchronously inside the native callback, on whatever thread invoked
            // it, and receive the payload as a read-only list.
            this.raise_AtsUpdated(this, new BMxAtsEventArgs((DTVEvent)atsEvent, new ReadOnlyCollection<object>(args)));
        }

        private void g_InvokeDispose()
        {
            this.isDisposed = true;
            this.ReleaseResources();
        }

        private unsafe void ReleaseResources()
        {
            // Wrappers that do not implement IDisposable are skipped, and all of them are handled
            // before the native control is destroyed.
            var srDisposable = this.srControlWrapperInner as IDisposable;
            if (srDisposable != null)
                srDisposable.Dispose();
            var cdsDisposable = this.cdsControlWrapperInner as IDisposable;
            if (cdsDisposable != null)
                cdsDisposable.Dispose();
            var atcDisposable = this.atcControlWrapper as IDisposable;
            if (atcDisposable != null)
                atcDisposable.Dispose();

            {
                var handle = this.h_ArthurAtsCtrlHandle;
                if (handle != null) {
                    NativeApi.DestroyAtsCtrl(handle);
                    this.h_ArthurAtsCtrlHandle = null;
                }
            }
            // The IsAllocated check keeps a second release from freeing the handle again; the
            // handle is freed only after the control that was given it is destroyed.
            if (this.thisHandle.IsAllocated)
                this.thisHandle.Free();
        }

        public IAtcControlWrapper GetIAtcControlWrapper()
        {
            return this.atcControlWrapper;
        }

        public ICdsControlWrapper GetICdsControlWrapper()
        {
            return this.cdsControlWrapperInner;
        }

        public ISrControlWrapper GetISrControlWrapper()
        {
            return this.srControlWrapperInner;
        }

        public event System.EventHandler<BMxAtsEventArgs> AtsUpdated
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.atsUpdatedHandler = (EventHandler<BMxAtsEventArgs>)System.Delegate.Combine(this.atsUpdatedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.atsUpdatedHandler = (EventHandler<BMxAtsEventArgs>)System.Delegate.Remove(this.atsUpdatedHandler, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_AtsUpdated(System.Object sender, BMxAtsEventArgs e)
        {
            // The local copy means a handler removed on another thread between the null check and
            // the call cannot cause a null invocation.
            var handler = this.atsUpdatedHandler;
            if (handler != null) {
                handler(sender, e);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDisposing)
        {
            // Both branches release the native resources; only the true branch also sets
            // isDisposed.
            if (isDisposing) {
                this.isDisposed = true;
                this.ReleaseResources();
            }
            else {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
