/*
 * Plain serializable settings bag; each string names a property on some other object rather than
 * holding a value.
 */
using System;

namespace VALRELIO.Auth.ViewFormatter
{
    /// <summary>
    /// 授权元数据：主键、显示名称及扩展数据的属性名
    /// </summary>
    [Serializable]
    public class AuthMetaData
    {
        public string IdPropertyName { get; set; }

        public string NamePropertyName { get; set; }

        public string ExtDataPropertyName { get; set; }
    }
}
