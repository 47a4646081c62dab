/*
 * These numbers match the Windows power request types and reach the API unchanged, so they must
 * not be renumbered.
 */
namespace Ixtevik.Common.PowerManager
{
    /// <summary>
    /// PowerSetRequest / PowerClearRequest で設定・解除する要求の種類
    /// </summary>
    internal enum PowerRequestType
    {
        PowerRequestDisplayRequired = 0,
        PowerRequestSystemRequired = 1,
        PowerRequestAwayModeRequired = 2,
        PowerRequestExecutionRequired = 3,
    }
}
