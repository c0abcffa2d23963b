// Stand-in for the VALRELIO platform (not the platform's own code): controllers, direct responses, the HTTP
// handler base and JSON helpers (handing on to Newtonsoft.Json).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.WebUI.Direct;

namespace VALRELIO.Runtime.WebUI.Controllers
{
    public abstract class PageUIController
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
    }
}

namespace VALRELIO.Runtime.WebUI.Direct
{
    public class DirectResponse
    {
        public bool IsSuccess { get; set; }

        public string StatusCode { get; set; }

        public string ResultMsg { get; set; }

        public object Data { get; set; }
    }

    public static class DirectHelper
    {
        public static bool IsAllowedMethod(MethodInfo method)
        {
            return method.IsDefined(typeof(AjaxMethodAttribute), true);
        }
    }

    public class VALRELIODirectException : Exception
    {
        public VALRELIODirectException(string message)
            : base(message)
        {
        }

        public VALRELIODirectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace VALRELIO.Runtime.WebUI.Web.Handlers
{
    public abstract class VALRELIOHttpHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            DoRequest(context.Request, context.Response);
        }

        protected abstract void DoRequest(HttpRequest req, HttpResponse res);
    }

    public class VALRELIOWebException : Exception
    {
        public VALRELIOWebException(string message)
            : base(message)
        {
        }

        public VALRELIOWebException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace VALRELIO.Runtime.Serialization.Json
{
    public static class JSONHelper
    {
        public static void SerializeToWriter(object obj, TextWriter writer)
        {
            try
            {
                JsonSerializer.CreateDefault().Serialize(writer, obj);
            }
            catch (Exception e)
            {
                throw new VALRELIODirectException(e.Message, e);
            }
        }

        /// <summary>The entity full name a JSON object names in its "__type" member, or null.</summary>
        public static string GetTypeFromJsonObject(JToken json)
        {
            JObject obj = json as JObject;
            return obj == null ? null : (string)obj["__type"];
        }

        public static object DeserializeToEntity(JToken json, string typeName)
        {
            Type type = VALRELIOEntity.BusinessTypes(typeName).First(t => typeof(VALRELIOEntity).IsAssignableFrom(t));
            return json.ToObject(type);
        }

        public static object DeserializeToObject(JToken json, Type type)
        {
            return json.ToObject(type);
        }
    }
}
