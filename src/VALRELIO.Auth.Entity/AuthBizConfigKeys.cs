/*
 * Internal constant key strings. There are four mapping keys, for entity full name, data item
 * code, display name and property name. There is also one view model key and three view model
 * selection values.
 */
namespace VALRELIO.Auth.Entity
{
    internal static class AuthBizConfigKeys
    {
        internal const string MapVALRELIOEntityFullNameKey = "MapTypeName";
        internal const string MapAuthDataItemCodeKey = "MapResourceCode";
        internal const string MapVALRELIOEntityDisplayNameKey = "MapTypeDisplayName";
        internal const string MapPropertyNameKey = "MapPropertyName";
        internal const string ConfigViewModelKey = "SelectViewModel";
        internal const string SelectViewModelInstanceKey = "Instance";
        internal const string SelectViewModelCondtionKey = "Condtion";
        internal const string SelectViewModelColumnKey = "Column";
    }
}
