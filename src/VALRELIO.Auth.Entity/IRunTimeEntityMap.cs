/*
 * Internal name-keyed entity that also carries a map expression and resolves a runtime entity from
 * an assembly.
 */
using System.Reflection;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Entity
{
    internal interface IRunTimeEntityMap : IAuthSimpleEntity
    {
        string MapExpr { get; }

        VALRELIOEntity GetRuntimeEntity(Assembly assembly);
    }
}
