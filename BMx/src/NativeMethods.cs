// Entry points of the native tuner SDK (one library, "BMxSdk", cdecl) and the managed string,
// byte and error helpers that the wrappers share.
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Device finder and cloud tunnel manager entry points.
/// </summary>
internal static unsafe class NativeMethods
{
    /// <summary>
    /// The one native SDK library.
    /// </summary>
    internal const string Library = "BMxSdk";

    /// <summary>
    /// Creates a finder that reports devices to callback(kind, dmx_device_info_t*, context).
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern FinderHandle* DevManager_New(IntPtr callback, IntPtr context);

    /// <summary>
    /// Stops probing and drops the callback.
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DevManager_Free(FinderHandle* finder);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DevManager_Delete(FinderHandle* finder);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus ProbeDevice(FinderHandle* finder, sbyte* address, byte prefixLength, int intervalSec, int airTunerOnly);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus ProbeDeviceOnly1th(FinderHandle* finder, sbyte* address, byte prefixLength, int intervalSec, int airTunerOnly);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus StopProbing(FinderHandle* finder);

    /// <summary>
    /// Releases the error record that the SDK keeps for a failed call.
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void BMxResultValue_Delete(NativeStatus status);

    /// <summary>
    /// Creates the tunnel manager that reports to callback(eventCode, context, int* entry).
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeManager* CreateManager(int retryCount, IntPtr callback, IntPtr context);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus StartTunnel(NativeManager* manager, sbyte* id, uint idLength, sbyte* username, uint usernameLength, uint flags, uint number);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus DestroyManager(NativeManager* manager, uint flags);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ReleaseManager(NativeManager* manager);

    /// <summary>
    /// Reports a failure that is not thrown to the caller, through System.Diagnostics.Trace.
    /// </summary>
    internal static void ReportError(NativeStatus status)
    {
        System.Diagnostics.Trace.TraceError("BMx SDK error: {0} ({1})", status, (int)status);
    }
}

/// <summary>
/// Peer device and ATS control entry points.
/// </summary>
internal static unsafe class NativeApi
{
    /// <summary>
    /// Opens the device with this UDN (16 bytes, as the finder reported them); the SDK calls
    /// updateCallback(context) when the device's contents change.
    /// </summary>
    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus CreatePeerDevice(byte[] udn, IntPtr updateCallback, IntPtr context, NativeDeviceHandle** device);

    /// <summary>
    /// Closes the device and drops its callback.
    /// </summary>
    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DestroyPeerDevice(NativeDeviceHandle* device);

    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DeletePeerDevice(NativeDeviceHandle* device);

    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus SetRegistrateStatus(NativeDeviceHandle* device, int isRegistered);

    /// <summary>
    /// Calls callback(fileId, objId, NativeContentInfo*, context) for every content of the
    /// device before it returns.
    /// </summary>
    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus EnumerateContents(NativeDeviceHandle* device, IntPtr callback, IntPtr context);

    /// <summary>
    /// Creates the ATS control of the device; it reports to callback(atsEvent, atsResult, info,
    /// context).
    /// </summary>
    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern NativeStatus CreateAtsCtrl(NativeDeviceHandle* device, IntPtr callback, IntPtr context, NativeAtsHandle** ats);

    /// <summary>
    /// Drops the callback and frees the control with its sub-controls.
    /// </summary>
    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DestroyAtsCtrl(NativeAtsHandle* ats);

    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern AtcControlHandle* GetAtcControl(NativeAtsHandle* ats);

    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern CdsControlHandle* GetCdsControl(NativeAtsHandle* ats);

    [DllImport(NativeMethods.Library, CallingConvention = CallingConvention.Cdecl)]
    internal static extern SrControlHandle* GetSrControl(NativeAtsHandle* ats);

    /// <summary>
    /// Throws the exception that matches a failed status; success returns.
    /// </summary>
    internal static void ThrowIfFailed(NativeStatus status)
    {
        switch (status)
        {
            case NativeStatus.Succeeded:
                return;
            case NativeStatus.InvalidArgument:
                throw new ArgumentException("BMx SDK: invalid argument.");
            case NativeStatus.NotSupportedError:
                throw new NotSupportedException("BMx SDK: not supported.");
            case NativeStatus.DmsNotFoundError:
                throw new InvalidOperationException(Ixtevik.BMx.Type.ErrorMessage.DmsNotFoundError);
            case NativeStatus.OutOfMemory:
                throw new OutOfMemoryException("BMx SDK: out of memory.");
            case NativeStatus.Timeout:
                throw new TimeoutException("BMx SDK: timed out.");
            default:
                throw new InvalidOperationException("BMx SDK error: " + status + " (" + (int)status + ").");
        }
    }

    internal static string ToManagedString(sbyte* text, Encoding encoding)
    {
        return NativeString.ToManagedString(text, encoding);
    }
}

/// <summary>
/// Zero-terminated native texts.
/// </summary>
internal static unsafe class NativeString
{
    /// <summary>
    /// Decodes the text up to its terminating zero; a null pointer gives null.
    /// </summary>
    internal static string ToManagedString(sbyte* text, Encoding encoding)
    {
        if (text == null)
        {
            return null;
        }
        return new string(text, 0, NativeString.Length(text), encoding);
    }

    /// <summary>
    /// Bytes before the terminating zero.
    /// </summary>
    internal static int Length(sbyte* text)
    {
        int length = 0;
        while (text[length] != 0)
        {
            length++;
        }
        return length;
    }

    /// <summary>
    /// UTF-8 bytes of the text with a terminating zero, for a const char* parameter; null stays
    /// null.
    /// </summary>
    internal static byte[] ToNative(string text)
    {
        if (text == null)
        {
            return null;
        }
        byte[] bytes = new byte[Encoding.UTF8.GetByteCount(text) + 1];
        Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);
        return bytes;
    }

    /// <summary>
    /// Writes the text as UTF-8 into a fixed native field of size bytes, cut to fit, with a
    /// terminating zero.
    /// </summary>
    internal static void Copy(string text, byte* field, int size)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        int length = Math.Min(bytes.Length, size - 1);
        Marshal.Copy(bytes, 0, (IntPtr)field, length);
        field[length] = 0;
    }
}

internal static unsafe class Helpers
{
    /// <summary>
    /// The bytes of a native text up to its terminating zero; a null pointer gives null.
    /// </summary>
    internal static byte[] GetStringFromHString(sbyte* text)
    {
        if (text == null)
        {
            return null;
        }
        return Ixtevik.BMx.Cppcli.Common.ToArray((byte*)text, NativeString.Length(text));
    }
}

internal static unsafe class Module1
{
    /// <summary>
    /// Frees a buffer allocated with Marshal.AllocHGlobal; null is ignored.
    /// </summary>
    internal static void FreeBuffer(sbyte* buffer)
    {
        Marshal.FreeHGlobal((IntPtr)buffer);
    }
}
