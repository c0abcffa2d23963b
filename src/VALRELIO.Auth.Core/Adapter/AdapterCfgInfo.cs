using System;
namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 授权微件配置信息
    /// </summary>
    [Serializable]
    public class AdapterCfgInfo
    {
        /// <summary>
        /// 适配器编码
        /// </summary>
        public string AdapterID { get; set; }
        /// <summary>
        /// 动态库路径
        /// </summary>
        public string LibPath { get; set; }
        /// <summary>
        /// 程序集名称
        /// </summary>
        public string AssembleName { get; set; }
        /// <summary>
        /// 动态语言脚本文件路径
        /// </summary>
        public string ScriptPath { get; set; }
        /// <summary>
        /// 动态语言脚本类名称
        /// </summary>
        public string ScriptClassName { get; set; }
        /// <summary>
        /// 适配器类型 Class|Script
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 适配器支持类型
        /// </summary>
        public SupportType[] SupportTypes { get; set; }
        /// <summary>
        /// 描述信息
        /// </summary>
        public Entity.Multilingual alias { get; set; }
        /// <summary>
        /// 实体对象的命名空间
        /// </summary>
        public string EntityNameSpace { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            // Throws NullReferenceException when alias is null. Returns an empty string when alias
            // has no entry for the current culture.
            get
            {
                // alias is typed as Multilingual, so this calls its hiding ToString and returns
                // the localized text, not the dictionary type name.
                return alias.ToString();
            }
        }
        /// <summary>
        /// 编辑控件类型
        /// </summary>
        public string ResType { get; set; }
    }
}
