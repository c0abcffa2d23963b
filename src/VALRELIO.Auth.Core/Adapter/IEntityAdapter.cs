/*
 * Combines the tree resource, resource, metadata and all grid and tree formatter interfaces into
 * one entity adapter contract. The only member it adds is the name of the entity type the adapter
 * serves. One object can therefore load resources, describe their properties and hand out every
 * formatter.
 */
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    ///<summary>
    /// 功能资源数据的处理接口
    ///</summary>
    public interface IEntityAdapter :  ITreeResourceAdapter,
                                       IResAdapter, 
                                       IMetaInfoAble,                                       
                                       ITreeViewFormatAble ,
                                       IAuthGridViewFormatAble,
                                       IGridViewFormatAble,
                                       IAuthGridPageViewFormatAble,
                                       IGridPageViewFormatAble
    {
         string EntityTypeName
        {
            get;
        }     
    }
}
