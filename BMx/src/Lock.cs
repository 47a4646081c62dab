using System;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// StatusText returns DefaultText while the lock is held and NullText (null) otherwise, so callers
/// can test the state by checking for null.
/// </summary>
internal struct Defaults
{
    public static string DefaultText = Defaults.EmptyText.Value;
    public static string NullText = null;
    public struct EmptyText
    {
        public static readonly string Value = "";
    }
};

/// <summary>
/// locking object with dectructable class
/// </summary>
internal class ObjectLock : IDisposable
{
    /// <summary>
    /// locking state
    /// </summary>
    bool mIsLocked;

    /// <summary>
    /// object of lock
    /// </summary>
    Object mObject;

    /// <summary>
    /// dectructor and finalizer
    /// </summary>
    void Release()
    {
        this.Exit();
    }

    /// <summary>
    /// Get locking state
    /// </summary>
    public bool IsLockTaken() { return mIsLocked; }

    /// <summary>
    /// Get tag
    /// </summary>
    public string StatusText()
    {
        if (mIsLocked)
        {
            return Defaults.DefaultText;
        }
        else
        {
            return Defaults.NullText;
        }
    }

    /// <summary>
    /// lock the object
    /// </summary>
    /// <param name="idle">system.threading.timeout</param>
    public void EnterWithTimeout(TimeSpan idle)
    {
        // Entering is skipped when this instance already holds the lock, so it holds the monitor
        // at most once and a single Exit releases it.
        if (!mIsLocked)
        {
            // The ref flag is set only if the monitor was actually taken, so Exit never releases a
            // monitor that was not entered.
            Monitor.TryEnter(mObject, idle, ref mIsLocked);

            if (!mIsLocked)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80070102)); // wait timeout
            }
        }
    }

    /// <summary>
    /// lock the object
    /// </summary>
    public void Enter()
    {
        if (!mIsLocked)
        {
            // A timeout of -1 waits without limit, so the throw below runs only if the wait still
            // ends without the lock.
            Monitor.TryEnter(mObject, -1, ref mIsLocked);

            if (!mIsLocked)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80070102)); // wait timeout
            }
        }
    }

    /// <summary>
    /// lock the object
    /// </summary>
    /// <param name="idle">timeout(mili second)</param>
    public void EnterWithMillis(int idle)
    {
        if (!mIsLocked)
        {
            Monitor.TryEnter(mObject, idle, ref mIsLocked);

            if (!mIsLocked)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80070102)); // wait timeout
            }
        }
    }

    /// <summary>
    /// lock the object
    /// </summary>
    /// <param name="idle">system.threading.timeout</param>
    /// <returns>success or failure</returns>
    public bool TryEnterWithTimeout(TimeSpan idle)
    {
        // Returns true also when this instance already held the lock before the call.
        if (!mIsLocked)
        {
            Monitor.TryEnter(mObject, idle, ref mIsLocked);

            if (!mIsLocked)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// lock the object
    /// </summary>
    /// <param name="idle">timeout(mili second)</param>
    /// <returns>success or failure</returns>
    public bool TryEnterWithMillis(int idle)
    {
        if (!mIsLocked)
        {
            Monitor.TryEnter(mObject, idle, ref mIsLocked);

            if (!mIsLocked)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// unlock the object
    /// </summary>
    public void Exit()
    {
        if (mIsLocked)
        {
            // Monitor.Exit must run on the thread that entered, or it throws
            // SynchronizationLockException.
            Monitor.Exit(mObject);

            // Cleared after release, so a Dispose that follows an explicit Exit does nothing.
            mIsLocked = false;
        }
    }

    /// <summary>
    /// dectructor and finalizer
    /// </summary>
    protected virtual void DisposeCore(bool disposing)
    {
        // Only the disposing path releases the lock, because a monitor can only be released by its
        // owning thread.
        if (disposing)
        {
            this.Exit();
        }
    }

    public void Dispose()
    {
        this.DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    public ObjectLock(DeviceEventHandler basePtr)
    {
        mObject = basePtr;
        mIsLocked = false;
        // The lock is taken in the constructor, so use this in a using block and it is released on
        // the same thread.
        this.EnterWithMillis(-1);
    }


    public ObjectLock(System.Object basePtr)
    {
        mObject = basePtr;
        mIsLocked = false;
        this.EnterWithMillis(-1);
    }

}
