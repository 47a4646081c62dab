/*
 * Holds the state of one player output: a native output pointer and id, the current output
 * parameter, and main and sub caption settings, each with two-slot value and flag arrays. It also
 * keeps video size, aspect and wide mode, audio channel, and an active flag. Separate lock objects
 * are created for general state and for captions.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Ixtevik.BMx.Cppcli.Player;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Data.Player;
using Ixtevik.BMx.Type.Player;

internal sealed partial class PlayerOutputControl : NativeCounter, IOutputControl
{
	public unsafe PlayerOutputControl(NativeContextStruct* context) : base(context)
	{
		// A throw while building the arrays and parameters leaves flag false, so the base is
		// disposed before the exception propagates.
		bool flag = false;
		try
		{
			this.captionValues = new uint[2];
			this.captionFlags = new bool[2];
			this.subCaptionValues = new uint[2];
			this.subCaptionFlags = new bool[2];
			CaptionParameter captionParameter = new CaptionParameter();
			this.captionParameter = captionParameter;
			// The main caption starts disabled, while the sub caption parameter keeps its
			// defaults.
			captionParameter.EnableCaption = false;
			this.subCaptionParameter = new CaptionParameter();
			this.active = false;
			this.syncRoot = new object();
			this.captionSyncRoot = new object();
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

	internal OutputParameter CurrentOutputParameter
	{
		get
		{
			return this.outputParameter;
		}
	}

	internal unsafe bool IsActive
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return this.active;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			this.active = value;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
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
			// Destruct runs only on explicit disposal. When the object is finalized without
			// Dispose, ReleaseNative still runs before base.Dispose(false).
			try
			{
				this.ReleaseNative();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}

	private bool active;

	private unsafe NativeOutputContext* nativeOutput;

	private uint outputId;

	private OutputParameter outputParameter;

	private bool outputUpdated;

	private CaptionParameter captionParameter;

	private uint[] captionValues;

	private bool[] captionFlags;

	private int captionIndex;

	private CaptionParameter subCaptionParameter;

	private uint[] subCaptionValues;

	private bool[] subCaptionFlags;

	private int subCaptionIndex;

	private ValueType boxedValue;

	private int extraValue;

	private VideoWideMode videoWideMode;

	private AspectRatio aspectRatio;

	private uint videoWidth;

	private uint videoHeight;

	private AudioChannel audioChannel;

	private bool firstFlag;

	private bool secondFlag;

	private bool thirdFlag;

	private object syncRoot;

	private object captionSyncRoot;

	private bool released;
}
