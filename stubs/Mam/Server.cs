// Stand-in for the media asset server client library's managers (Mam.Server), served by an in-memory server.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Mam.Entity;
using Mam.EntityTransfer;

namespace Mam.Server
{
	public interface IMaterialManager
	{
		Material GetMaterial(int id);
		IList<Material> GetMaterials();
		KeyValuePair<string, string> GetMaterialStreamUrl(int matId);
	}

	public interface IUserManager
	{
		bool Has(int folderId, UserRights right);
	}

	public interface ICatalogManager
	{
		void StartCatalog(int matId);
		void FinishCatalog(int matId, WorkState st);
		ICollection<KeyValuePair<MamCatalogNode, object>> GetAllNodes(int matId);
		KeyValuePair<MamCatalogNode, object> AddNode(MamCatalogNode node);
		int DelNode(int nodeId);
		void UpdateNode(MamCatalogNode node);
		void UpdateNodeEntityData(int nodeId, object data);
		ICollection<MamKeyFrame> GetNodeKeyFrames(int nodeId);
		MamKeyFrame AddKeyFrame(MamKeyFrame kf);
		bool DelKeyFrame(int id);
		void UpdateKeyFrame(MamKeyFrame kf);
	}

	public interface IAuditManager
	{
		void StartCatalogAudit(int matId);
		void CancelCatalogAudit(int matId);
		void CatalogAuditPass(int matId, string msg, IEnumerable<MamAuditCataMarker> markers);
		void CatalogAuditUnpass(int matId, string msg, ActionNodeType nodeType, IEnumerable<MamAuditCataMarker> markers);
		IList<MamAuditResult> GetAuditResults(int matId);
	}

	public interface IEntityManager
	{
		IEntityLayout GetDefaultEntityLayout(string typeName);
	}

	public class ServerHandle
	{
		public IMaterialManager MaterialManager { get; set; }
		public IUserManager UserManager { get; set; }
		public ICatalogManager CatalogManager { get; set; }
		public IAuditManager AuditManager { get; set; }
		public IEntityManager EntityManager { get; set; }
	}

	// Keeps everything in memory and hands out copies, as a remote server would.
	public class MemoryServer : IMaterialManager, IUserManager, ICatalogManager, IAuditManager, IEntityManager
	{
		static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly Dictionary<int, MamPattern> _patterns = new Dictionary<int, MamPattern>();
		readonly SortedDictionary<int, Material> _mats = new SortedDictionary<int, Material>();
		readonly Dictionary<int, UserRights> _rights = new Dictionary<int, UserRights>();
		readonly Dictionary<int, string> _urls = new Dictionary<int, string>();
		readonly HashSet<int> _locked = new HashSet<int>();
		readonly SortedDictionary<int, MamCatalogNode> _nodes = new SortedDictionary<int, MamCatalogNode>();
		readonly Dictionary<int, object> _data = new Dictionary<int, object>();
		readonly SortedDictionary<int, MamKeyFrame> _frames = new SortedDictionary<int, MamKeyFrame>();
		readonly List<MamAuditResult> _results = new List<MamAuditResult>();
		int _patternId, _matId, _nodeId, _frameId, _resultId;

		public MemoryServer()
		{
			Handle = new ServerHandle { MaterialManager = this, UserManager = this, CatalogManager = this, AuditManager = this, EntityManager = this };
		}

		public ServerHandle Handle { get; }

		static T Copy<T>(T o) where T : class
		{
			return o == null ? null : (T)Clone.Invoke(o, null);
		}

		static MamKeyFrame CopyFrame(MamKeyFrame kf)
		{
			MamKeyFrame c = Copy(kf);
			c.Image = (Image)kf.Image?.Clone();
			return c;
		}

