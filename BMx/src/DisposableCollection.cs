/// <summary>
/// Holds objects in a linked list and, on Dispose, disposes each one that implements IDisposable in
/// insertion order, skipping the rest; the list is not cleared, so a second Dispose disposes them
/// again.
/// </summary>
internal class DisposableCollection : System.IDisposable
{
    internal readonly System.Collections.Generic.LinkedList<object> disposables = new System.Collections.Generic.LinkedList<object>();

    private void DisposeAll()
    {
        foreach (object item in disposables)
        {
            System.IDisposable disposable = item as System.IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            this.DisposeAll();
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
