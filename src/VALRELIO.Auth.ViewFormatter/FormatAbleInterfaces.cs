/*
 * Capability interfaces through which an adapter hands out formatters: plain and paged grid, their
 * authorization-entity variants, tree, and metadata access. The authorization variants inherit the
 * plain ones, so an implementer of either must supply both formatters.
 */
namespace VALRELIO.Auth.ViewFormatter
{
    public interface IGridViewFormatAble
    {
        IGTPGridViewFormatter GetGridFormatter();
    }

    public interface IGridPageViewFormatAble
    {
        IGTPGridPageViewFormatter GetPageGridFormatter();
    }

    public interface IAuthGridViewFormatAble : IGridViewFormatAble
    {
        IGTPAuthGridFormatter GetAuthGridFormatter();
    }

    public interface IAuthGridPageViewFormatAble : IGridPageViewFormatAble
    {
        IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter();
    }

    public interface ITreeViewFormatAble
    {
        IGTPTreeViewFormatter GetTreeFormatter();
    }

    public interface IMetaInfoAble
    {
        IGTPPropertyInfoCollection GetMetaInfoList();

        IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId);

        AuthMetaData GetAuthMetaData();
    }
}
