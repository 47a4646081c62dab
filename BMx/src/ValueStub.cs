/// <summary>
/// Empty type whose copy constructor ignores its argument and copies nothing.
/// </summary>
internal class ValueStub
{
    public ValueStub(ValueStub that)
    {
    }

    public ValueStub()
    {
    }
}
