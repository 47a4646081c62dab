/// <summary>
/// Empty type whose two constructors, the copy one included, store nothing.
/// </summary>
internal class ReferenceStub
{
    public ReferenceStub(ReferenceStub other)
    {
    }

    public ReferenceStub()
    {
    }
}
