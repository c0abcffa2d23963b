/*
 * Lists the formatter capabilities that an adapter may support.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    public enum SupportType
    {
        TreeViewFormatAble,
        GridViewFormatAble,
        MetaInfoAble
    }
}
