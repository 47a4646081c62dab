/*
 * Declares an empty sealed class with no members.
 */
namespace Ixtevik.BMx.Cppcli.AirTuner {
    public sealed class CoralUtilWrapper {
    }
}
