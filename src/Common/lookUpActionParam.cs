using VALRELIO.Auth.Entity;

namespace VALRELIO.Auth.Common
{
    /// <summary>
    /// 获取业务实体参数
    /// </summary>
    [System.Serializable]
    public class lookUpActionEntityParam
    {
        /// <summary>
        /// 实体全名
        /// </summary>
        public string EntityFullName { get; set; }

        /// <summary>
        /// 场景
        /// </summary>
        public string Scenarios { get; set; }

        /// <summary>
        /// 授权数据项的编码
        /// </summary>
        public string AuthDataItemCode { get; set; }


    }

    /// <summary>
    /// 获取业务实体
    /// </summary>
    [System.Serializable]
    public class lookUpActionParam
    {
        /// <summary>
        /// 适配器ID
        /// </summary>
        public string AdapterId { get; set; }

        /// <summary>
        /// JSON字符串
        /// </summary>
        public string JsonStr { get; set; }

        /// <summary>
        /// 场景
        /// </summary>
        public string Scenarios { get; set; }

        /// <summary>
        /// 授权数据项的编码
        /// </summary>
        public string AuthDataItemCode { get; set; }

    }
}
