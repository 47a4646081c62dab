/*
 * Turns device event codes into wake-ups on up to three AutoResetEvent objects (signal, ready and
 * reset) that subclasses wait on, and also holds an index and an owned output control. Callers
 * create events with EnsureEvents or CreateResetEvent, feed codes through HandleEvent, SendEvent
 * or HandleResetEvent, and remove the events with DisposeEvents or DisposeResetEvent. Every method
 * that touches these event fields runs inside an ObjectLock on the instance.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Ixtevik.BMx.Cppcli.Player;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Data.Player;
using Ixtevik.BMx.Type.Player;

internal abstract partial class DeviceEventHandler : NativeCounter
{
	protected unsafe DeviceEventHandler(NativeContextStruct* context) : base(context)
	{
		// If setting the fields throws, flag stays false and the finally block disposes the base
		// before the exception leaves the constructor.
		bool flag = false;
		try
		{
			this.index = -1;
			this.secondaryIndex = -1;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}

	internal abstract void Finish([MarshalAs(UnmanagedType.U1)] bool value);

	internal PlayerOutputControl OutputControl
	{
		get
		{
			return this.outputControl;
		}
		set
		{
			// The handler owns the control: the old one is disposed before the new one is stored,
			// and assigning null just disposes and clears it.
			IDisposable disposable = this.outputControl;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			this.outputControl = value;
		}
	}

	internal int Index
	{
		get
		{
			return this.index;
		}
		set
		{
			this.index = value;
		}
	}

	internal virtual void EnsureEvents([MarshalAs(UnmanagedType.U1)] bool signal)
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			// This method allows only one of the signal and ready events to exist at a time.
			// Asking for either one while one is already present throws, so a caller must call
			// DisposeEvents first.
			if (this.signalEvent != null)
			{
				throw new InvalidOperationException();
			}
			if (this.readyEvent != null)
			{
				throw new InvalidOperationException();
			}
			if (signal)
			{
				this.signalEvent = new AutoResetEvent(false);
			}
			else
			{
				this.readyEvent = new AutoResetEvent(false);
			}
		}
	}

	internal virtual void DisposeEvents([MarshalAs(UnmanagedType.U1)] bool signal)
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			if (signal)
			{
				AutoResetEvent autoResetEvent = this.signalEvent;
				if (autoResetEvent != null)
				{
					autoResetEvent.Dispose();
				}
				this.signalEvent = null;
			}
			else
			{
				AutoResetEvent autoResetEvent2 = this.readyEvent;
				if (autoResetEvent2 != null)
				{
					autoResetEvent2.Dispose();
				}
				this.readyEvent = null;
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool CanSignal([MarshalAs(UnmanagedType.U1)] bool signal)
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			if (signal)
			{
				if (this.signalEvent != null)
				{
					return true;
				}
			}
			else
			{
				if (this.readyEvent != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	internal virtual void HandleEvent(uint eventCode, uint eventValue)
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			switch (eventCode)
			{
			case 131075U:
			case 131076U:
			case 131089U:
			{
				// For these codes, the signal event is set if present and eventValue is kept in
				// lastValue; the ready event is then also set. For example, with only a signal
				// event present, HandleEvent(131075, 5) sets it and leaves lastValue at 5. With no
				// signal event, the value is dropped.
				AutoResetEvent autoResetEvent = this.signalEvent;
				if (autoResetEvent != null)
				{
					autoResetEvent.Set();
					this.lastValue = eventValue;
				}
				AutoResetEvent autoResetEvent2 = this.readyEvent;
				if (autoResetEvent2 != null)
				{
					autoResetEvent2.Set();
				}
				break;
			}
			case 131078U:
			case 131091U:
			{
				AutoResetEvent autoResetEvent3 = this.signalEvent;
				if (autoResetEvent3 != null)
				{
					autoResetEvent3.Set();
					this.lastValue = eventValue;
				}
				// Reset clears the reset event, so a waiter on it keeps blocking after these
				// codes.
				AutoResetEvent autoResetEvent4 = this.resetEvent;
				if (autoResetEvent4 != null)
				{
					autoResetEvent4.Reset();
				}
				break;
			}
			case 131079U:
			case 131092U:
			{
				AutoResetEvent autoResetEvent5 = this.readyEvent;
				if (autoResetEvent5 != null)
				{
					autoResetEvent5.Set();
				}
				break;
			}
			}
		}
	}

	internal virtual void SendEvent(uint eventCode)
	{
		// Goes through the same switch with a value of 0, so a code that sets the signal event
		// also sets lastValue to 0.
		this.HandleEvent(eventCode, 0U);
	}

	internal virtual void CreateResetEvent()
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			if (this.resetEvent != null)
			{
				throw new InvalidOperationException();
			}
			this.resetEvent = new AutoResetEvent(false);
		}
	}

	internal virtual void DisposeResetEvent()
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			AutoResetEvent autoResetEvent = this.resetEvent;
			if (autoResetEvent != null)
			{
				autoResetEvent.Dispose();
			}
			this.resetEvent = null;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool HasResetEvent()
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			if (this.resetEvent != null)
			{
				return true;
			}
		}
		return false;
	}

	internal virtual void HandleResetEvent(uint eventCode)
	{
		using (ObjectLock objectLock = new ObjectLock(this))
		{
			switch (eventCode)
			{
			// Some of these codes also appear in HandleEvent. Each method reacts only to its own
			// list, so a code meant for both must be passed to both.
			case 131076U:
			case 131083U:
			case 131089U:
			case 131092U:
			case 131093U:
			{
				AutoResetEvent autoResetEvent = this.resetEvent;
				if (autoResetEvent != null)
				{
					autoResetEvent.Set();
				}
				break;
			}
			}
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Destruct runs only on explicit disposal, and base.Dispose(true) still runs in finally if
		// it throws. The finalizer path only calls base.Dispose(false).
		if (disposing)
		{
			try
			{
				this.Destruct();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}

	private int index;

	private int secondaryIndex;

	protected AutoResetEvent signalEvent;

	protected uint lastValue;

	protected AutoResetEvent readyEvent;

	protected AutoResetEvent resetEvent;

	private PlayerOutputControl outputControl;
}
