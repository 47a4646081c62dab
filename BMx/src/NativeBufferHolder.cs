internal unsafe class NativeBufferHolder : NativeResourceBase, System.IDisposable
{
    private sbyte* buffer;

    private void Release()
    {
        Module1.d(buffer);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose3(bool disposing)
    {
        // Both branches pass the same buffer to Module1.d, so the outcome is the same whether or
        // not disposing is set.
        if (disposing)
            Module1.d(buffer);
        else
            this.Release();
    }

    public void Dispose()
    {
        this.Dispose3(true);
        System.GC.SuppressFinalize(this);
    }
}
