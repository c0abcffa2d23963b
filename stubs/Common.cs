// Stand-in for the VALRELIO platform (not the platform's own code): exceptions, logging, cache, system info.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace VALRELIO.Runtime.Common
{
    public abstract class VALRELIOException : Exception
    {
        private readonly string errorcode;
        private readonly object[] paramters;

        protected VALRELIOException(string errorcode, object[] paramters)
            : this(null, errorcode, paramters)
        {
        }

        protected VALRELIOException(Exception innerException, string errorcode, object[] paramters)
            : base(errorcode, innerException)
        {
            this.errorcode = errorcode;
            this.paramters = paramters;
        }

        protected abstract string ErrorCodePrefix { get; }

        public abstract string AssemblyName { get; set; }

        public override string Message
        {
            get
            {
                string message = ErrorCodePrefix + errorcode;
                if (paramters != null && paramters.Length > 0)
                {
                    message += " (" + string.Join(", ", paramters) + ")";
                }
                return message;
            }
        }
    }
}

namespace VALRELIO.Runtime.Common.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info
    }

    public interface IGTPLog
    {
        void WriteTraceLog(LogLevel level, string message);

        void WriteExceptionLog(Exception e);

        void WriteExceptionLog(Exception e, string message);
    }

    public static class VALRELIOLogManager
    {
        public static IGTPLog GetLogger(Type type)
        {
            return new TraceLog(type.FullName);
        }

        public static IGTPLog GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }

        private class TraceLog : IGTPLog
        {
            private readonly string name;

            internal TraceLog(string name)
            {
                this.name = name;
            }

            public void WriteTraceLog(LogLevel level, string message)
            {
                Trace.WriteLine(message, level + " " + name);
            }

            public void WriteExceptionLog(Exception e)
            {
                Trace.TraceError("{0}: {1}", name, e);
            }

            public void WriteExceptionLog(Exception e, string message)
            {
                Trace.TraceError("{0}: {1}\n{2}", name, message, e);
            }
        }
    }
}

namespace VALRELIO.Runtime.Common.Cache
{
    public interface ICache
    {
        bool Contains(string key);

        object Get(string key);

        void Set(string key, object value);

        void Remove(string key);
    }

    public static class CacheFactory
    {
        private static readonly ICache instance = new MemoryCache();

        public static ICache GetInstance()
        {
            return instance;
        }

        private class MemoryCache : ICache
        {
            private readonly ConcurrentDictionary<string, object> store = new ConcurrentDictionary<string, object>();

            public bool Contains(string key)
            {
                return store.ContainsKey(key);
            }

            public object Get(string key)
            {
                object value;
                return store.TryGetValue(key, out value) ? value : null;
            }

            public void Set(string key, object value)
            {
                store[key] = value;
            }

            public void Remove(string key)
            {
                object value;
                store.TryRemove(key, out value);
            }
        }
    }
}

namespace VALRELIO.Runtime.Core
{
    public sealed class SystemInfo
    {
        public static readonly SystemInfo Instance = new SystemInfo();
    }
}
