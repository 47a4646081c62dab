internal unsafe class UnicodeStringPointer : NativeResourceBase, System.IDisposable
{
    private System.IntPtr handle;

    /// <summary>
    /// Allocates an unmanaged UTF-16 copy of value and writes its address to target. That address
    /// is only valid until this object frees it. A null value yields a zero handle and a null
    /// target.
    /// </summary>
    public UnicodeStringPointer(char** target, string value)
    {
        this.handle = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(value);
        *target = (char*)handle.ToPointer();
    }

    private void Free()
    {
        // A zero handle comes from a null string or an earlier Free, so there is nothing to free.
        if (handle != System.IntPtr.Zero)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
            handle = System.IntPtr.Zero;
        }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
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
