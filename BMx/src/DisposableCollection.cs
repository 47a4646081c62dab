internal class DisposableCollection : System.IDisposable
{
    internal readonly System.Collections.Generic.LinkedList<object> disposables = new System.Collections.Generic.LinkedList<object>();

    /// <summary>
    /// Items that are not IDisposable are skipped. The list is never cleared, so a second Dispose
    /// call disposes every item again.
    /// </summary>
    private void DisposeAll()
    {
        foreach (object item in disposables)
        {
            System.IDisposable e = item as System.IDisposable;
            if (e != null)
                e.Dispose();
        }
    }

    protected virtual void Dispose2(bool disposing)
    {
        if (disposing)
            this.DisposeAll();
    }

    public void Dispose()
    {
        this.Dispose2(true);
        System.GC.SuppressFinalize(this);
    }
}
