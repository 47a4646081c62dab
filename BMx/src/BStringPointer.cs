/// <summary>
/// Copies a managed string into a BSTR, writes its pointer into the caller's slot and frees it on
/// Dispose; Free zeroes the handle, so a second Dispose does nothing.
/// </summary>
internal unsafe class BStringPointer : NativeResourceBase, System.IDisposable
{
    private System.IntPtr handle;

    public BStringPointer(char** target, string value)
    {
        this.handle = System.Runtime.InteropServices.Marshal.StringToBSTR(value);
        *target = (char*)handle.ToPointer();
    }

    private void Free()
    {
        // A zero handle comes from a null string or an earlier Free, so FreeBSTR is skipped.
        if (handle != System.IntPtr.Zero)
        {
            System.Runtime.InteropServices.Marshal.FreeBSTR(handle);
            handle = System.IntPtr.Zero;
        }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        // Both branches call Free, so explicit disposal and finalizer-style disposal behave the
        // same.
        if (disposing)
            this.Free();
        else
            this.Free();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
