/*
 * Reads the adapter configuration XML named by the AdapterConfigPath app setting into
 * AdapterCfgInfo entries keyed by adapter id, and keeps them in the shared cache from CacheFactory
 * under one key. Every reader goes through configInfo, so readers get the cached dictionary rather
 * than a static field. The static constructor runs Init once, and Init parses the file only when
 * its last write time differs from the recorded one. File paths are used as given or, in web mode,
 * mapped through the current HTTP context's MapPath; the path probe or the MapPath element's Type
 * attribute can switch that mode. AdapterFactoryAttribute, a single-use class attribute carrying
 * an adapter id, is declared alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Entity;
using System.IO;
using System.Xml;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Common.Cache;
using System.Configuration;
namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// Allowed once per class and not inherited, so each adapter class must carry its own id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AdapterFactoryAttribute : Attribute//域名对象映射属性
    {
        private string adapterid;

        public AdapterFactoryAttribute(string AdaptgerId)
        {
            adapterid = AdaptgerId;
        }
        /// <summary>
        /// 域对象名
        /// </summary>
        public string AdapterID
        {
            get { return adapterid; }
        }
    }

    public static class AdapterConfig
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(AdapterConfig));

        static AdapterConfig()
        {
            Init();
        }

        /// <summary>
        /// Null when the AdapterConfigPath setting is absent, and filePath then throws
        /// ADAPTER_CFG_PATH_NOT_FOUND.
        /// </summary>
        private static string _filePath = ConfigurationManager.AppSettings["AdapterConfigPath"];
        /// <summary>
        /// Starts as Client so paths are first tried unmapped; filePath and initConfig can switch
        /// it to Web, which changes how GetFilePath treats every later path.
        /// </summary>
        private static FrameWork filePathType = FrameWork.Client;
        /// <summary>
        /// Taken from the MapPath element and concatenated directly with each LibPath, so it must
        /// end with a separator if one is needed.
        /// </summary>
        private static string fileRootPath;
        private static ICache authcache = CacheFactory.GetInstance();
        /// <summary>
        /// When the cache has no entry, the getter returns a new empty dictionary that is not
        /// stored, so anything added to it is lost.
        /// </summary>
        private static Dictionary<string, AdapterCfgInfo> configInfo
        {
            get { if (authcache.Contains("authadapterConfig")) { return (Dictionary<string, AdapterCfgInfo>)authcache.Get("authadapterConfig"); } else { return new Dictionary<string, AdapterCfgInfo>(); } }
            set { authcache.Set("authadapterConfig", value); }
        }
        internal static string GetFilePath(string path)
        {
            // Maps only in web mode with a live request; outside a request the path comes back
            // unchanged even in web mode.
            if (filePathType == FrameWork.Web && System.Web.HttpContext.Current != null)
            {
                return System.Web.HttpContext.Current.Server.MapPath(path);
            }
            else
            {
                return path;
            }
        }
        private static string filePath
        {
            get
            {
                if (_filePath == null)
                {
                    throw new AuthAdapterException(AuthAdapterException.ADAPTER_CFG_PATH_NOT_FOUND);
                }
                else if (File.Exists(GetFilePath(_filePath)))
                {
                    return GetFilePath(_filePath);
                }
                else
                {
                    // When the raw path does not exist, web mode is switched on for good and the
                    // path is retried through MapPath; with no HttpContext the same path is
                    // returned, and the retry throws.
                    filePathType = FrameWork.Web;
                    if (File.Exists(GetFilePath(_filePath)))
                    {
                        return GetFilePath(_filePath);
                    }
                    else
                        throw new AuthAdapterException(AuthAdapterException.ADAPTER_CFG_PATH_NOT_FOUND);
                }
            }
        }

        /// <summary>
        /// 文件最后一次修改时间
        /// </summary>
        private static DateTime _lastModifyTime;
        private static string _lastmodifytime;
        private static bool isInit = false;
        /// <summary>
        /// Compares the file's last write time with the recorded one. On the first read no date
        /// string is recorded yet, so isInit becomes true; on later changes it becomes false. The
        /// returned flag is only ever set to true here.
        /// </summary>
        private static bool IsFileChanged
        {
            get
            {
                DateTime _now = File.GetLastWriteTime(filePath);
                if (_lastModifyTime != _now)
                {
                    _lastModifyTime = _now;
                    if (_lastmodifytime == null)
                    {
                        isInit = true;
                    }
                    else
                    {
                        isInit = false;
                    }
                    _isFileChanged = true;
                    _lastmodifytime = _lastModifyTime.ToShortDateString();
                }
                return _isFileChanged;
            }
        }
        /// <summary>
        /// Uses the dictionary indexer, so an unknown key throws KeyNotFoundException rather than
        /// returning null.
        /// </summary>
        public static AdapterCfgInfo GetAdapterCfgInfo(string key)
        {
            return configInfo[key];
        }

        internal static string[] AdapterIds
        {
            get
            {
                return configInfo.Keys.ToArray();
            }
        }
        /// <summary>
        /// Type defaults to the adapter id when the XML has no Type attribute; the first entry seen
        /// per AdapterID is kept.
        /// </summary>
        public static Dictionary<string, AdapterCfgInfo> GetAdapterCfgByType(string Type)
        {
            Dictionary<string, AdapterCfgInfo> returnStr = new Dictionary<string, AdapterCfgInfo>();
            foreach (AdapterCfgInfo info in configInfo.Values)
            {
                if (info.Type == Type && !returnStr.ContainsKey(info.AdapterID))
                {
                    returnStr.Add(info.AdapterID, info);
                }
            }
            return returnStr;
        }

        private static Dictionary<string, AdapterCfgInfo> _changedCfgList = null;
        private static bool _isFileChanged { get; set; }
        public static void Init()
        {
            initConfig();
        }
        public static List<AdapterCfgInfo> AdapterConfigInfos
        {
            get
            {
                return configInfo.Values.ToList();
            }
        }

        /// <summary>
        /// Case-insensitive: "MetaInfoAble" gives MetaInfoAble, while unrecognized text such as
        /// "chart" falls back to GridViewFormatAble.
        /// </summary>
        private static SupportType getSupportTypeByStr(string str)
        {
            switch (str.ToLower())
            {
                case "treeviewformatable":
                    return SupportType.TreeViewFormatAble;
                case "gridviewformatable":
                    return SupportType.GridViewFormatAble;
                case "metainfoable":
                    return SupportType.MetaInfoAble;
                default: return SupportType.GridViewFormatAble;
            }
        }

        /// <summary>
        /// True only when _changedCfgList holds entries and the last load was not the initial one.
        /// </summary>
        private static bool isConfigInfoChange
        {
            get
            {
                if (_changedCfgList == null || _changedCfgList.Count == 0)
                    return false;
                if (isInit)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Reports a change when the id is new or its cached entry is null, when aliases differ in
        /// count, keys or values, or when the assembly name, library path, script class or script
        /// path differ; Type, EntityNameSpace and SupportTypes are not compared.
        /// </summary>
        private static bool isCfgChange(AdapterCfgInfo cfginfo)
        {
            if (configInfo.ContainsKey(cfginfo.AdapterID))
            {
                if (configInfo[cfginfo.AdapterID] == null)
                    return true;
                if (configInfo[cfginfo.AdapterID].alias.Count != cfginfo.alias.Count)
                    return true;
                foreach (string key in configInfo[cfginfo.AdapterID].alias.Keys)
                {
                    if (!cfginfo.alias.ContainsKey(key))
                        return true;
                    if (configInfo[cfginfo.AdapterID].alias[key] != cfginfo.alias[key])
                        return true;
                }
                if (configInfo[cfginfo.AdapterID].AssembleName != cfginfo.AssembleName)
                    return true;
                if (configInfo[cfginfo.AdapterID].LibPath != cfginfo.LibPath)
                    return true;
                if (configInfo[cfginfo.AdapterID].ScriptClassName != cfginfo.ScriptClassName)
                    return true;
                if (configInfo[cfginfo.AdapterID].ScriptPath != cfginfo.ScriptPath)
                    return true;
            }
            else
                return true;
            return false;
        }



        private static void initConfig()
        {
            try
            {
                Dictionary<string, AdapterCfgInfo> object_result = new Dictionary<string, AdapterCfgInfo>();
                XmlDocument xmldoc = new XmlDocument(); //加载xml文档；    
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmldoc.XmlResolver = null;
                // When the write time matches the last load, nothing is parsed and the cached
                // dictionary stays as it is.
                if (IsFileChanged)
                {
                    logger.WriteTraceLog(LogLevel.Trace,string.Format( "加载适配器配置文件:{0}",filePath));
                    xmldoc.Load(filePath);
                    XmlNode node_mapPath = xmldoc.SelectSingleNode("configuration/MapPath");
                    fileRootPath = node_mapPath.InnerText;
                    // The value "web", in any case and with surrounding spaces, selects web mode
                    // and any other value selects client; a missing attribute keeps the current
                    // mode.
                    if (node_mapPath.Attributes["Type"] != null)
                    {
                        if (node_mapPath.Attributes["Type"].Value.ToLower().Trim().Equals("web"))
                            filePathType = FrameWork.Web;
                        else
                            filePathType = FrameWork.Client;
                    }
                    foreach (XmlNode adapterNode in xmldoc.SelectNodes("configuration/AdapterSettings/Adapter"))
                    {
                        AdapterCfgInfo aacinfo = new AdapterCfgInfo();
                        // Id, AssembleName, LibPath and Alias are required; a missing one raises a
                        // null reference, which the catch turns into ADAPTER_CFG_READ_ERROR.
                        aacinfo.AdapterID = adapterNode.Attributes["Id"].Value;
                        if (adapterNode.Attributes["Type"] != null)
                        {
                            aacinfo.Type = adapterNode.Attributes["Type"].Value;
                        }
                        else
                        {
                            aacinfo.Type = aacinfo.AdapterID;
                        }
                        if (adapterNode.Attributes["EntityNameSpace"] != null)
                        {
                            aacinfo.EntityNameSpace = adapterNode.Attributes["EntityNameSpace"].Value;
                        }
                        aacinfo.AssembleName = adapterNode.SelectSingleNode("AssembleName").InnerText;
                        // For example, root "bin/" and LibPath "a.dll" give "bin/a.dll", which is
                        // then passed through MapPath in web mode.
                        aacinfo.LibPath = GetFilePath(fileRootPath + adapterNode.SelectSingleNode("LibPath").InnerText);
                        XmlNodeList itemlist = adapterNode.SelectNodes("SupportType/itme");

                        aacinfo.SupportTypes = new SupportType[itemlist.Count];
                        for (int i = 0; i < itemlist.Count; i++)
                        {
                            aacinfo.SupportTypes[i] = getSupportTypeByStr(itemlist[i].InnerText);
                        }
                        aacinfo.alias = new Multilingual();
                        XmlNode node_aliascol = adapterNode.SelectSingleNode("Alias");
                        foreach (XmlNode subnode in node_aliascol.ChildNodes)
                        {
                            aacinfo.alias.Add(subnode.Name, subnode.InnerText);
                        }
                        // Script is optional, but when it is present both SrcPath and ClassName
                        // must exist.
                        if (adapterNode.SelectSingleNode("Script") != null)
                        {
                            XmlNode node_src = adapterNode.SelectSingleNode("Script/SrcPath");
                            XmlNode node_classname = adapterNode.SelectSingleNode("Script/ClassName");
                            aacinfo.ScriptPath = node_src.InnerText;
                            aacinfo.ScriptClassName = node_classname.InnerText;
                        }
                        logger.WriteTraceLog(LogLevel.Trace,string.Format( "加载适配器配置:{0}",aacinfo.AdapterID));
                        // A repeated Id makes Add throw, which fails the whole load.
                        object_result.Add(aacinfo.AdapterID, aacinfo);
                    }
                    // The cache is replaced only after every adapter has parsed, so a failure
                    // midway leaves the previous configuration in place.
                    configInfo = object_result;
                }
            }
            catch
            {
                // Every failure, including a missing path, is rethrown as ADAPTER_CFG_READ_ERROR
                // and the original exception is dropped. When this runs from the static
                // constructor, callers see a TypeInitializationException and the class stays
                // unusable.
                throw new AuthAdapterException(AuthAdapterException.ADAPTER_CFG_READ_ERROR);
            }
        }
    }
}
