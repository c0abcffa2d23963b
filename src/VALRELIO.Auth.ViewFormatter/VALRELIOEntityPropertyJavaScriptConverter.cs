/*
 * JSON converter for entity property collections. For each entity item it writes the type, full
 * name and key flags into the item's dictionary. It also lifts class-query details and the key
 * property's names into the collection-level result.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{

    public class VALRELIOEntityPropertyJavaScriptConverter : VALRELIOPropertyInfoCollectionJavaScriptConverter
    {
        /// <summary>
        /// Every item must be a VALRELIOEntityPropertyInfo, or the casts throw
        /// InvalidCastException.
        /// </summary>
        protected override void AddConvertItem(IGTPPropertyInfo item, Dictionary<string, object> listDict, Dictionary<string, object> result)
        {
            listDict.Add("PropertyInfoFullName", ((VALRELIOEntityPropertyInfo)item).PropertyInfoFullName);
            listDict.Add("PropertyInfoType", ((VALRELIOEntityPropertyInfo)item).PropertyInfoType);
            listDict.Add("IsKey", ((VALRELIOEntityPropertyInfo)item).IsKey);
            listDict.Add("IsQueryClassKey", ((VALRELIOEntityPropertyInfo)item).IsQueryClassKey);
            listDict.Add("IsQueryKey", ((VALRELIOEntityPropertyInfo)item).IsQueryKey);
            listDict.Add("IsDisplayKey", ((VALRELIOEntityPropertyInfo)item).IsDisplayKey);
            // These assignments overwrite, so when several items are class query keys, the last
            // one's full name and display name remain in result.
            if (((VALRELIOEntityPropertyInfo)item).IsQueryClassKey)
            {
                result["catClassName"] = ((VALRELIOEntityPropertyInfo)item).PropertyInfoFullName;
                result["catDisplayName"] = item.DisplayName;
            }
            if (((VALRELIOEntityPropertyInfo)item).IsKey)
            {
                var kpDict = new Dictionary<string, object>();
                // The as-cast gives null unless the item is the key subtype; here only that
                // subtype's constructor sets isKey, so keyItem is not null.
                VALRELIOEntityKeyPropertyInfo keyItem = item as VALRELIOEntityKeyPropertyInfo;
                kpDict.Add("DisplayName", keyItem.DisplayName);
                kpDict.Add("Name", keyItem.Name);
            
                result["KeyProperty"] = kpDict;

            }
        }

        /// <summary>
        /// Registers VALRELIOEntityPropertyInfoCollection as the type this converter handles.
        /// </summary>
        protected override void AddSupportTypes(List<Type> types)
        {
            types.Add(typeof(VALRELIOEntityPropertyInfoCollection));
        }
    }
}
