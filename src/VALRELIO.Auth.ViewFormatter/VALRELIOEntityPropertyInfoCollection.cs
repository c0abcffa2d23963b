/*
 * Defines a key property subtype and an entity property collection. The collection finds its key
 * property, turns its item flags into AuthMetaData, copies its header settings, and serializes
 * through VALRELIOEntityPropertyJavaScriptConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    [Serializable]
    public class VALRELIOEntityKeyPropertyInfo : VALRELIOEntityPropertyInfo
    {
        public VALRELIOEntityKeyPropertyInfo(VALRELIOEntityPropertyInfoCollection infos)
            : base(infos)
        {
            // IsKey has no setter, so building this subtype is the only way the code here marks a
            // property as the key.
            isKey = true;
        }
    }

    [Serializable]
    public class VALRELIOEntityPropertyInfoCollection : VALRELIOPropertyInfoCollection, IJavaScriptConvertAble
    {
        public VALRELIOEntityKeyPropertyInfo KeyProperty
        {
            // Returns the first item of the key subtype in enumeration order, or null if there is
            // none.
            get { return this.OfType<VALRELIOEntityKeyPropertyInfo>().FirstOrDefault(); }
        }

        public AuthMetaData GetAuthMetaData()
        {
            AuthMetaData authMetaData = new AuthMetaData();
            // Walks every item. If several items carry the same flag, the last one wins; if no
            // item carries a flag, that name stays unset.
            foreach (VALRELIOEntityPropertyInfo info in this)
            {
                if (info.IsKey)
                    authMetaData.IdPropertyName = info.Name;
                if (info.IsDisplayKey)
                    authMetaData.NamePropertyName = info.Name;
                if (info.IsCustomer)
                    authMetaData.ExtDataPropertyName = info.Name;
            }
            return authMetaData;
        }

        /// <summary>
        /// Builds a new collection that carries only the header settings listed below; no property
        /// items are added.
        /// </summary>
        public VALRELIOEntityPropertyInfoCollection Copy()
        {
            return new VALRELIOEntityPropertyInfoCollection
            {
                Name = this.Name,
                DisplayName = this.DisplayName,
                QueryAble = this.QueryAble,
                ClassQueryAble = this.ClassQueryAble,
                TreeAble = this.TreeAble,
                ScriptFunctionSupport = this.ScriptFunctionSupport,
                ConditionAble = this.ConditionAble,
                MapConditionInfo = this.MapConditionInfo
            };
        }

        public override List<JavaScriptConverter> GetJavaScriptConverter()
        {
            // Returns a new one-element converter list on each call.
            return new List<JavaScriptConverter>() { new VALRELIOEntityPropertyJavaScriptConverter() };
        }
    }
}
