/*
 * Links a player's native handle to managed listeners through a dispatcher that relays events in
 * two ways. RaiseEvent wraps an event id and arguments in BMxEventArgs and sends them
 * asynchronously to the listener given at construction. RaiseNotify runs the Notify handlers
 * synchronously under a reader lock, which add and remove take for writing. NativeWrapperBase
 * keeps a native context pointer and an optional dispatcher, and NativeCounter adds a count and an
 * enabled flag. Each disposable type clears its state through Dispose(true), which also suppresses
 * finalization.
 */
using Ixtevik.BMx.Type;
using System;
using System.Collections.ObjectModel;
internal sealed unsafe partial class PlayerEventDispatcher : System.IDisposable
{
    private bool deleted;
    private NativePlayerHandle* handle;
    private event System.EventHandler<Ixtevik.BMx.Cppcli.Player.BMxEventArgs> listeners;
    private event ObjectEventCallback notifyHandlers;
    private System.Threading.ReaderWriterLock syncLock;

    public PlayerEventDispatcher(System.EventHandler<Ixtevik.BMx.Cppcli.Player.BMxEventArgs> listener)
    {
        // The field is zeroed before any native call, so it stays null if a later step throws.
        this.handle = (NativePlayerHandle*)0;

        NativePlayerHandle* memory = (NativePlayerHandle*)Module1.b(8u);
        NativePlayerHandle* created;
        // Set only after the allocation has been handed on; if an exception leaves it false, the
        // finally block passes the raw memory back to Module1.b before the exception propagates.
        bool constructed = false;

        try
        {
            if (memory != null)
            {
                created = Module1.b(memory);
                constructed = true;
            }
            else
            {
                // A null allocation is not treated as an error: the dispatcher is built with a
                // null handle.
                created = (NativePlayerHandle*)0;
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
                Module1.b((void*)memory);
        }
        this.handle = created;
        Module1.a(created, this);
        this.listeners += listener;
        // The lock is created last, so RaiseNotify and Notify can only work once the constructor
        // has returned.
        this.syncLock = new System.Threading.ReaderWriterLock();
        this.deleted = false;
    }

    private void Destroy()
    {
        this.a();
    }

    internal void RaiseNotify(object sender, NotifyEventArgs e)
    {
        // A deleted dispatcher drops notifications without taking the lock.
        if (!this.deleted)
        {
            // A timeout of -1 waits indefinitely; several readers can run handlers at once, while
            // Notify add and remove wait for the writer lock.
            this.syncLock.AcquireReaderLock(-1);
            try
            {
                if (this.notifyHandlers != null)
                    this.notifyHandlers(this, e);
            }
            finally
            {
                // The check skips the release if this thread no longer holds the reader lock.
                if (this.syncLock.IsReaderLockHeld)
                    this.syncLock.ReleaseReaderLock();
            }
        }
    }

    internal NativePlayerHandle* NativeHandle
    {
        get
        {
            return this.handle;
        }
    }

    internal event ObjectEventCallback Notify
    {
        add
        {
            System.Threading.ReaderWriterLock current = this.syncLock;

            // A thread that already holds the reader lock, such as a handler subscribing from
            // inside RaiseNotify, upgrades it instead, because asking for the writer lock while
            // holding the reader lock would block forever.
            if (current.IsReaderLockHeld)
            {
                this.syncLock.UpgradeToWriterLock(-1);
                this.notifyHandlers = (ObjectEventCallback)System.Delegate.Combine((System.Delegate)this.notifyHandlers, (System.Delegate)value);
            }
            else
            {
                this.syncLock.AcquireWriterLock(-1);
                this.notifyHandlers = (ObjectEventCallback)System.Delegate.Combine((System.Delegate)this.notifyHandlers, (System.Delegate)value);
            }
            // Both branches leave the writer lock held, so one release covers either path.
            this.syncLock.ReleaseWriterLock();
            return;
        }
        remove
        {
            System.Threading.ReaderWriterLock current = this.syncLock;

            // The same upgrade rule as add applies, so a handler can unsubscribe itself during
            // RaiseNotify.
            if (current.IsReaderLockHeld)
            {
                this.syncLock.UpgradeToWriterLock(-1);
                this.notifyHandlers = (ObjectEventCallback)System.Delegate.Remove((System.Delegate)this.notifyHandlers, (System.Delegate)value);
            }
            else
            {
                this.syncLock.AcquireWriterLock(-1);
                this.notifyHandlers = (ObjectEventCallback)System.Delegate.Remove((System.Delegate)this.notifyHandlers, (System.Delegate)value);
            }
            this.syncLock.ReleaseWriterLock();
            return;
        }
    }

    internal bool RaiseEvent(Ixtevik.BMx.Type.Player.PlayerEvent eventId, params object[] args)
    {
        bool raised = false;

        // With no listener, for example when the constructor was given null, the event is dropped
        // and false is returned.
        if (this.listeners == null)
            return false;
        try
        {
            // The args array is wrapped, not copied, so later changes to it show through Args;
            // passing an explicit null array throws here and the method returns false.
            Ixtevik.BMx.Cppcli.Player.BMxEventArgs eventArgs = new Ixtevik.BMx.Cppcli.Player.BMxEventArgs(eventId, Array.AsReadOnly<object>(args));

            // BeginInvoke queues the call and returns at once, so true means only that dispatch
            // started; exceptions raised by the listeners are not seen here, and any thrown while
            // starting the call are swallowed.
            this.listeners.BeginInvoke(this, eventArgs, null, null);
            raised = true;
        }
        catch (System.Exception)
        {
        }
        return raised;
    }

    /// <summary>
    /// RaiseNotify reads this flag, so setting it to true silences Notify handlers without touching
    /// the native handle.
    /// </summary>
    internal bool IsDeleted
    {
        get
        {
            return this.deleted;
        }
        set
        {
            this.deleted = value;
        }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected void Dispose(bool disposing)
    {
        // Both branches end in a(), so the result does not depend on disposing.
        if (disposing)
            this.Destroy();
        else
            this.a();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal sealed unsafe partial class NotifyEventArgs : System.EventArgs, System.IDisposable
{
    private uint additionalStatus;
    private uint reserved1;
    private NativeEventData* eventData;
    private uint reserved2;

    public NotifyEventArgs(uint additional_status)
    {
        this.additionalStatus = additional_status;
    }

    private void Destroy()
    {
        this.e();
    }

    public uint AdditionalStatus
    {
        set
        {
            this.additionalStatus = value;
        }
        get
        {
            return this.additionalStatus;
        }
    }

    public NativeEventData* EventData
    {
        get
        {
            return this.eventData;
        }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected void Dispose(bool disposing)
    {
        // Both paths reach e(), either directly or through Destroy.
        if (disposing)
            this.Destroy();
        else
            this.e();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal unsafe class NativeWrapperBase : System.IDisposable
{
    private PlayerEventDispatcher dispatcher;
    private bool disposed;
    private NativeContextStruct* context;

    protected NativeWrapperBase(NativeContextStruct* pFrameBuffer)
    {
        // The pointer is only stored here; Dispose later sets it to null and never frees what it
        // points to.
        this.context = pFrameBuffer;
        this.disposed = false;
    }

    private void ReleaseAll()
    {
        this.dispatcher = null;
        this.disposed = true;
        this.context = (NativeContextStruct*)0;
    }

    private void ReleaseNative()
    {
        this.context = (NativeContextStruct*)0;
    }

    protected NativeContextStruct* Context
    {
        get
        { return this.context; }
    }

    protected bool IsDisposed
    {
        get
        {
            return this.disposed;
        }
    }

    internal PlayerEventDispatcher GetDispatcher()
    {
        return this.dispatcher;
    }

    internal virtual void SetDispatcher(PlayerEventDispatcher notifier)
    {
        this.dispatcher = notifier;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        // A call with false only drops the context pointer, so IsDisposed stays false and the
        // dispatcher reference is kept.
        if (disposing)
            this.ReleaseAll();
        else
            this.ReleaseNative();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal unsafe class NativeCounter : NativeWrapperBase
{
    private uint count;
    private bool enabled;

    protected NativeCounter(NativeContextStruct* pFrameBuffer) : base(pFrameBuffer)
    {
        bool initialized = false;

        // If setting the count throws, the finally block disposes the base, so the half-built
        // object keeps no context or dispatcher.
        try
        {
            this.count = 0u;
            initialized = true;
        }
        finally
        { if (!initialized) { base.Dispose(true); } }
    }

    internal uint Count
    {
        set
        {
            this.count = value;
        }
        get
        {
            return this.count;
        }
    }

    internal bool IsEnabled
    {
        get
        {
            return this.enabled;
        }
        set
        {
            this.enabled = value;
        }
    }
}
namespace Ixtevik.BMx.Cppcli.Player
{
    /// <summary>
    /// Built by RaiseEvent to hold the event id and a read-only view of the arguments passed with
    /// it.
    /// </summary>
    public sealed class BMxEventArgs : EventArgs
    {
        private Ixtevik.BMx.Type.Player.PlayerEvent _EventId;
        private ReadOnlyCollection<object> _Args;

        public BMxEventArgs(Ixtevik.BMx.Type.Player.PlayerEvent eventId, ReadOnlyCollection<object> parameters)
        {
            this._EventId = eventId;
            this._Args = parameters;
        }

        public Ixtevik.BMx.Type.Player.PlayerEvent PlayerEvent
        {
            get
            {
                return this._EventId;
            }
        }
        public ReadOnlyCollection<object> Args
        {
            get
            {
                return this._Args;
            }
        }
    }
}
