/*
 * Holds the method configuration for a grid. Three method entries (list, query and paged list) are
 * stored in the inherited methodcfgDict under short keys. Alongside them are a category property
 * name and lists of query and visible property names. The constructor seeds the three keys with
 * null so the typed properties can be read before they are assigned. Copy builds a separate
 * instance with new lists and new MethodConfigInfo objects, and the Add methods append property
 * names while skipping duplicates.
 */
using VALRELIO.Runtime.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// GridView相关方法配置文件定义
    /// </summary>
    internal class GridMethodConfigInfos : MethodConfigInfos
    {
        #region 当前对象的成员定义

        #region 定义KEY值 const

        /// <summary>
        /// These three keys are the only entries the constructor puts into methodcfgDict, and each
        /// method property below reads and writes through one of them.
        /// </summary>
        private const string GetListMethodConfigName = "GMN"; //IListInfo Action
        private const string QueryListMethodConfigName = "QMN";  //IListInfo QueryAction
        private const string PageListMethodConfigName = "PMN";  //IListInfo pageAction

        #endregion
        #region 定义属性的关键字
        internal const string GridMethodMethodNameKeyWord = "isgridmethod";
        internal const string QueryMethodNameKeyWord = "isquerymethod";
        internal const string GetPageMethodNameKeyWord = "isgetpagemethod";
        internal const string GirdInitParamsKeyWord = "girdinitparams";
        internal const string PageMethodInitParamsKeyWord = "pagemethodinitparams";
        internal const string QueryMethodInitParamsKeyWord = "querymethodinitparams";
        #endregion

        #region 定义属性 property
        internal string CategoryPropertyName { get; set; }

        internal List<string> QueryPropertys { get; set; }
        internal List<string> VisablePropertys { get; set; }

        internal IMethodInfo GetListMethodConfig
        {
            // Returns null until a config is assigned, because the constructor stores null under
            // this key.
            get { return methodcfgDict[GetListMethodConfigName]; }
            set { methodcfgDict[GetListMethodConfigName] = value; }
        }

        internal IMethodInfo QueryListMethodConfig
        {
            get { return methodcfgDict[QueryListMethodConfigName]; }
            set { methodcfgDict[QueryListMethodConfigName] = value; }
        }
        internal IMethodInfo PageListMethodConfig
        {
            get { return methodcfgDict[PageListMethodConfigName]; }
            set { methodcfgDict[PageListMethodConfigName] = value; }
        }
        #endregion 定义属性 property

        internal GridMethodConfigInfos()
        {
            // Seeding the keys here means the getters find an entry on a fresh instance, and the
            // setters later overwrite the value for a key that already exists.
            this.methodcfgDict.Add(GridMethodConfigInfos.GetListMethodConfigName, null);
            this.methodcfgDict.Add(GridMethodConfigInfos.QueryListMethodConfigName, null);
            this.methodcfgDict.Add(GridMethodConfigInfos.PageListMethodConfigName, null);
            this.QueryPropertys = new List<string>();
            this.VisablePropertys = new List<string>();
        }
        #endregion

        internal GridMethodConfigInfos Copy()
        {
            // The new instance already has empty lists and null method entries, so the branches
            // below only handle non-empty lists and non-null configs.
            var instance = new GridMethodConfigInfos();
            instance.CategoryPropertyName = this.CategoryPropertyName;
            if (this.QueryPropertys.Count > 0)
            {
                // Copying into an array and then calling ToList gives the copy its own list, so
                // adding names to one instance does not change the other.
                var ps = new string[QueryPropertys.Count];
                this.QueryPropertys.CopyTo(ps);
                instance.QueryPropertys = ps.ToList();
            }
            if (this.VisablePropertys.Count > 0)
            {
                var ps = new string[VisablePropertys.Count];
                this.VisablePropertys.CopyTo(ps);
                instance.VisablePropertys = ps.ToList();
            }
            if (this.PageListMethodConfig != null)
            {
                // The copy always gets a MethodConfigInfo that carries only MethodName and
                // MethodParams, whatever IMethodInfo type the source holds.
                instance.PageListMethodConfig = new MethodConfigInfo();
                instance.PageListMethodConfig.MethodName = this.PageListMethodConfig.MethodName;
                instance.PageListMethodConfig.MethodParams = this.PageListMethodConfig.MethodParams;
            }
            if (this.QueryListMethodConfig != null)
            {
                instance.QueryListMethodConfig  = new MethodConfigInfo();
                instance.QueryListMethodConfig.MethodName = this.QueryListMethodConfig.MethodName;
                instance.QueryListMethodConfig.MethodParams = this.QueryListMethodConfig.MethodParams;
            }
           
            if (this.GetListMethodConfig != null)
            {
                instance.GetListMethodConfig = new MethodConfigInfo();
                instance.GetListMethodConfig.MethodName = this.GetListMethodConfig.MethodName;
                instance.GetListMethodConfig.MethodParams = this.GetListMethodConfig.MethodParams;
            }
            return instance;
        }

        internal void AddVisiableProperty(string propertyName)
        {
            // Recreates the list if it was set to null through the property setter.
            if (this.VisablePropertys == null)
                this.VisablePropertys = new List<string>();
            // Contains compares strings ordinally and case-sensitively, so adding "Name" twice
            // keeps one entry, while "name" is added as a second one.
            if (!this.VisablePropertys.Contains(propertyName))
            {
                this.VisablePropertys.Add(propertyName);
            }
        }

        internal void AddQueryProperty(string propertyName)
        {
            // Same rule as for visible properties: a null list is recreated, and names keep the
            // order in which they were first added, without repeats.
            if (this.QueryPropertys == null)
                this.QueryPropertys = new List<string>();
            if (!this.QueryPropertys.Contains(propertyName))
            {
                this.QueryPropertys.Add(propertyName);
            }
        }
    }
}
