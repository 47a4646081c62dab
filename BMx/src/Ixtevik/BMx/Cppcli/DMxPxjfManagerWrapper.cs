/*
 * Wraps a native manager behind a lazily created singleton and turns the native event codes it
 * reports into PxBCTEventArgs raised through the Updated event. The private constructor hands the
 * manager a cdecl function pointer to OnNativeEvent and a GCHandle to this wrapper. The delegate
 * field and that handle both have to outlive the native manager. tunnel and destroy forward calls
 * to the native manager and pass any non-success status to NativeMethods.ReportError.
 * FreeNativeResources releases the manager first and then frees the handle, and Dispose reaches it
 * on both of its paths.
 */
using System;
using System.Collections.Generic;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Cppcli.AirTuner;

namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// Unsafe because it holds a raw NativeManager pointer and reads the native event payload
    /// through void pointers.
    /// </summary>
    public sealed unsafe class DMxPxjfManagerWrapper : IDisposable
    {
        /// <summary>
        /// Set by the first GetInstance call and returned by every later call; Dispose leaves it
        /// set.
        /// </summary>
        private static DMxPxjfManagerWrapper instance = null;
        /// <summary>
        /// Passed unchanged as the first argument of NativeMethods.CreateManager.
        /// </summary>
        private static Int32 defaultCount = 30;

        /// <summary>
        /// Backing delegate for Updated; the add and remove accessors rebuild it with
        /// Delegate.Combine and Delegate.Remove.
        /// </summary>
        private EventHandler<PxBCTEventArgs> updated;

        /// <summary>
        /// Cdecl makes the pointer from GetFunctionPointerForDelegate use the calling convention
        /// the native side calls back with.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private delegate void NativeCallback(NativeEventCode eventCode, void* context, void* entry);

        /// <summary>
        /// Held in a field so the garbage collector cannot collect the delegate while the native
        /// manager still holds its function pointer.
        /// </summary>
        private NativeCallback nativeCallback;

        /// <summary>
        /// A normal (unpinned) handle to this wrapper; its IntPtr form goes to the native manager.
        /// FreeNativeResources checks IsAllocated, so the handle is freed at most once.
        /// </summary>
        private System.Runtime.InteropServices.GCHandle callbackHandle;

        /// <summary>
        /// Null once FreeNativeResources has released it; every native call in this class passes it
        /// as it stands.
        /// </summary>
        private NativeManager* manager;

        /// <summary>
        /// Creates the native manager with OnNativeEvent as its callback; nativeCallback and
        /// callbackHandle keep the delegate and this wrapper alive while the manager may call them.
        /// </summary>
        private DMxPxjfManagerWrapper()
        {
            this.nativeCallback = new NativeCallback(this.OnNativeEvent);
            this.callbackHandle = System.Runtime.InteropServices.GCHandle.Alloc(this);
            // The delegate and the handle must exist before this call, because their pointer and
            // IntPtr are arguments to it.
            this.manager = NativeMethods.CreateManager(DMxPxjfManagerWrapper.defaultCount, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(this.nativeCallback), System.Runtime.InteropServices.GCHandle.ToIntPtr(this.callbackHandle));
        }

        /// <summary>
        /// Runs when the native manager reports an event. It builds a fresh args object, fills
        /// action and one detail field from the code, and then raises Updated.
        /// </summary>
        private void OnNativeEvent(NativeEventCode eventCode, void* context, void* entry)
        {
            PxBCTEventArgs args = new PxBCTEventArgs();

            // A null entry leaves args.entry as the PxBCTEventArgs constructor set it; otherwise
            // the first four bytes it points at are read as an int.
            if (entry != null)
            {
                args.entry = *(int*)entry;
            }

            // Each login, presence and tunnel code sets action plus the matching detail field.
            // Logout, lock failure, presence error, connectivity, ping and unknown codes set
            // nothing, so those events still reach subscribers but carry only entry and the
            // default field values.
            switch (eventCode)
            {
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_SUCCESS:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.Success;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_ALREADY_AUTHENTICATED:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.AlreadyAuthenticated;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_INCORRECT_USERNAME:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.IncorrectUsername;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_INCORRECT_PASSWORD:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.IncorrectPassword;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_INVALID_RESPONSE:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.InvalidResponse;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_NO_RESPONSE:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.NoResponse;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_SOCKET_ERROR:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.SocketError;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGIN_UNEXPECTED_ERROR:
                    args.action = PxjfEventAction.Login;
                    args.loginDetail = LoginActionDetail.UnexpectedError;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOGOUT_SUCCESS:
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_LOCK_FAILED:
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_ONLINE:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToOnline;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_CHAT:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToChat;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_DND:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToDnd;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_XA:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToXa;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_AWAY:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToAway;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_INVISIBLE:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToInvisible;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_CUSTOM:
                    args.action = PxjfEventAction.Presence;
                    args.presenceDetail = PresenceActionDetail.ToCustom;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_SET_PRESENCE_ERROR:
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_CONNECTIVITY_ERROR:
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_PINGSVR_ERROR:
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_SUCCESS:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartSuccess;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_ALREADY_BEGUN:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartAlreadyBegun;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_GETTING_NUMBER:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartGettingNumber;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_NOT_AUTHENTICATED:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartNotAuthenticated;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_GET_TUNNEL_NUMBER_FAILED:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartGetTunnelNumberFailed;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_TUNNEL_NUMBER_ALREADY_IN_USE:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartTunnelNumberAlreadyInUse;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_INITIALIZATION_FAILED:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartInitializationFailed;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_UNEXPECTED_ERROR:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartUnexpectedError;
                    break;
                case NativeEventCode.BMX_PXJF_EVENT_TUNNEL_START_SOCKET_ERROR:
                    args.action = PxjfEventAction.Tunnel;
                    args.tunnelDetail = TunnelActionDetail.StartSocketError;
                    break;
                default:
                    break;
            }

            // Copying to a local means a subscriber removed on another thread between the null
            // check and the call cannot cause a null invocation.
            EventHandler<PxBCTEventArgs> handler = this.updated;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Creates the wrapper, and with it the native manager, on first use. Later calls return
        /// the same object.
        /// </summary>
        public static DMxPxjfManagerWrapper GetInstance()
        {
            if (DMxPxjfManagerWrapper.instance == null)
            {
                DMxPxjfManagerWrapper.instance = new DMxPxjfManagerWrapper();
            }
            return DMxPxjfManagerWrapper.instance;
        }
        /// <summary>
        /// Only forwards to FreeNativeResources.
        /// </summary>
        private void Release()
        {

            this.FreeNativeResources();
        }

        /// <summary>
        /// Safe to call more than once: the manager pointer is nulled after release, and the handle
        /// is freed only while allocated.
        /// </summary>
        private void FreeNativeResources()
        {


            // The manager is released before the handle is freed, so the native side stops calling
            // back before its context handle becomes invalid.
            if (this.manager != null)
            {
                NativeMethods.ReleaseManager(this.manager);
                this.manager = null;
            }
            if (this.callbackHandle.IsAllocated)
            {
                this.callbackHandle.Free();
            }
        }

        /// <summary>
        /// Loads the account Id and Username from settings, copies each into an unmanaged ANSI
        /// buffer, and starts a tunnel with the given number.
        /// </summary>
        public void tunnel(UInt32 number)
        {
            // The settings are read from file on each call; nothing is cached between tunnel
            // requests.
            BMxAtsCloudTunerXmppAccontInfo xmppinfo = BMxAtsCloudTunerXmppAccontInfo.GetCloudTunerXmppAccontSettingsfromfile();
            sbyte* Idarry;
            sbyte* usernamearry;
            IntPtr IdarryPoint = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(xmppinfo.Id);
            Idarry = (sbyte*)IdarryPoint.ToPointer();
            // The length is the managed string's character count, not counting the terminator that
            // StringToHGlobalAnsi appends; for Id "abc" the buffer holds 4 bytes and Idlength is
            // 3.
            UInt32 Idlength = (UInt32)xmppinfo.Id.Length;


            IntPtr usernamePoint = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(xmppinfo.Username);
            usernamearry = (sbyte*)usernamePoint.ToPointer();
            UInt32 usernamelength = (UInt32)xmppinfo.Username.Length;



            // The fifth argument is fixed at 0. The status is kept so both buffers can be freed
            // before it is checked.
            NativeStatus status = NativeMethods.StartTunnel(this.manager, Idarry, Idlength, usernamearry, usernamelength, 0, number);
            // Both buffers are freed right after StartTunnel returns, so the native side must not
            // keep these pointers beyond the call.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(IdarryPoint);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(usernamePoint);

            if (status != NativeStatus.BMX_NO_ERROR)
            {
                NativeMethods.ReportError(status);
            }
        }

        /// <summary>
        /// Asks the native side to destroy the manager, passing 0 as the second argument. Any
        /// status other than BMX_NO_ERROR goes to ReportError. The manager field keeps its pointer,
        /// so a later Dispose still passes it to ReleaseManager.
        /// </summary>
        public void destroy()
        {

           NativeStatus returnstatus = NativeMethods.DestroyManager(this.manager, (UInt32)0);
            if (returnstatus != NativeStatus.BMX_NO_ERROR)
            {
                NativeMethods.ReportError(returnstatus);
            }
        }


        public event System.EventHandler<PxBCTEventArgs> Updated
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // each other's changes to updated.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.updated = (System.EventHandler<PxBCTEventArgs>)System.Delegate.Combine(this.updated, value);
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.updated = (System.EventHandler<PxBCTEventArgs>)System.Delegate.Remove(this.updated, value);
            }
        }

        /// <summary>
        /// SpecialName marks this as the event's raise method; unlike OnNativeEvent, it lets the
        /// caller choose the sender.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_Updated(System.Object sender, PxBCTEventArgs e)
        {
            System.EventHandler<PxBCTEventArgs> handler = this.updated;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Both branches end in FreeNativeResources, so managed disposal and the disposing == false
        /// path release the same native state.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]System.Boolean disposing)
        {
            if (disposing)
            {
                this.FreeNativeResources();
                return;
            }
            this.FreeNativeResources();
        }

        /// <summary>
        /// Frees the native manager and handle, then tells the garbage collector not to run
        /// finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
