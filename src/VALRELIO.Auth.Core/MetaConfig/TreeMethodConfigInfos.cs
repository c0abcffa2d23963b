/*
 * Extends the shared method settings with tree-specific ones: leaf and parent-id property names
 * plus a root method and a child method. The two methods live in the inherited methodcfgDict under
 * short keys that the constructor adds with null values, so both keys exist from the start and
 * reading either gives null until it is set.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// TreeView相关方法配置文件定义
    /// </summary>
    internal class TreeMethodConfigInfos : MethodConfigInfos
    {
        private const string RootMethodConfigName = "RMN";
        private const string ChildMethodConfigName = "CMN";

        internal string IsLeafPropertyName { get; set; }

        internal string ParentIdPropertyName { get; set; }

        internal IMethodInfo RootMethodConfig
        {
            get { return methodcfgDict[RootMethodConfigName]; }
            set { methodcfgDict[RootMethodConfigName] = value; }
        }

        internal IMethodInfo ChildMethodConfig
        {
            get { return methodcfgDict[ChildMethodConfigName]; }
            set { methodcfgDict[ChildMethodConfigName] = value; }
        }

        internal TreeMethodConfigInfos()
        {
            this.methodcfgDict.Add(TreeMethodConfigInfos.RootMethodConfigName, null);
            this.methodcfgDict.Add(TreeMethodConfigInfos.ChildMethodConfigName, null);
        }

        internal TreeMethodConfigInfos Copy()
        {
            // The new instance starts with both keys present; each non-null method is rebuilt as a
            // new MethodConfigInfo holding only its name and params, so any other IMethodInfo
            // becomes a MethodConfigInfo in the copy, and null methods stay null.
            var instance = new TreeMethodConfigInfos();
            instance.IsLeafPropertyName = this.IsLeafPropertyName;
            instance.ParentIdPropertyName = this.ParentIdPropertyName;
            if (this.RootMethodConfig != null)
            {
                instance.RootMethodConfig = new MethodConfigInfo();
                instance.RootMethodConfig.MethodName = this.RootMethodConfig.MethodName;
                instance.RootMethodConfig.MethodParams = this.RootMethodConfig.MethodParams;
            }
            if (this.ChildMethodConfig != null)
            {
                instance.ChildMethodConfig = new MethodConfigInfo();
                instance.ChildMethodConfig.MethodName = this.ChildMethodConfig.MethodName;
                instance.ChildMethodConfig.MethodParams = this.ChildMethodConfig.MethodParams;
            }
            return instance;
        }
    }
}
