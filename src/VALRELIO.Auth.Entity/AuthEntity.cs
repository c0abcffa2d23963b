using System;
using System.Reflection;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Common;
using VALRELIO.Auth.Core;

namespace VALRELIO.Auth.Entity
{
    /// <summary>
    /// 权限实体对象
    /// </summary>
    [Serializable]
    public abstract class AuthEntity:IRunTimeEntityMap,IAuthSimpleEntity,IAuthEntity
    {
        /// <summary>
        /// 运行时的程序集名称
        /// </summary>
        protected abstract string runtimeEntityAssemblyName { get;}
        /// <summary>
        /// 运行时类型的名称
        /// </summary>
        protected abstract string runtimeEntityTypeFullName { get; }
        /// <summary>
        /// 权限实体到运行时实体的映射表达式
        /// </summary>
        internal abstract string MapExpr { get; }
        /// <summary>
        /// 根据属性名获取属性值
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        internal abstract object Get(string propertyName);
        /// <summary>
        /// 根据属性名设置属性值
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="obj"></param>
        internal abstract void Set(string propertyName, object obj);
        /// <summary>
        /// 序列化对象
        /// </summary>
        /// <returns></returns>
        public abstract string Serialize();
        /// <summary>
        /// 反序列实体
        /// </summary>
        /// <param name="str"></param>
        public abstract void Deserialize(string str);
        
        /// <summary>
        /// 获取一个运行时对象
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public VALRELIOEntity GetRuntimeEntity(Assembly assembly)
        { 
            // Builds the runtime entity from runtimeEntityTypeFullName, with this object as the
            // source and MapExpr as the property mapping.
            return EntityMapper.GetRuntimeEntity(assembly, this.runtimeEntityTypeFullName,
                this, this.MapExpr);
        }
        /// <summary>
        /// 权限实体到运行时实体的映射表达式
        /// </summary>
        string IRunTimeEntityMap.MapExpr
        {
            // The explicit interface members forward to the internal abstract ones. Other
            // assemblies can reach them only through the interfaces.
            get { return this.MapExpr; }
        }

        /// <summary>
        /// 根据属性名获取属性值
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        object IAuthSimpleEntity.Get(string propertyName)
        {
            return this.Get(propertyName);
        }
        /// <summary>
        /// 根据属性名设置属性值
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="obj"></param>
        void IAuthSimpleEntity.Set(string propertyName, object obj)
        {
            this.Set(propertyName, obj);
        }

    }
}
