/*
 * Public sealed type with no members, so its instances carry no data.
 */
namespace Ixtevik.BMx.Cppcx
{
    public sealed class DMxUniquIdWrapper
    {
    }
}
