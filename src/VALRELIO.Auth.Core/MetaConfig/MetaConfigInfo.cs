/*
 * Holds the metadata configuration of one entity type: key, name and extension property names,
 * visible and simple-entity property lists, its property kind, persistence and collection flags,
 * and grid and tree method settings. The constructor gives each list and settings object a
 * non-null empty value, and Copy builds a copy whose lists and settings objects are separate from
 * the source.
 */
using System.Collections.Generic;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// 实体的元数据配置信息
    /// </summary>
    internal class MetaConfigInfo
    {
        internal MetaConfigInfo()
        {
            this.VisablePropertys = new List<string>();
            this.EasyEntityPropertys = new List<string>();
            this.GridMethodConfigInfo = new GridMethodConfigInfos();
            this.TreeMethodConfigInfo = new TreeMethodConfigInfos();
            // Entity is the default kind for a new configuration.
            this.EntityPropertyType = VALRELIOEntityPropertyInfoType.Entity;
        }

        internal string VALRELIOClassFullName { get; set; }

        internal bool IsPersist { get; set; }

        internal string KeyPropertyName { get; set; }

        internal string NamePropertyName { get; set; }

        internal string ExtPropertyName { get; set; }

        internal List<string> VisablePropertys { get; set; }

        internal List<string> EasyEntityPropertys { get; set; }

        internal VALRELIOEntityPropertyInfoType EntityPropertyType { get; set; }

        internal GridMethodConfigInfos GridMethodConfigInfo { get; set; }

        internal TreeMethodConfigInfos TreeMethodConfigInfo { get; set; }

        internal bool IsCollection { get; set; }

        internal bool IsCompose { get; set; }

        internal bool IsSource { get; set; }

        internal MetaConfigInfo Copy()
        {
            // MemberwiseClone copies the strings, flags and enum; the two lists are then replaced
            // with new lists and the method settings with the result of their own Copy methods, so
            // adding to a list in the copy leaves the source's list unchanged.
            var instance = (MetaConfigInfo)this.MemberwiseClone();
            instance.VisablePropertys = new List<string>(this.VisablePropertys);
            instance.EasyEntityPropertys = new List<string>(this.EasyEntityPropertys);
            instance.GridMethodConfigInfo = this.GridMethodConfigInfo.Copy();
            instance.TreeMethodConfigInfo = this.TreeMethodConfigInfo.Copy();
            return instance;
        }
    }
}
