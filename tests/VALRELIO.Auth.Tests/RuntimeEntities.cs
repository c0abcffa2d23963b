// The runtime entity classes of the calling module (VALRELIO.Auth.Biz), as GetRuntimeEntity fills them.
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Res.Entities
{
    /// <summary>
    /// The tests hand this assembly to GetRuntimeEntity, so it fills these classes. DataResource
    /// receives the data item's name, adapter type and Descript JSON.
    /// </summary>
    public class DataResource : VALRELIOEntity
    {
        public string Name { get; set; }
        public string AdapterType { get; set; }
        public string AdapterName { get; set; }
        public string FullCode { get; set; }
        public string Descript { get; set; }
        public int ConditionSelectable { get; set; }
        public int InstanceSelectable { get; set; }
        public int ColumnsSelectable { get; set; }
        public string ImageProperty { get; set; }
        public string ImageType { get; set; }
        public string ImageTarget { get; set; }
    }
}

namespace VALRELIO.Auth.Biz.Entities
{
    /// <summary>
    /// Holds a function's label; the tests read LabelId back from it.
    /// </summary>
    public class Label : VALRELIOEntity
    {
        public int LabelId { get; set; }
        public string LabelName { get; set; }
        public bool LabelIsinner { get; set; }
    }

    /// <summary>
    /// Built from an AuthItemGroup. Id is the group's string id parsed to a long, and Resource
    /// comes from the group's data item.
    /// </summary>
    public class FnGroup : VALRELIOEntity
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public long GroupType { get; set; }
        public bool IsSelectAble { get; set; }
        public Res.Entities.DataResource Resource { get; set; }
    }
}

namespace VALRELIO.Auth.Biz.Fn.Entities
{
    /// <summary>
    /// Built from a FunctionInfo. Resource, Label and FnGroup are nested runtime entities, and
    /// FnGroup stays null when the function has no group.
    /// </summary>
    public class Functions : VALRELIOEntity
    {
        public Res.Entities.DataResource Resource { get; set; }
        public VALRELIO.Auth.Biz.Entities.Label Label { get; set; }
        public string FullCode { get; set; }
        public string DisplayName { get; set; }
        public bool IsBuildIn { get; set; }
        public string ModuleCode { get; set; }
        public VALRELIO.Auth.Biz.Entities.FnGroup FnGroup { get; set; }
        public int ConditionSelectable { get; set; }
        public int InstanceSelectable { get; set; }
        public int ColumnsSelectable { get; set; }
    }
}
