/*
 * Contract for a tree-shaped resource provider. On top of the resource adapter it returns the root
 * resources and the children of a parent. A child request gives a type name, a parent ID and a
 * level.
 */
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using System.Collections.Generic;
namespace VALRELIO.Auth.Core.Adapter
{
    ///<summary>
    /// 树结构数据提供器
    ///</summary>
    public interface ITreeResourceAdapter : IResAdapter, IMetaInfoAble,
                                            IAuthGridPageViewFormatAble,
                                            IGridPageViewFormatAble,
                                            ITreeViewFormatAble
    {
        List<AuthResEntity> GetChildResources(string typeName, string parentID, int level);

        List<AuthResEntity> GetRootResource();
    }
}
