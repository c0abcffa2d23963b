/*
 * Builds, once per application domain, a map from adapter ids to factory instances found in
 * configured assemblies, and hands those factories out by id. The static constructor walks every
 * configured id, loads that id's library, keeps the first factory class whose attribute id
 * matches, and stores the dictionary in the shared cache under "authFactory". GetAdapterFactory
 * then reads that cache entry on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Runtime.Common.Logging;
namespace VALRELIO.Auth.Core.Adapter
{
    internal static class AdapterLoader
    {

        /// <summary>
        /// Runs before the first use of the class; C# runs the static field initializers below
        /// first, so logger, loaderLock and authcache are already set here.
        /// </summary>
        static AdapterLoader()
        {
            lock (loaderLock)
            {
                logger.WriteTraceLog(LogLevel.Trace, "加载适配器程序集");
                Dictionary<string, IResAdapterFactory> temp = new Dictionary<string, IResAdapterFactory>();
                foreach (string key in AdapterConfig.AdapterIds)
                {
                    logger.WriteTraceLog(LogLevel.Trace,string.Format( "获取{0}适配器配置信息",key));
                    AdapterCfgInfo info = AdapterConfig.GetAdapterCfgInfo(key);
                    logger.WriteTraceLog(LogLevel.Trace,string.Format( "加载适配器程序集:{0}",info.LibPath));
                    Assembly assembly = Assembly.LoadFrom(info.LibPath);
                    foreach (Type type in assembly.GetTypes())
                    {
                        if (type.IsClass && type.GetInterface("VALRELIO.Auth.Core.Adapter.IResAdapterFactory", true) != null)
                        {
                            AdapterFactoryAttribute attr = (AdapterFactoryAttribute)Attribute.GetCustomAttribute(type,
                                                                           typeof(AdapterFactoryAttribute));
                            string name = attr.AdapterID;
                            IResAdapterFactory adapterFactory = (IResAdapterFactory)assembly.CreateInstance(type.FullName);
                            // The config key and the attribute id are compared ignoring case, but
                            // the dictionary is keyed by the attribute id: for key "Org" and
                            // AdapterID "ORG" the factory is stored as "ORG", and
                            // GetAdapterFactory("Org") will not find it. The break keeps only the
                            // first matching class per assembly.
                            if (!temp.ContainsKey(name) && key.ToLower().Equals(name.ToLower()))
                            {
                                logger.WriteTraceLog(LogLevel.Trace,string.Format( "加载适配器程序集:"+name+"到全局缓存",name));
                                temp.Add(name, adapterFactory);
                                break;
                            }
                        }
                    }
                }
                authcache.Set("authFactory", temp);
            }
        }

        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(AdapterLoader));

        private static object loaderLock = new object();
        private static ICache authcache = CacheFactory.GetInstance();
        /// <summary>
        /// Reads the cache on every access; if the entry is absent, an empty dictionary comes back
        /// and GetAdapterFactory throws.
        /// </summary>
        private static Dictionary<string, IResAdapterFactory> adapterFactorys { get { if (authcache.Contains("authFactory")) { return (Dictionary<string, IResAdapterFactory>)authcache.Get("authFactory"); } else { return new Dictionary<string, IResAdapterFactory>(); } } }
        internal static IResAdapterFactory GetAdapterFactory(string adapterid)
        {
            if (adapterFactorys.ContainsKey(adapterid))
            {
                return adapterFactorys[adapterid];
            }
            throw new AuthAdapterException(AuthAdapterException.ADAPTER_CAN_NOT_GET_ADAPTER);
        }
    }
}
