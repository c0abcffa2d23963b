/*
 * Holds shared constants for the authorization code: expression markers and function names, lazily
 * built Chinese display names, a process-wide environment switch, and two label tables over six
 * power-of-two values. AuthCache's static constructor reads the environment value to decide
 * whether function data is loaded eagerly. The label tables are built on first access and then
 * reused. LabelGroupDict relies on the recursive getLabelMapDict to list every combination of
 * labels.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Auth.Entity
{
	/// <summary>
	/// 常量实例类，存放数据运行时常见的常量类型数据
	/// </summary>
	public static class AuthInitConstInstances
	{
		/// <summary>
		/// 表示包含子节点的权限操作关建词
		/// </summary>
		public const string includeChildKey = "#";
        /// <summary>
        /// 表示隶属子节点的权限操作关建词
        /// </summary>
        public const string onlyChildKey = "$";
        /// <summary>
        /// 表示包含子节点的自定义函数操作词
        /// </summary>
        public const string includeChildFunctionName = "GetSelectedAndChild";
        /// <summary>
        /// 表示隶属子节点的自定义函数操作词
        /// </summary>
        public const string onlyChildFunctionName = "GetChild";
		/// <summary>
		/// 获取树表达书的自定义函数操作词
		/// </summary>
		public const string getChildFunctionName = "GetTreeFilter";
		/// <summary>
		/// 获取树父级目录的自定义函数操作词
		/// </summary>
		public const string getChildNestedFunctionName = "GetTreeFilterWithNestedFunction";
		/// <summary>
		/// 自定义函数表达式前缀
		/// </summary>
		public const string functionKey = "expr:";
		/// <summary>
		/// 控制台显示的根节点id常量
		/// </summary>
		public const string funtionRootKey = "__function";
		/// <summary>
		/// 门户列表大小
		/// </summary>
		public const int PageSize = 20;
        /// <summary>
        /// 脚本功能项根节点名称
        /// </summary>
        private static Multilingual scriptFunctionRootDisName = null;
        /// <summary>
        /// 未分组资源的显示名称
        /// </summary>
        private static Multilingual ungroupname = null;
        /// <summary>
        /// 权限系统环境变量值
        /// </summary>
		private static SystemEnvironment authev = SystemEnvironment.Debug;
        /// <summary>
        /// 获取权限系统环境变量值
        /// </summary>
        /// <returns></returns>
        public static SystemEnvironment GetAuthEnvironment()
        {
            // Defaults to Debug; any value other than Test makes AuthCache subscribe to component
            // events and load eagerly.
            return authev;
        }
        /// <summary>
        /// 设置权限系统环境变量
        /// </summary>
        /// <param name="ev"></param>
        public static void SetAuthEnvironment(SystemEnvironment ev)
        {
            // Affects AuthCache only if called before that class is first used, since its static
            // constructor reads the value once.
            authev = ev;
        }
        /// <summary>
        /// 未分组组名称
        /// </summary>
        public static Multilingual UnGroupName
        {
            get
            {
                // Created on first read; the same instance is returned afterwards.
                if (ungroupname == null)
                {
                    ungroupname = new Multilingual("zh-CN", "未分组");
                }
                return ungroupname;
            }
        }
        /// <summary>
        /// 脚本功能起始节点名称
        /// </summary>
        public static Multilingual ScriptFunctionRootDisName
        {
            get 
            {
                if (scriptFunctionRootDisName == null)
                {
                    scriptFunctionRootDisName = new Multilingual("zh-CN", "常用数据");
                }
                return scriptFunctionRootDisName;
            }
        }
        /// <summary>
        /// 标签键值对
        /// </summary>
        private static Dictionary<int, int> labelMapDict = null;
        /// <summary>
        /// 标签键值对
        /// </summary>
        public static Dictionary<int, int> LabelMapDict
        {
            get 
            {
                if (labelMapDict == null)
                {
                    // Maps the positions 1 to 6 to the powers of two 1 to 32, so 3 maps to 4.
                    Dictionary<int, int> mapDict = new Dictionary<int, int>();
                    mapDict.Add(1, 1);
                    mapDict.Add(2, 2);
                    mapDict.Add(3, 4);
                    mapDict.Add(4, 8);
                    mapDict.Add(5, 16);
                    mapDict.Add(6, 32);
                    labelMapDict = mapDict;
                }
                return labelMapDict;
            }
        }
        /// <summary>
        /// 标签字符串集合
        /// </summary>
        private static int[] labelStrList = {1, 2, 4, 8, 16, 32};
        /// <summary>
        /// 标签键值对
        /// </summary>
        private static Dictionary<int, List<int>> labelGroupDict = null;

        /// <summary>
        /// 标签信箱对
        /// </summary>
        public static Dictionary<int, List<int>> LabelGroupDict
        {
            get
            {
                if (labelGroupDict == null)
                {
                    // The finished table maps every sum of distinct values from labelStrList to
                    // the values that make it up, highest first. That gives 63 entries; for
                    // example, 13 maps to [8, 4, 1].
                    Dictionary<int, List<int>> groupDict = new Dictionary<int, List<int>>();
                    // i picks the highest label of a combination and j how many lower labels join
                    // it; pairs with j greater than i give empty results.
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            Dictionary<int, List<int>> dict = getLabelMapDict(i, j);

                            if (dict.Count > 0)
                            {
                                // Each sum of distinct powers of two is unique, so keys never
                                // collide across calls, and the GroupBy merge only appends new
                                // entries.
                                groupDict = groupDict.Concat(dict).GroupBy(c => c.Key, c => c.Value).ToDictionary(gp => gp.Key, gp => gp.SelectMany(c => c).Distinct().ToList());
                            }
                        }
                    }

                    labelGroupDict = groupDict;
                }
                return labelGroupDict;
            }
        }
        /// <summary>
        /// 根据主标签和光标位置
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cousorindex"></param>
        /// <returns></returns>
        private static Dictionary<int, List<int>> getLabelMapDict(int index, int cousorindex)
        {
            // Returns every combination of cousorindex+1 labels whose highest is
            // labelStrList[index], keyed by its sum. For (2, 1), i=0 yields {1:[1]}, which is
            // prefixed with 4 and stored as [4,1] under 5; i=1 gives [4,2] under 6.
            Dictionary<int, List<int>> dict = new Dictionary<int, List<int>>();

            // Each recursive call lowers the cursor by one, so the recursion ends at cursor 0,
            // which returns the single label. An index below the cursor or a negative cursor
            // yields an empty dictionary.
            if (index >= cousorindex && cousorindex > 0)
            {
                //循环初始标签库
                for (int i = 0; i < index; i++)
                {
                    //移动光标
                    Dictionary<int, List<int>> dict2 = getLabelMapDict(i, cousorindex - 1);

                    if (dict2.Count > 0)
                    {
                        foreach (List<int> list in dict2.Values)
                        {
                            List<int> templist = new List<int>();
                            templist.Add(labelStrList[index]);

                            templist = templist.Concat(list).ToList();
                            dict.Add(templist.Sum(), templist);
                        }

                    }
                }
            }
            else if (cousorindex == 0)
            {
                List<int> list = new List<int>();

                list.Add(labelStrList[index]);
                dict.Add(labelStrList[index], list);

                return dict;
            }
            return dict;
        }

	}
}
