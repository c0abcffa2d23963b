/*
 * Delegate types that match adapter operations: a config change notice, metadata retrieval, root
 * and child resource loading, and property info lookup. Adapter operations can then be passed
 * around as callbacks.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    public delegate void AdapterConfigChange(Dictionary<string, AdapterCfgInfo> ChangeConfigList);

    public delegate AuthMetaData GetAuthMetaData();

    public delegate List<AuthResEntity> GetChildResources(string typeName, string parentID, int level);

    public delegate IGTPPropertyInfoCollection GetMetaChildInfos(string parentId);

    public delegate IGTPPropertyInfoCollection GetMetaInfos();

    public delegate List<AuthResEntity> GetRootResource();
}
