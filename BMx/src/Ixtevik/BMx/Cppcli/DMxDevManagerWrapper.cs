/*
 * Wraps a native device finder behind one lazily created instance. The constructor creates the
 * native finder and hands it a callback and a handle to this wrapper. Native device events come
 * back through Cd_DevFinderUpdatedDelegate, which turns them into DevFinderEventArgs and raises
 * Updated. StartFinding, PseudoStartFinding and StopFinding pass the finder pointer to native
 * probe calls, and any non-success status is handed to BMxResultValue_Delete. Dispose frees and
 * deletes the native finder and releases the handle.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type;
using DeviceInfoNative = dmx_device_info_t;

namespace Ixtevik.BMx.Cppcli
{
    public sealed class DMxDevManagerWrapper : IDisposable
    {
        private static DMxDevManagerWrapper cInstance = null;
        /// <summary>
        /// Passed unchanged as the interval argument to both ProbeDevice and ProbeDeviceOnly1th.
        /// </summary>
        private static int DevFinderIntarvalSec = 30;

        private unsafe FinderHandle* finder;
        private DeviceEventCallback _callback;
        private GCHandle thisHandle;

        /// <summary>
        /// The native finder calls this through a raw function pointer, so its calling convention
        /// and parameter layout must match the native callback type.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void DeviceEventCallback(DeviceEventKind eventKind, DeviceInfoNative* deviceInfo, void* context);

        //--------
        // event
        //--------
        private EventHandler<DevFinderEventArgs> hUpdated;
        public event EventHandler<DevFinderEventArgs> Updated
        {
            // Synchronized locks the instance, so two concurrent add or remove calls cannot lose a
            // handler in the read, combine and write sequence.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.hUpdated = (EventHandler<DevFinderEventArgs>)System.Delegate.Combine(this.hUpdated, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.hUpdated = (EventHandler<DevFinderEventArgs>)System.Delegate.Remove(this.hUpdated, value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_Updated(System.Object sender, Ixtevik.BMx.Cppcli.DevFinderEventArgs e)
        {
            // The handler is copied to a local first, so a remove between the null check and the
            // call cannot leave a null to invoke.
            EventHandler<DevFinderEventArgs> handler = this.hUpdated;
            if (handler != null)
                handler(sender, e);
        }

        //-------------
        // constructor
        //-------------
        /// <summary>
        /// Creates the native finder with Cd_DevFinderUpdatedDelegate as its callback; _callback and
        /// thisHandle keep the delegate and this wrapper alive while the finder may call them.
        /// </summary>
        private unsafe DMxDevManagerWrapper()
        {
            this._callback = new DeviceEventCallback(this.Cd_DevFinderUpdatedDelegate);
            this.thisHandle = GCHandle.Alloc(this);
            this.finder = NativeMethods.DevManager_New(Marshal.GetFunctionPointerForDelegate(this._callback), GCHandle.ToIntPtr(this.thisHandle));
        }

        //----------
        // private
        //----------
        private unsafe void Cd_DevFinderUpdatedDelegate(DeviceEventKind eventKind, DeviceInfoNative* deviceInfo, void* context)
        {
            DevFinderEventArgs args;
            args = new DevFinderEventArgs();
            // A null deviceInfo leaves args.deviceInfo unset, but the event is still raised with
            // its action.
            if (deviceInfo != null)
            {
                args.deviceInfo = new BMxDevInfo(deviceInfo);
            }
            // Each native event kind maps to the action with the same name. Any value outside the
            // four named kinds falls into default and is reported as RemovedInRunning.
            switch (eventKind)
            {
                case DeviceEventKind.AddedInProbing:
                {
                    args.action = UPnPDeviceEventAction.AddedInProbing;
                    break;
                }
                case DeviceEventKind.UpdatedInProbing:
                {
                    args.action = UPnPDeviceEventAction.UpdatedInProbing;
                    break;
                }
                case DeviceEventKind.AddedInRunning:
                {
                    args.action = UPnPDeviceEventAction.AddedInRunning;
                    break;
                }
                case DeviceEventKind.RemovedInRunning:
                default:
                {
                    args.action = UPnPDeviceEventAction.RemovedInRunning;
                    break;
                }
            }
            // This runs on whatever thread the native finder uses for the callback, so Updated
            // handlers run there too.
            this.raise_Updated(this, args);
        }

        //----------
        // public
        //----------
        public static DMxDevManagerWrapper GetInstance()
        {
            // The first call creates the wrapper, and with it the native finder. Later calls
            // return that same instance.
            if (null == DMxDevManagerWrapper.cInstance)
            {
                DMxDevManagerWrapper.cInstance = new DMxDevManagerWrapper();
            }
            return DMxDevManagerWrapper.cInstance;
        }
        /// <summary>
        /// Dispose(false) routes through here and ends in the same _Dispose cleanup as
        /// Dispose(true).
        /// </summary>
        private void Finalizer()
        {
            this._Dispose();
        }
        private unsafe void _Dispose()
        {
            if (this.finder != null)
            {
                // Free runs before Delete, and finder is cleared afterwards so that a second dispose
                // skips both native calls.
                NativeMethods.DevManager_Free(this.finder);
                NativeMethods.DevManager_Delete(this.finder);
                this.finder = null;
            }
            // Once Free has run, IsAllocated is false. A second dispose therefore skips Free,
            // which would otherwise throw InvalidOperationException.
            if (this.thisHandle.IsAllocated)
            {
                this.thisHandle.Free();
            }
        }

        public unsafe void StartFinding(UnicastIPAddressInformation addressInfo, [MarshalAs(UnmanagedType.U1)] bool airTunerOnly)
        {
            int airTunerFlag;
            NativeStatus status;
            byte prefixLength;
            sbyte* address;
            IntPtr addressPtr;
            // The native call takes an int flag, so true becomes 1 and false becomes 0.
            if (airTunerOnly == true)
            {
                airTunerFlag = 1;
            }
            else
            {
                airTunerFlag = 0;
            }
            // The address text is copied into unmanaged ANSI memory. That memory is freed as soon
            // as ProbeDevice returns, so it is valid only for the call.
            addressPtr = Marshal.StringToHGlobalAnsi(addressInfo.Address.ToString());
            address = (sbyte*)addressPtr.ToPointer();
            // PrefixLength is narrowed to a byte, for example 24 for an IPv4 /24 or 64 for an IPv6
            // /64.
            prefixLength = (byte)addressInfo.PrefixLength;
            status = NativeMethods.ProbeDevice(this.finder, address, prefixLength, DevFinderIntarvalSec, airTunerFlag);
            Marshal.FreeHGlobal(addressPtr);
            // A failure raises no exception. The non-success status is only passed to
            // BMxResultValue_Delete, and a success status is left untouched.
            if (status != NativeStatus.Succeeded)
            {
                NativeMethods.BMxResultValue_Delete(status);
            }
        }

        public unsafe void StopFinding()
        {
            NativeStatus status = NativeMethods.StopProbing(this.finder);
            if (status != NativeStatus.Succeeded)
            {
                NativeMethods.BMxResultValue_Delete(status);
            }
        }

        public unsafe void PseudoStartFinding(UnicastIPAddressInformation addressInfo)
        {
            NativeStatus status;
            IntPtr addressPtr;
            sbyte* address;
            addressPtr = Marshal.StringToHGlobalAnsi(addressInfo.Address.ToString());
            address = (sbyte*)addressPtr.ToPointer();
            byte prefixLength = (byte)addressInfo.PrefixLength;
            // The last argument is fixed at 1. StartFinding passes its air-tuner flag in this same
            // position.
            status = NativeMethods.ProbeDeviceOnly1th(this.finder, address, prefixLength, DevFinderIntarvalSec, 1);
            Marshal.FreeHGlobal(addressPtr);
            if (status != NativeStatus.Succeeded)
            {
                NativeMethods.BMxResultValue_Delete(status);
            }
        }

        //-----------
        // destructor
        //-----------
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in _Dispose. true calls it directly, and false goes through
            // Finalizer.
            if (disposing)
            {
                this._Dispose();
            }
            else
            {
                this.Finalizer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run by this point, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
