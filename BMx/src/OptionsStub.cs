/// <summary>
/// Empty internal type that holds no options or state.
/// </summary>
internal class OptionsStub
{
}
