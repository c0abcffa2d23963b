/*
 * Serves JSON remote method calls over HTTP. DoRequest reads a call description from a JSON body
 * or from form fields. InvokeService creates the named controller, and InvokeAction finds the
 * public action by name, converts the JSON arguments to its parameter types with
 * ConvertToMethodArgs and invokes it. The result, or an error built by ProcessException, is
 * wrapped in a DirectResponse and written back as JSON in the request's encoding. Subclasses
 * create every controller whose name falls outside VALRELIO.Auth.Common through getNewInstance,
 * and request parsing reads HttpContext.Current, so it depends on an active ASP.NET request
 * context.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Serialization;
using VALRELIO.Runtime.Serialization.Json;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Core;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.WebUI.Web.Handlers;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.WebUI.Direct;
using VALRELIO.Runtime.DataObject.Entity;
using System.Reflection;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using JsonSerializer = VALRELIO.Auth.Serialization.JsonSerializer;

namespace VALRELIO.Auth.Common
{
    public abstract class WebHttpHandle : VALRELIOHttpHandler
    {
        /// <summary>
        /// Fixed JSON failure body with isSuccess false and statusCode ERROR, written as the last
        /// resort when serializing the error response itself throws.
        /// </summary>
        private const string ErrorJsonString = "{\"isSuccess\": false, \"resultMsg\": \"序列化失败\", \"statusCode\": \"ERROR\",\"StackMsg\":\"\"}";

        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<WebHttpHandle>();

        /// <summary>
        /// Parses the request, invokes the action and serializes the result. Exceptions from
        /// request parsing are not caught here and leave this method, while invocation failures
        /// come back from InvokeService as error responses.
        /// </summary>
        protected override void DoRequest(HttpRequest req, HttpResponse res)
        {

            // Falls back to UTF-8 when the request declares no encoding. The same encoding drives
            // the response charset and the writer, so a UTF-8 request gets
            // "application/json;charset=utf-8".
            Encoding encode = req.ContentEncoding;
            if (encode == null)
            {
                encode = Encoding.UTF8;
            }

            res.ContentType = "application/json;charset=" + encode.WebName;
            // Buffering keeps output unsent, so ClearContent in the error path can discard a
            // partly written body.
            res.BufferOutput = true;

            string contentType = req.ContentType;
            AuthDirectRequest dr = null;
            if (contentType != null)
            {
                // Any content type containing "/json", such as application/json, is read from the
                // body; all other content types fall through to form parsing.
                if (contentType.Contains("/json"))
                {
                    dr = this.CreateDirectParameterByJson();
                }
                else if (contentType.Contains("/xml"))
                {
                }
            }

            // Also reached when the JSON body deserializes to null, for example an empty body or a
            // body of just null, so the form fields are tried instead.
            if (dr == null)
            {
                dr = this.CreateDirectParameterByForm();
            }

            using (StreamWriter sw = new StreamWriter(res.OutputStream, encode))
            {
                // InvokeService catches its own exceptions, so a response object comes back even
                // when the controller or action fails.
                DirectResponse drp = this.InvokeService(dr);

                try
                {
                    // Chooses the serializer. Convertible data, and lists whose first item is not
                    // an entity, go through JsonSerializer.ToJSON. Lists whose first item is a
                    // VALRELIOEntity or SimpleEntity, and all other data, including the null Data
                    // of error responses, go through JSONHelper.SerializeToWriter. An empty list
                    // has no first item and so uses ToJSON.
                    if (drp.Data is IList || drp.Data is IJavaScriptConvertAble)
                    {
                        if (drp.Data is IJavaScriptConvertAble)
                        {
                            sw.Write(JsonSerializer.ToJSON(drp));
                        }
                        else
                        {
                            if (drp.Data != null && ((IList)drp.Data).Count > 0 && (((IList)drp.Data)[0] is VALRELIOEntity || ((IList)drp.Data)[0] is SimpleEntity))
                            {
                                JSONHelper.SerializeToWriter(drp, sw);
                            }
                            else
                            {
                                sw.Write(JsonSerializer.ToJSON(drp));
                            }
                        }

                    }
                    else
                    {
                        JSONHelper.SerializeToWriter(drp, sw);
                    }
                }
                catch (VALRELIODirectException e)
                {
                    string msg = "序列化对象时出错";
                    drp = this.ProcessException(msg, e);

                    res.ClearContent();
                    try
                    {
                        sw.Write(JsonSerializer.ToJSON(drp));
                    }
                    catch (VALRELIODirectException)
                    {
                        res.ClearContent();
                        sw.Write(ErrorJsonString);
                    }
                }
                // Flushes before the using block disposes the writer, which also closes the
                // response output stream.
                sw.Flush();
            }
        }

        /// <summary>
        /// Creates the controller and runs the action, wrapping the return value as a successful
        /// response with StatusCode OK. Any exception becomes an error response through
        /// ProcessException, including a null Controller or a type name Type.GetType cannot find.
        /// </summary>
        private DirectResponse InvokeService(AuthDirectRequest dr)
        {
            object result = null;
            DirectResponse drp = null;
            try
            {
                object uiController = null;
                // Names containing VALRELIO.Auth.Common are resolved with Type.GetType, so a bare
                // name must be in this assembly or be assembly-qualified. They are created by
                // Assembly.CreateInstance, which needs a public parameterless constructor; every
                // other name goes to the subclass.
                if (dr.Controller.IndexOf("VALRELIO.Auth.Common") >= 0)
                {
                    uiController = Type.GetType(dr.Controller).Assembly.CreateInstance(dr.Controller);

                }
                else
                {
                    uiController = getNewInstance(dr);
                }
                result = this.InvokeAction(uiController, dr);

                drp = new DirectResponse();
                drp.IsSuccess = true;
                drp.StatusCode = "OK";
                drp.ResultMsg = null;
                drp.Data = result;
            }
            catch (Exception e)
            {
                string msg = string.Format("创建或调用Web控制器方法时出错: [{0}.{1}]", dr.Controller, dr.Action);
                drp = this.ProcessException(msg, e);
            }
            return drp;
        }

        /// <summary>
        /// Implemented by subclasses to create the controller for names outside
        /// VALRELIO.Auth.Common; anything it throws becomes an error response in InvokeService.
        /// </summary>
        protected abstract object getNewInstance(AuthDirectRequest dr);



        /// <summary>
        /// Logs the exception and builds an AuthDirectResponse with IsSuccess false and StatusCode
        /// ERROR as the default.
        /// </summary>
        private DirectResponse ProcessException(string msg, Exception e)
        {
            logger.WriteExceptionLog(e);
            AuthDirectResponse drp = new AuthDirectResponse();
            drp.IsSuccess = false;
            SystemInfo systemInfo = SystemInfo.Instance;

            drp.StatusCode = "ERROR";
            drp.ResultMsg = "发生未知错误，操作失败。";




            // Only the immediate inner exception refines the status, matched by full type name:
            // VALRELIO.Auth.Permission.VALRELIOPermissionException gives permissionError and
            // VALRELIO.Org.Services.OrgOptException gives validateError. MethodInfo.Invoke wraps
            // action exceptions in TargetInvocationException, so an action's own exception sits in
            // this inner position.
            if (e.InnerException != null)
            {
                

                string exceptionName = e.InnerException.GetType().FullName.Trim();
                if (exceptionName.Equals("VALRELIO.Auth.Permission.VALRELIOPermissionException"))
                {
                    drp.StatusCode = "permissionError";
                }
                else if (exceptionName.Equals("VALRELIO.Org.Services.OrgOptException"))
                {
                    drp.StatusCode = "validateError";
                }
            }

            

            // ResultMsg gets the most specific VALRELIO message, and StackMsg gets the caller's
            // context line followed by the full exception text with its stack trace.
            drp.ResultMsg = GetErrorMessage(e);
            drp.StackMsg = msg + "\r\n" + e.ToString();

            
            logger.WriteExceptionLog(e, msg);

            return drp;
        }

        /// <summary>
        /// Walks down the inner-exception chain while the next link is a VALRELIOException and
        /// returns the message of the last such link. Example: TargetInvocationException, then
        /// VALRELIOException A, then VALRELIOException B, then IOException returns B's message. If
        /// the first inner exception is not a VALRELIOException, the outer message is returned.
        /// </summary>
        private static string GetErrorMessage(Exception e)
        {
            if (e.InnerException != null && (e.InnerException is VALRELIOException))
            {
                return GetErrorMessage(e.InnerException);
            }

            return e.Message;
        }

        /// <summary>
        /// Builds the call from the form fields uiController, action and args. The args field must
        /// hold JSON array text; a missing or malformed value throws VALRELIOWebException 000001,
        /// which DoRequest does not catch.
        /// </summary>
        private AuthDirectRequest CreateDirectParameterByForm()
        {
            HttpRequest req = HttpContext.Current.Request;
            string uiController = req.Form["uiController"];
            string action = req.Form["action"];
            string jsonArgs = req.Form["args"];
            JArray args;
            try
            {
                args = JArray.Parse(jsonArgs);
            }
            catch (Exception e)
            {
                logger.WriteExceptionLog(e, "json 反序列化出错。");
                throw new VALRELIOWebException("000001$JSON_DESERIALIZE_FAILURE", e);
            }

            AuthDirectRequest dr = new AuthDirectRequest();
            dr.Controller = uiController;
            dr.Action = action;
            dr.Args = args;
            return dr;
        }

        /// <summary>
        /// Reads the whole body in the request encoding, or UTF-8 if none is declared, and maps it
        /// onto AuthDirectRequest, e.g.
        /// {"Controller":"Ns.MyController","Action":"Load","Args":[1,"a"]}. Read or parse failures
        /// are logged and rethrown as VALRELIOWebException 000014.
        /// </summary>
        private AuthDirectRequest CreateDirectParameterByJson()
        {
            HttpRequest req = HttpContext.Current.Request;
            try
            {
                Encoding encode = req.ContentEncoding;
                if (encode == null)
                {
                    encode = Encoding.UTF8;
                }

                using (StreamReader sr = new StreamReader(req.InputStream, encode))
                {
                    string jsonData = sr.ReadToEnd();

                    return JsonConvert.DeserializeObject<AuthDirectRequest>(jsonData);
                }

                
            }
            catch (Exception e)
            {
                logger.WriteExceptionLog(e, "json 反序列化出错。");
                throw new VALRELIOWebException("000014$UNKNOWN_DESERIALIZE_ERROR", e);
            }
        }


        /// <summary>
        /// Looks up the action by name, converts the JSON arguments and invokes it. An unknown name
        /// is logged and throws VALRELIOWebException 000009, and exceptions raised inside the
        /// action arrive wrapped in TargetInvocationException.
        /// </summary>
        private object InvokeAction(object uiController, AuthDirectRequest dr)
        {
            IList jsonArgs = dr.Args;
            String action = dr.Action;
            MethodInfo method = this.GetActionMethod(uiController, action);
            if (method == null)
            {
                logger.WriteExceptionLog(new VALRELIOWebException("000009$NOT_FOUND_UI_CONTROLLER_METHOD"), string.Format("没有找到给定名称对应的方法：{0}", action));
                throw new VALRELIOWebException("000009$NOT_FOUND_UI_CONTROLLER_METHOD");
            }

            object[] nativeArgs = this.ConvertToMethodArgs(jsonArgs, method);

            return method.Invoke(uiController, nativeArgs);
        }

        /// <summary>
        /// Converts each JSON argument by position to the matching parameter type. The counts must
        /// be equal because optional parameters are not filled in: a two-parameter method called
        /// with one argument throws 000011.
        /// </summary>
        private object[] ConvertToMethodArgs(IList jsonArgs, MethodInfo targetMethod)
        {
            ParameterInfo[] methodPara = targetMethod.GetParameters();

            int jsonArgCount = jsonArgs.Count;
            if (jsonArgCount != methodPara.Length)
            {
                logger.WriteExceptionLog(new VALRELIOWebException("000011$UI_CONTROLLER_ARGUMENT_NOT_MATCH")
                    , string.Format("方法参数不匹配 {0}, 目标方法参数数目：{1}， 提供 的参数数目：{2}", targetMethod.Name, methodPara.Length, jsonArgCount));

                throw new VALRELIOWebException("000011$UI_CONTROLLER_ARGUMENT_NOT_MATCH");
            }

            object[] result = new object[methodPara.Length];
            for (int i = 0; i < methodPara.Length; i++)
            {
                Type type = methodPara[i].ParameterType;
                // Elements of a JArray are JTokens, so this cast holds for Args from either
                // request form.
                JToken jsonArg = (JToken)jsonArgs[i];
                JTokenType jsArgType = jsonArg.Type;

                // Null, undefined, comment and none tokens become null arguments without any
                // conversion.
                if (jsArgType == JTokenType.Null 
                    || jsArgType == JTokenType.Undefined
                    || jsArgType == JTokenType.Comment
                    || jsArgType == JTokenType.None
                    )
                {
                    result[i] = null;
                }
                else
                {
                    try
                    {
                        //如果参数类型是GTPEntity或GTPEntity的接口类型，并且客户端提供了实体类型名称，则用给定的实体类型，否则用接口类型

                        if ((type.IsClass && typeof(VALRELIOEntity).IsAssignableFrom(type))
                            || (type.IsInterface && typeof(VALRELIOEntity).GetInterface(type.Name) != null))
                        {
                            // Entity parameters need a concrete entity type name: a class derived
                            // from VALRELIOEntity, or an interface that VALRELIOEntity implements,
                            // matched by simple name. The name comes first from the JSON object,
                            // then from the MetadataName of a BusinessAttribute on the parameter
                            // type, inherited attributes included.
                            string entityTypeName = JSONHelper.GetTypeFromJsonObject(jsonArg);

                            if (string.IsNullOrEmpty(entityTypeName))
                            {
                                //如果没有，则在参数类型上查找
                                BusinessAttribute attr = (BusinessAttribute)Attribute.GetCustomAttribute(type, typeof(BusinessAttribute), true);
                                if (attr != null)
                                {
                                    entityTypeName = attr.MetadataName;
                                }
                            }

                            // With no name from either source, a VALRELIODirectException is
                            // thrown. Being inside this try, it is logged and rethrown as
                            // VALRELIOWebException 000015 like every other conversion failure.
                            if (string.IsNullOrEmpty(entityTypeName))
                            {
                                logger.WriteExceptionLog(new VALRELIODirectException("000002$NOT_FOUNDENTITYNAME_ATTRIBUTE"), "通用实体参数必须定义实体名称 EntityNameAttribute");
                                throw new VALRELIODirectException("000002$NOT_FOUNDENTITYNAME_ATTRIBUTE");
                            }


                            result[i] = JSONHelper.DeserializeToEntity(jsonArg, entityTypeName);
                        }
                        else
                        {
                            // Non-entity parameters are deserialized directly to the declared
                            // parameter type.
                            result[i] = JSONHelper.DeserializeToObject(jsonArg, methodPara[i].ParameterType);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.WriteExceptionLog(e, string.Format("[{0}.{1}]方法参数转换错误。转换出错的目标参数类型：{2}", targetMethod.DeclaringType.FullName, targetMethod.Name, type));
                        throw new VALRELIOWebException("000015$UI_CONTROLLER_ARGUMENT_CONVERT_FAILURE", e);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the controller's public methods, inherited ones included, and returns the first
        /// that DirectHelper.IsAllowedMethod accepts and whose name matches exactly and
        /// case-sensitively. Among overloads, whichever comes first in reflection order wins;
        /// returns null when nothing matches.
        /// </summary>
        private MethodInfo GetActionMethod(object uiController, string methodName)
        {

            MethodInfo[] methods = uiController.GetType().GetMethods();
            MethodInfo method = null;
            foreach (MethodInfo m in methods)
            {
                if (DirectHelper.IsAllowedMethod(m) && m.Name.Equals(methodName))
                {
                    method = m;
                    break;
                }
            }

            return method;
        }
    }
}
