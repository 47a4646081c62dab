/// <summary>
/// Static switch, true by default and shared by every derived resource class.
/// </summary>
internal class NativeResourceBase
{
    public static bool FinalizeEnabled = true;
}
