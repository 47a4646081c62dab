internal unsafe class NativeBufferHolder : NativeResourceBase, System.IDisposable
{
    private sbyte* buffer;

    private void Release()
    {
        Module1.FreeBuffer(buffer);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        // Both branches pass the same buffer to Module1.FreeBuffer, so the outcome is the same
        // whether or not disposing is set.
        if (disposing)
            Module1.FreeBuffer(buffer);
        else
            this.Release();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
