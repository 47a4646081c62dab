/*
 * Holds one Windows power request created with a plain reason string and lets callers turn its
 * display, system, away-mode and execution requirements on and off through four bool properties.
 * Each setter compares the new value with its cached flag. It calls PowerSetRequest only on a
 * change from false to true and PowerClearRequest only on a change from true to false, so setting
 * the current value again makes no native call. A failed call throws Win32Exception before the
 * flag changes. Dispose closes the request through SafePowerRequestHandle, whose release calls
 * CloseHandle.
 */
namespace Ixtevik.Common.PowerManager
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    // http://pinvoke.net/default.aspx/kernel32/POWER_REQUEST_CONTEXT.html
    public class PowerRequest : IDisposable
    {
        /// <summary>
        /// Created in the constructor and closed in Dispose; every property setter passes it to the
        /// native calls.
        /// </summary>
        private SafePowerRequestHandle powerRequestHandle_;
        /// <summary>
        /// Each flag holds the last value its requirement was set to; all start false, matching a
        /// new request with nothing set.
        /// </summary>
        private bool displayRequired_;
        private bool systemRequired_;
        private bool awayModeRequired_;
        private bool executionRequired_;

        // http://pinvoke.net/default.aspx/kernel32.PowerCreateRequest
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafePowerRequestHandle PowerCreateRequest(ref Win32API.POWER_REQUEST_CONTEXT Context);

        // http://pinvoke.net/default.aspx/kernel32.PowerSetRequest
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool PowerSetRequest(
            SafePowerRequestHandle hPowerRequest,
            PowerRequestType RequestType);

        // http://pinvoke.net/default.aspx/kernel32.PowerClearRequest
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool PowerClearRequest(
            SafePowerRequestHandle hPowerRequest,
            PowerRequestType RequestType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="simpleReason"></param>
        public PowerRequest(string simpleReason)
        {
            // create the context
            // http://pinvoke.net/default.aspx/kernel32/POWER_REQUEST_CONTEXT.html
            Win32API.POWER_REQUEST_CONTEXT powerCreateRequestContext;
            powerCreateRequestContext.Version = Win32API.POWER_REQUEST_CONTEXT_VERSION;
            // POWER_REQUEST_CONTEXT_SIMPLE_STRING marks the reason as a plain string rather than a
            // localized resource reference.
            powerCreateRequestContext.Flags = Win32API.POWER_REQUEST_CONTEXT_SIMPLE_STRING;
            powerCreateRequestContext.SimpleReasonString = simpleReason;

            // The marshaller builds the SafePowerRequestHandle through its private constructor, so
            // the returned handle is owned and closed on release.
            this.powerRequestHandle_ = PowerCreateRequest(ref powerCreateRequestContext);
            // IsInvalid is true for a zero or minus-one handle; the parameterless Win32Exception
            // takes the last Win32 error, which the import keeps through SetLastError.
            if (this.powerRequestHandle_.IsInvalid == true)
            {
                throw new Win32Exception();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared here; the SafeHandle finalizes itself if Dispose is never
            // called.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソース解放処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The IsClosed check makes a second Dispose do nothing; with disposing false nothing
            // is released.
            if (disposing == true && this.powerRequestHandle_ != null && this.powerRequestHandle_.IsClosed == false)
            {
                this.powerRequestHandle_.Dispose();
            }
        }

        // http://pinvoke.net/default.aspx/kernel32.PowerSetRequest
        public bool DisplayRequired
        {
            get
            {
                return this.displayRequired_;
            }

            set
            {
                // Example: false then true calls PowerSetRequest, true again makes no call, and
                // false then calls PowerClearRequest.
                if (value == true && this.displayRequired_ == false)
                {
                    if (PowerSetRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestDisplayRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }
                else if (value == false && this.displayRequired_ == true)
                {
                    if (PowerClearRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestDisplayRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }

                // Reached only when no call was needed or the call succeeded, so the flag tracks
                // the state the system accepted.
                this.displayRequired_ = value;
            }
        }

        public bool SystemRequired
        {
            get
            {
                return this.systemRequired_;
            }

            set
            {
                // Same change-only rule as DisplayRequired, for the request that keeps the system
                // from sleeping.
                if (value == true && this.systemRequired_ == false)
                {
                    if (PowerSetRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestSystemRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }
                else if (value == false && this.systemRequired_ == true)
                {
                    if (PowerClearRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestSystemRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }

                this.systemRequired_ = value;
            }
        }

        public bool AwayModeRequired
        {
            get
            {
                return this.awayModeRequired_;
            }

            set
            {
                // Same change-only rule, for the away-mode request.
                if (value == true && this.awayModeRequired_ == false)
                {
                    if (PowerSetRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestAwayModeRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }
                else if (value == false && this.awayModeRequired_ == true)
                {
                    if (PowerClearRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestAwayModeRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }

                this.awayModeRequired_ = value;
            }
        }

        public bool ExecutionRequired
        {
            get
            {
                return this.executionRequired_;
            }

            set
            {
                // Same change-only rule, for the execution request.
                if (value == true && this.executionRequired_ == false)
                {
                    if (PowerSetRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestExecutionRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }
                else if (value == false && this.executionRequired_ == true)
                {
                    if (PowerClearRequest(this.powerRequestHandle_, PowerRequestType.PowerRequestExecutionRequired) == false)
                    {
                        throw new Win32Exception();
                    }
                }

                this.executionRequired_ = value;
            }
        }
    }

    // http://pinvoke.net/default.aspx/kernel32.CloseHandle
    internal class SafePowerRequestHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        // http://pinvoke.net/default.aspx/Constructors/SafeHandles.html
        private SafePowerRequestHandle() : base(true)
        {
        }

        // http://pinvoke.net/default.aspx/Constructors/SafeHandles.html
        public SafePowerRequestHandle(IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
        {
            // SetHandle stores a handle that already exists; ownsHandle decides whether
            // ReleaseHandle closes it.
            base.SetHandle(preexistingHandle);
        }

        protected override bool ReleaseHandle()
        {
            // Runs once, when an owned valid handle is disposed or finalized.
            return Win32API.CloseHandle(this.handle);
        }
    }
}
