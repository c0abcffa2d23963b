/*
 * Copies property values between entities, runtime entities and data rows, following a mapping
 * expression of source:target pairs separated by ';'. getExprList parses the expression into a
 * Hashtable keyed by source name. Each public method creates the target, walks those keys and
 * moves each value, using reflection or the entities' name-based Get and Set. Hashtable keys do
 * not keep the expression's order, so mappings must not depend on their order. The GetEntity
 * overloads for objects turn any failure into AuthAdapterException with the entity-map error code;
 * GetRuntimeEntity and the DataRow overload let exceptions through as they are.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject.Extensions;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Auth.Entity
{
    /// <summary>
    /// 实体映射器。
    /// </summary>
    public class EntityMapper
    {
        /// <summary>
        /// 实体由源实体转换到AuthResEntity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="E"></typeparam>
        /// <param name="sourceEntity"></param>
        /// <param name="experssion"></param>
        /// <returns></returns>
        public static E GetEntity<T,E>(T sourceEntity, string experssion) where E : VALRELIO.Auth.Core.Adapter.AuthResEntity,new()
        {
            try
            {
                E tEntity = new E();//创建目标实体类
                Hashtable propertyNames = getExprList(experssion);//获取表达式中属性列表
                foreach (string obj in propertyNames.Keys) //根据表达式属性名对类属性赋值
                {
                    // The source property is found by reflection and its value is set unchanged,
                    // so both property types must be compatible. A missing property name makes
                    // GetProperty return null and then throws, and the catch below turns that into
                    // the mapping error.
                    tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, sourceEntity.GetType().GetProperty(obj).GetValue(sourceEntity, null), null);
                }
                return tEntity;
            }
            catch
            {
                // The original exception is not kept, so callers see only the mapping error code.
                throw new AuthAdapterException(AuthAdapterException.ADAPTER_ENTITY_MAP_ERROR);
            }
        }
        /// <summary>
        /// 由多语言对象创建程序集类型的多语言对象
        /// </summary>
        /// <param name="mlstring"></param>
        /// <returns></returns>
        public static Multilingual GetMutilingual(MultilingualString mlstring) 
        {
            Multilingual mutilingual = new Multilingual();
            foreach (DictionaryEntry culType in mlstring)
            {
                // Each entry of the dictionary is copied as a culture name and its text, both
                // turned into strings.
                mutilingual.Add(culType.Key.ToString(), culType.Value.ToString());
            }
            return mutilingual;
        }

        /// <summary>
        /// 由权限服务实体到程序集实体的转换
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="typeName"></param>
        /// <param name="sourceEntity"></param>
        /// <param name="experssion"></param>
        /// <returns></returns>
        public static VALRELIOEntity GetRuntimeEntity(Assembly assembly , string typeName,AuthEntity sourceEntity, string experssion)
        {

            // typeName must be a full type name found in the given assembly. The instance is
            // created through the type's default constructor.
            Type authtype = assembly.GetType(typeName);
            VALRELIOEntity runtimeEntity = (VALRELIOEntity)authtype.Assembly.CreateInstance(authtype.FullName);
            Hashtable propertyNames = getExprList(experssion);//获取表达式中属性列表
            foreach (string obj in propertyNames.Keys) //根据表达式属性名对类属性赋值
            {
                // A nested AuthEntity value is turned into a runtime entity through its own
                // GetRuntimeEntity, so child objects such as a DataItem are converted recursively.
                if (sourceEntity.Get(obj) is AuthEntity)
                {
                    if (sourceEntity.Get(obj) != null)
                    {
                        runtimeEntity.Set(propertyNames[obj].ToString(), ((AuthEntity)sourceEntity.Get(obj)).GetRuntimeEntity(assembly));
                    }
                    else
                    {
                        runtimeEntity.Set(propertyNames[obj].ToString(), null);
                    }

                }

                //时间处理，类型不一致不都可以赋值
                else if (authtype.GetProperty(propertyNames[obj].ToString()).PropertyType != sourceEntity.GetType().GetProperty(obj).PropertyType)
                {
                    if (authtype.GetProperty(propertyNames[obj].ToString()).PropertyType == typeof(Int64) || authtype.GetProperty(propertyNames[obj].ToString()).PropertyType == typeof(Int64))
                    {
                        runtimeEntity.Set(propertyNames[obj].ToString(), Int64.Parse(sourceEntity.Get(obj).ToString()));
                    }

                    if (sourceEntity.GetType().GetProperty(obj).PropertyType == typeof(Multilingual))
                    {
                        var mtl = (Multilingual)sourceEntity.Get(obj);
                        runtimeEntity.Set(propertyNames[obj].ToString(), mtl == null ? null : mtl.ToString());
                    }
                   
                }
                else
                {
                    // Properties of the same type are copied through the runtime entity's Set
                    // without conversion.
                    runtimeEntity.Set(propertyNames[obj].ToString(), sourceEntity.Get(obj));
                }
            }
            return runtimeEntity;
        }

        /// <summary>
        /// 实体转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sourceEntity"></param>
        /// <param name="experssion"></param>
        /// <returns></returns>
        public static T GetEntity<T>(object sourceEntity, string experssion) where T : new()
        {
            // A VALRELIOEntity source is read through its name-based Get. Any other source is read
            // by reflection.
            try
            {
                bool isRtentity=false;
                if (sourceEntity is VALRELIOEntity)
                {
                    isRtentity = true;
                }
                T tEntity = new T();//创建目标实体类
                Hashtable propertyNames = getExprList(experssion);//获取表达式中属性列表
                foreach (string obj in propertyNames.Keys) //根据表达式属性名对类属性赋值
                {
                    object soureceObj=null;
                    if (isRtentity)
                    {
                      soureceObj = ((VALRELIOEntity)sourceEntity).Get(obj.ToString());

                    }
                    else
                    {
                       soureceObj= sourceEntity.GetType().GetProperty(obj).GetValue(sourceEntity, null);
                    }
                 //AuthResEntity不继承直接类型赋值   
                    if(tEntity.GetType().GetProperty(propertyNames[obj].ToString()).PropertyType.IsAssignableFrom(sourceEntity.GetType().GetProperty(obj).PropertyType))
                    {
                        tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, soureceObj, null);
                    }
                    else
                    {
                       var culturename= MultilingualField.CurrentCulture.Name;
                        if (sourceEntity.GetType().GetProperty(obj).PropertyType == typeof(MultilingualString))
                        {
                            var mtl = (MultilingualString) soureceObj;
                            // A MultilingualString is reduced to its text for the current culture.
                            // A null value stays null.
                            tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, mtl == null ? null : mtl.Get(culturename), null);
                        }
                        else
                        {
                            if (soureceObj != null)
                            {
                                // Any other mismatch is written as a string, so the target
                                // property must take a string, or the assignment throws and
                                // becomes the mapping error. For example, a long 42 becomes "42".
                                tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, soureceObj.ToString(), null);
                            }
                            else
                            {
                                tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, null, null);
                            }
                        }
                    }
                }
                return tEntity;
            }
            catch
            {
                throw new AuthAdapterException(AuthAdapterException.ADAPTER_ENTITY_MAP_ERROR);
            }
        }
        
        /// <summary>
        /// 实体由DataRow转换到AuthResEntity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <param name="experssion"></param>
        /// <returns></returns>
        public static T GetEntity<T>(DataRow row, string experssion) where T : VALRELIO.Auth.Core.Adapter.AuthResEntity, new()
        {
            // Keys are read as column names. A DBNull cell becomes null. A missing column or a bad
            // target property throws with no wrapping.
            T tEntity = new T();//创建目标实体类
            Hashtable propertyNames = getExprList(experssion);//获取表达式中属性列表
            foreach (object obj in propertyNames.Keys) //根据表达式属性名对类属性赋值
            {
                tEntity.GetType().GetProperty(propertyNames[obj].ToString()).SetValue(tEntity, row.IsNull(obj.ToString()) ? null : row[obj.ToString()], null);
            }
            return tEntity;
        }

        #region Private Methods
        /// <summary>
        /// 获取表达式中的属性列表
        /// 属性名作为KEY,属性值可能是实体的类名也可能是父类名，存储要改造后的新属性
        /// </summary>
        /// <param name="experssion"></param>
        /// <returns></returns>
        private static Hashtable getExprList(string experssion)
        {
            // "Id:Id;Code:Code" gives {Id→Id, Code→Code}. An empty segment, including one left by
            // a trailing ';', and a pair with no colon or a blank side each throw. With "A:B:C",
            // the C is ignored. Names are only checked for being blank and are not trimmed, so
            // "Id: Id" gives the target " Id", which reflection will not find. A repeated source
            // name makes Hashtable.Add throw.
            Hashtable propertyNames = new Hashtable();
            string[] list = experssion.Split(';');
            string[] array;
            foreach (var obj in list)
            {
                if (!obj.Trim().Equals("") && obj.IndexOf(":") >= 0)
                {
                    array = obj.Split(':');
                    if (!array[0].Trim().Equals("") && !array[1].Trim().Equals(""))
                    {
                        propertyNames.Add(array[0], array[1]);
                    }
                    else
                    {
                        throw new AuthAdapterException(AuthAdapterException.ADAPTER_ENTITY_MAP_ERROR);
                    }
                }
                else
                {
                    throw new AuthAdapterException(AuthAdapterException.ADAPTER_ENTITY_MAP_ERROR);
                }
            }
            return propertyNames;
        }
        #endregion
    }
}
