/*
 * Wraps a native peer device identified by the UDN of a discovered device. The constructor gives
 * the native side a callback delegate and a GCHandle to this instance, and each native update
 * notification arrives in onDms, which raises CdsUpdated. EnumerateContents passes a second,
 * short-lived callback with a GCHandle to the caller's ObjContainer; each reported entry is
 * converted to a CdsContainer and added to one of that container's lists. SetRegistrateStatus maps
 * native failure codes onto .NET exceptions, and release destroys and deletes the native device
 * before freeing the instance handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Cppcli.AirTuner;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli
{
    public sealed class DMxPeerDeviceWrapper : IDisposable
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void CdsEnumerateCallback(uint fileId, uint objId, NativeContentInfo* bMxContentInfo, void* conextData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void UpdateNotifyCallback(void* contextData);
        /// <summary>
        /// Kept in a field so the delegate behind the registered function pointer lives as long as
        /// this object.
        /// </summary>
        private UpdateNotifyCallback updateNotifyCallback;

        /// <summary>
        /// Handle to this instance that is given to native code as context; it is freed on
        /// constructor failure or in ReleaseResources.
        /// </summary>
        private GCHandle thisHandle;
        private event EventHandler<EventArgs> cdsUpdatedHandler;
        /// <summary>
        /// Null after ReleaseResources; it is internal, so other code in the assembly can read the
        /// native device pointer.
        /// </summary>
        internal unsafe NativeDeviceHandle* nativeDevice;

        /// <summary>
        /// Opens the native peer device of a device that the finder reported and registers onDms
        /// for its update notifications. A failure throws as ThrowIfFailed does.
        /// </summary>
        public unsafe DMxPeerDeviceWrapper(BMxDevInfo deviceInfo)
        {
            NativeDeviceHandle* device;
            this.updateNotifyCallback = new UpdateNotifyCallback(this.onDms);
            this.thisHandle = GCHandle.Alloc(this);
            NativeStatus result = NativeApi.CreatePeerDevice(deviceInfo.Udn.ToByteArray(), Marshal.GetFunctionPointerForDelegate(this.updateNotifyCallback), GCHandle.ToIntPtr(this.thisHandle), &device);
            if (result != NativeStatus.Succeeded)
            {
                // Freed before throwing, since the object under construction is never returned.
                this.thisHandle.Free();
                NativeApi.ThrowIfFailed(result);
            }
            this.nativeDevice = device;
        }

        /// <summary>
        /// Enumerates the device's contents into container through onCdsUpdated: containers go to
        /// foundContainers, items to foundObjects.
        /// </summary>
        public unsafe void EnumerateContents(ObjContainer container)
        {
            // A local delegate is enough here, because GC.KeepAlive in the finally block keeps it
            // reachable until the native enumeration call returns.
            CdsEnumerateCallback callback = new CdsEnumerateCallback(this.onCdsUpdated);
            GCHandle containerHandle = GCHandle.Alloc(container);
            try
            {
                NativeApi.ThrowIfFailed(NativeApi.EnumerateContents(this.nativeDevice, Marshal.GetFunctionPointerForDelegate(callback), GCHandle.ToIntPtr(containerHandle)));
            }
            finally
            {
                // The container handle is freed even when ThrowIfFailed throws, so it is valid
                // only during the native call.
                containerHandle.Free();
                GC.KeepAlive(callback);
            }
        }

        private unsafe void onCdsUpdated(uint fileId, uint objId, NativeContentInfo* bMxContentInfo, void* conextData)
        {
            CdsContainer container;
            // The context is the container handle allocated in EnumerateContents.
            var gcHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(conextData));
            ObjContainer objContainer;
            objContainer = (ObjContainer)gcHandle.Target;
            container = new BMxContentInfo(bMxContentInfo).ToCdsContainer();
            // The int at byte 12 of the native content info picks the list: nonzero goes to
            // foundContainers and zero goes to foundObjects.
            if (*(int*)((nint)bMxContentInfo + 12) != 0)
            {
                objContainer.foundContainers.Add(container);
            } else {
                objContainer.foundObjects.Add(container);
            }
        }

        private unsafe void onDms(void* contextData)
        {
            // contextData is not needed, because the delegate is already bound to this instance;
            // the local copy guards against a concurrent remove.
            var handler = this.cdsUpdatedHandler;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        public event System.EventHandler<EventArgs> CdsUpdated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.cdsUpdatedHandler = (EventHandler<EventArgs>)System.Delegate.Combine(this.cdsUpdatedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.cdsUpdatedHandler = (EventHandler<EventArgs>)System.Delegate.Remove(this.cdsUpdatedHandler, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_CdsUpdated(System.Object sender, System.EventArgs e)
        {
            var handler = this.cdsUpdatedHandler;
            if (handler != null) {
                handler(sender, e);
            }
        }

        private void g_InvokeDispose()
        {
            this.ReleaseResources();
        }

        private unsafe void ReleaseResources()
        {
            // Destroy and then delete are called on the same pointer, in that order, before it is
            // cleared; a cleared pointer makes later calls skip both.
            var device = this.nativeDevice;
            if (device != null) {
                NativeApi.DestroyPeerDevice(device);
                NativeApi.DeletePeerDevice(this.nativeDevice);
                this.nativeDevice = null;
            }
            if (this.thisHandle.IsAllocated)
                this.thisHandle.Free();
        }

        public unsafe void SetRegistrateStatus(
                          [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                          bool isRegistered
                          )
        {
            NativeStatus result;
            {
                int registeredFlag;
                // The native call takes an int flag, 1 for registered and 0 otherwise.
                if (isRegistered) {
                    registeredFlag = 1;
                } else {
                    registeredFlag = 0;
                }
                result = NativeApi.SetRegistrateStatus(this.nativeDevice, registeredFlag);
            }
            // Two statuses get specific exceptions; any other failure goes through ThrowIfFailed.
            switch (result) {
                case (NativeStatus.Succeeded):
                    break;
                case (NativeStatus.NotSupportedError):
                    throw new NotSupportedException(@"Not a CDS Device");
                case (NativeStatus.DmsNotFoundError):
                    throw new System.InvalidOperationException(Ixtevik.BMx.Type.ErrorMessage.DmsNotFoundError);

                default:
                    NativeApi.ThrowIfFailed(result);
                    break;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDisposing)
        {
            // Both paths end in ReleaseResources; the true path reaches it through
            // g_InvokeDispose.
            if (isDisposing)
                g_InvokeDispose();
            else {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
