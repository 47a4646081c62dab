/*
 * Keeps a device's contents controls keyed by id, a per-id record of released contents ids, and a
 * map of event handlers, with one lock object for the contents map and another for the handler
 * map. ReleaseContents moves every current contents control out under the contents lock and
 * records its ContentsId. It then finishes and disposes each control outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Ixtevik.BMx.Cppcli.Player;

internal sealed partial class PlayerDeviceControl : NativeWrapperBase, IDeviceControl
{
	public unsafe PlayerDeviceControl(NativeContextStruct* context, [MarshalAs(UnmanagedType.U1)] bool enabled, string name) : base(context)
	{
		this.isEnabled = enabled;
		this.deviceName = name;
		bool completed = false;
		try
		{
			// The initial capacity of 8 matches DefaultCapacity.
			this.contents = new Dictionary<uint, PlayerContentsControl>(8);
			this.releasedContents = new Dictionary<uint, uint>(8);
			this.contentsLock = new object();
			this.eventHandlers = new Dictionary<uint, DeviceEventHandler>();
			this.eventHandlersLock = new object();
			completed = true;
		}
		finally
		{
			if (!completed)
			{
				base.Dispose(true);
			}
		}
	}

	private void ReleaseContents(NotifyEventArgs e)
	{
		Dictionary<uint, PlayerContentsControl> dictionary = this.contents;
		if (dictionary != null)
		{
			Dictionary<uint, PlayerContentsControl> released = null;
			// Nothing is released when releasedContents is null or the contents map is empty.
			if (this.releasedContents != null && dictionary.Count > 0)
			{
				using (ObjectLock objectLock = new ObjectLock(this.contentsLock))
				{
					released = new Dictionary<uint, PlayerContentsControl>(this.contents.Count);
					foreach (KeyValuePair<uint, PlayerContentsControl> entry in this.contents)
					{
						if (this.releasedContents.ContainsKey(entry.Key))
						{
							// An id released before is overwritten with the newer ContentsId. For
							// example, releasedContents {1: 7} and contents {1: control with
							// ContentsId 10} leave {1: 10}, with contents emptied.
							this.releasedContents[entry.Key] = entry.Value.ContentsId;
						}
						else
						{
							this.releasedContents.Add(entry.Key, entry.Value.ContentsId);
						}
						released.Add(entry.Key, entry.Value);
					}
					this.contents.Clear();
				}
			}
			if (released != null)
			{
				// Finish and Dispose run on the snapshot after the ObjectLock block ends. An
				// exception from Finish(true) is swallowed so the remaining entries are still
				// disposed.
				foreach (KeyValuePair<uint, PlayerContentsControl> entry in released)
				{
					try
					{
						entry.Value.Finish(true);
					}
					catch (Exception)
					{
					}
					if (entry.Value != null)
					{
						entry.Value.Dispose();
					}
				}
				released.Clear();
			}
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				// Destruct runs only on explicit disposal, and the base is disposed in finally
				// either way.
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

	internal const uint DefaultCapacity = 8U;

	internal const uint PollIntervalMs = 100U;

	internal const uint ReservedConstant = 107U;

	private Dictionary<uint, PlayerContentsControl> contents;

	private uint currentId;

	private object contentsLock;

	private Dictionary<uint, uint> releasedContents;

	private Dictionary<uint, DeviceEventHandler> eventHandlers;

	private object eventHandlersLock;

	private bool isEnabled;

	private string deviceName;
}
