/*
 * Reads tree-shaped entities, either the root level or the children under a full code, and maps
 * them into AuthResEntity items carrying ID, Name, ParentID and IsLeaf. A configured root or child
 * method is used only when the runtime service is not an ITreeService. Otherwise the service's own
 * tree queries run. The mapping expression is built lazily from the meta configuration and cached
 * in _mapperExpr, and GetAuthResList with property names can override parts of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service.Tree;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Core.RuntimeService
{
	internal class TreeService : ServiceBase
	{
		/// <summary>
		/// The root query asks for level 1.
		/// </summary>
		private const int rootlevel = 1;
		
		private const string ParenIDKey = "ParentID";
		private const string LeafKey = "IsLeaf";

		private string _mapperExpr;

		/// <summary>
		/// Seeded from TreeMethodConfigInfo and possibly replaced later by GetAuthResList, so the
		/// values persist across calls on this instance.
		/// </summary>
		private string ParentIdPropertyName;
		private string IsLeafPropertyName;
		internal TreeService(MeataConfigPropertyInfos metaConfig) : base(metaConfig)
		{
			if (_metaConfig.MetaCfgInfo.TreeMethodConfigInfo != null)
			{
				ParentIdPropertyName = _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.ParentIdPropertyName;
				IsLeafPropertyName = _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.IsLeafPropertyName;
			}
		}

		internal IList GetRootEntityList()
		{
			try
			{
				IList resultlist = null;
				// When the service implements ITreeService, its QueryFromRoot wins even if a root
				// method is configured.
				if (_metaConfig.MetaCfgInfo.TreeMethodConfigInfo != null && _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.RootMethodConfig != null && !(runtimeService is ITreeService))
				{
					resultlist = Excute(_metaConfig.MetaCfgInfo.TreeMethodConfigInfo.RootMethodConfig, new Criteria());
				}
				else
				{
					//默认1级为树的根节点
					resultlist = ((ITreeService)runtimeService).QueryFromRoot(rootlevel,null);
				}
				return resultlist;
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}

		internal IList GetChildEntityList(int level, string fullCode)
		{
			try
			{
			IList resultlist = null;
			if (_metaConfig.MetaCfgInfo.TreeMethodConfigInfo != null && _metaConfig.MetaCfgInfo.TreeMethodConfigInfo.ChildMethodConfig != null && !(runtimeService is ITreeService))
			{
				resultlist = Excute(_metaConfig.MetaCfgInfo.TreeMethodConfigInfo.ChildMethodConfig, new Criteria());
			}
			else
			{
				
				// The full code and level are passed to the tree service to select the nodes under
				// that code.
				resultlist = ((ITreeService)runtimeService).QueryNodeByFilter(fullCode,level, null);
			}
			return resultlist;
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal List<AuthResEntity> GetRootList()
		{
			try
			{
			return GetAuthResList(GetRootEntityList(), mapExpr);
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		internal List<AuthResEntity> GetChildList(int level, string fullCode)
		{
			try
			{
				return GetAuthResList(GetChildEntityList(level, fullCode), mapExpr);
			}
			catch
			{
				throw new RuntimeServiceException(RuntimeServiceException.RUNTIMESERVICE_CAN_NOT_GET_DATA);
			}
		}
		/// <summary>
		/// Only non-empty names replace the stored ones. Clearing _mapperExpr forces mapExpr to
		/// rebuild with them on this and later calls.
		/// </summary>
		internal List<AuthResEntity> GetAuthResList(IList list, string parentIdPropertyName, string isLeafPropertyName)
		{
			if (!String.IsNullOrEmpty(parentIdPropertyName))
			{
				ParentIdPropertyName = parentIdPropertyName;
			}
			if (!String.IsNullOrEmpty(isLeafPropertyName))
			{
				IsLeafPropertyName = isLeafPropertyName;
			}
			_mapperExpr = null;
			return GetAuthResList(list, mapExpr);
		}
		internal List<AuthResEntity> GetAuthResList(IList list)
		{
			return GetAuthResList(list, mapExpr);
		}
		/// <summary>
		/// For example, key "Code", name "Title", parent "PCode" and leaf "Leaf" give
		/// "Code:ID;Title:Name;PCode:ParentID;Leaf:IsLeaf".
		/// </summary>
		protected string mapExpr
		{
			get
			{
				if (String.IsNullOrEmpty(_mapperExpr))
				{
					_mapperExpr = _metaConfig.MetaCfgInfo.KeyPropertyName + ":" + IDKey;


					if (!String.IsNullOrEmpty(_metaConfig.MetaCfgInfo.NamePropertyName))
					{
						_mapperExpr = _mapperExpr + ";" + _metaConfig.MetaCfgInfo.NamePropertyName + ":" + NameKey;
					}
					// Parent and leaf pairs are added only when tree configuration exists, even if
					// names were set through GetAuthResList.
					if (_metaConfig.MetaCfgInfo.TreeMethodConfigInfo != null)
					{

						if (!String.IsNullOrEmpty(ParentIdPropertyName))
						{
							_mapperExpr = _mapperExpr + ";" + ParentIdPropertyName + ":" + ParenIDKey;
						}
						if (!String.IsNullOrEmpty(IsLeafPropertyName))
						{
							_mapperExpr = _mapperExpr + ";" + IsLeafPropertyName + ":" + LeafKey;
						}
					}
				}
				return _mapperExpr;
			}
		}
	}
}