		static MamAuditResult CopyResult(MamAuditResult r)
		{
			MamAuditResult c = Copy(r);
			c.CataMarkers = r.CataMarkers.Select(Copy).ToList();
			return c;
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null)
					return t;
			}
			throw new InvalidOperationException("Unknown entity class " + name);
		}

		public MamPattern AddPattern(MamPattern p)
		{
			if (p.Id == 0)
				p.Id = ++_patternId;
			_patterns[p.Id] = p;
			return p;
		}

		public MamPattern GetPattern(int id)
		{
			MamPattern p;
			_patterns.TryGetValue(id, out p);
			return p;
		}

		public Material AddMaterial(Material m)
		{
			m.Id = ++_matId;
			_mats[m.Id] = Copy(m);
			return m;
		}

		public void Grant(int folderId, UserRights rights)
		{
			_rights[folderId] = rights;
		}

		public void SetStreamUrl(int matId, string url)
		{
			_urls[matId] = url;
		}

		public bool IsLocked(int matId)
		{
			return _locked.Contains(matId);
		}

		public MamAuditResult AddAuditResult(int matId, bool pass, string msg, IEnumerable<MamAuditCataMarker> markers)
		{
			MamAuditResult r = new MamAuditResult { Id = ++_resultId, MatId = matId, Pass = pass, Msg = msg, Time = DateTime.Now,
				CataMarkers = (markers ?? new MamAuditCataMarker[0]).Select(Copy).ToList() };
			_results.Add(r);
			return CopyResult(r);
		}

		// IMaterialManager

		public Material GetMaterial(int id)
		{
			Material m;
			_mats.TryGetValue(id, out m);
			return Copy(m);
		}

		public IList<Material> GetMaterials()
		{
			return _mats.Values.Select(Copy).ToList();
		}

		public KeyValuePair<string, string> GetMaterialStreamUrl(int matId)
		{
			string url;
			_urls.TryGetValue(matId, out url);
			return new KeyValuePair<string, string>(url ?? "", _mats[matId].SourceFile ?? "");
		}

		// IUserManager

		public bool Has(int folderId, UserRights right)
		{
			UserRights r;
			return _rights.TryGetValue(folderId, out r) && (r & right) == right;
		}

		// Workflow. States come in wait/working pairs: pair p is (2p, 2p+1), the states of ActionNodeType p.

		void Start(int matId, ActionNodeType a, ActionNodeType b)
		{
			Material m = _mats[matId];
			int pair = (int)m.State / 2;
			if (_locked.Contains(matId) || (pair != (int)a && pair != (int)b))
				throw new InvalidOperationException("Material " + matId + " is locked or in state " + m.State);
			m.State = (MaterialState)(pair * 2 + 1);
			_locked.Add(matId);
		}

		List<IActionNode> Flow(Material m)
		{
			return _patterns[m.PatternId].Workflow.Nodes;
		}

		// Moves the material to the wait state of the workflow node after the one it is in.
		void MoveOn(Material m)
		{
			List<IActionNode> nodes = Flow(m);
			int i = nodes.FindIndex(n => n.WaitState == m.State || n.WorkingState == m.State);
			m.State = i >= 0 && i + 1 < nodes.Count ? nodes[i + 1].WaitState : MaterialState.Published;
		}

		public void StartCatalog(int matId)
		{
			Start(matId, ActionNodeType.Catalog, ActionNodeType.Edit);
		}

		public void FinishCatalog(int matId, WorkState st)
		{
			if (st == WorkState.Finished)
				MoveOn(_mats[matId]);
			_locked.Remove(matId);
		}

		public void StartCatalogAudit(int matId)
		{
			Start(matId, ActionNodeType.AddPropAudit, ActionNodeType.EditPropAudit);
		}

		public void CancelCatalogAudit(int matId)
		{
			_locked.Remove(matId);
		}

		public void CatalogAuditPass(int matId, string msg, IEnumerable<MamAuditCataMarker> markers)
		{
			AddAuditResult(matId, true, msg, markers);
			MoveOn(_mats[matId]);
			_locked.Remove(matId);
		}

		public void CatalogAuditUnpass(int matId, string msg, ActionNodeType nodeType, IEnumerable<MamAuditCataMarker> markers)
		{
			AddAuditResult(matId, false, msg, markers);
			Material m = _mats[matId];
			m.State = Flow(m).First(n => n.NodeType == nodeType).WaitState;
			_locked.Remove(matId);
		}

		public IList<MamAuditResult> GetAuditResults(int matId)
		{
			return _results.Where(r => r.MatId == matId).Select(CopyResult).ToList();
		}

		// ICatalogManager

		public ICollection<KeyValuePair<MamCatalogNode, object>> GetAllNodes(int matId)
		{
			// Ids grow, and a parent exists before its child, so id order puts parents first.
			return _nodes.Values.Where(n => n.MatId == matId)
				.Select(n => new KeyValuePair<MamCatalogNode, object>(Copy(n), Copy(_data[n.Id]))).ToList();
		}

		public KeyValuePair<MamCatalogNode, object> AddNode(MamCatalogNode node)
		{
			Material m = _mats[node.MatId];
			object data = Activator.CreateInstance(FindType(_patterns[m.PatternId].GetEntityNameOfLevel(node.Level) ?? ""));
			node = Copy(node);
			node.Id = ++_nodeId;
			_nodes[node.Id] = node;
			_data[node.Id] = data;
			return new KeyValuePair<MamCatalogNode, object>(Copy(node), Copy(data));
		}

		public int DelNode(int nodeId)
		{
			int parent = _nodes[nodeId].ParentId;
			List<int> gone = new List<int> { nodeId };
			for (int i = 0; i < gone.Count; i++)
				gone.AddRange(_nodes.Values.Where(n => n.ParentId == gone[i]).Select(n => n.Id).ToList());
			foreach (int id in gone)
			{
				_nodes.Remove(id);
				_data.Remove(id);
			}
			foreach (MamKeyFrame kf in _frames.Values.Where(k => gone.Contains(k.CataNodeId)).ToList())
				_frames.Remove(kf.Id);
			return parent;
		}

		public void UpdateNode(MamCatalogNode node)
		{
			_nodes[node.Id] = Copy(node);
		}

		public void UpdateNodeEntityData(int nodeId, object data)
		{
			_data[nodeId] = Copy(data);
		}

		public ICollection<MamKeyFrame> GetNodeKeyFrames(int nodeId)
		{
			return _frames.Values.Where(k => k.CataNodeId == nodeId).Select(CopyFrame).ToList();
		}

		public MamKeyFrame AddKeyFrame(MamKeyFrame kf)
		{
			kf = CopyFrame(kf);
			kf.Id = ++_frameId;
			_frames[kf.Id] = kf;
			return CopyFrame(kf);
		}

		public bool DelKeyFrame(int id)
		{
			return _frames.Remove(id);
		}

		public void UpdateKeyFrame(MamKeyFrame kf)
		{
			_frames[kf.Id] = CopyFrame(kf);
		}

		// IEntityManager

		public IEntityLayout GetDefaultEntityLayout(string typeName)
		{
			EntityLayout l = new EntityLayout(typeName);
			foreach (PropertyInfo p in FindType(typeName).GetProperties())
				if (p.CanRead && p.CanWrite)
					l.Add(p.Name, p.Name);
			return l;
		}
	}
}
