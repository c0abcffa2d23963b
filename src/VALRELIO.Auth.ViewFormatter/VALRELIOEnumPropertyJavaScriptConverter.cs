/*
 * JSON converter for enum item collections. It adds each item's Value to its dictionary and
 * registers VALRELIOEnumItemInfoCollection as its supported type.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{

    public class VALRELIOEnumPropertyJavaScriptConverter : VALRELIOPropertyInfoCollectionJavaScriptConverter
    {
        protected override void AddConvertItem(IGTPPropertyInfo item, Dictionary<string, object> listDict, Dictionary<string, object> result)
        {
            // Items must be VALRELIOEnumItemInfo, or the cast throws InvalidCastException.
            listDict.Add("Value", ((VALRELIOEnumItemInfo)item).Value);
        }

        protected override void AddSupportTypes(List<Type> types)
        {
            types.Add(typeof(VALRELIOEnumItemInfoCollection));
        }
    }
}
