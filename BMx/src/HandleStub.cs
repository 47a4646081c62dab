/// <summary>
/// Empty type whose copy constructor ignores its argument and stores nothing.
/// </summary>
internal class HandleStub
{
    public HandleStub(HandleStub that)
    {
    }

    public HandleStub()
    {
    }
}
