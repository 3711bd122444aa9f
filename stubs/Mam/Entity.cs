// Stand-in for the media asset server client library's entities (Mam.Entity): materials, catalogue nodes, patterns, audit data.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Mam.Entity
{
	public class MamEventArgs<T> : EventArgs
	{
		public MamEventArgs(T data)
		{
			Data = data;
		}

		public T Data { get; set; }
	}

	public enum MaterialState { WaitCatalog, CatalogIng, WaitAddPropAudit, AddPropAuditIng, WaitEdit, EditIng, WaitEditPropAudit, EditPropAuditIng, Published }

	public enum ActionNodeType { Catalog, AddPropAudit, Edit, EditPropAudit, Publish }

	[Flags]
	public enum UserRights { None = 0, Read = 1, Update = 2, Audit = 4 }

	public enum WorkState { Finished, Failed }

	public class Material
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public MaterialState State { get; set; }
		public int FolderId { get; set; }
		public int PatternId { get; set; }
		public double MediaLen { get; set; }
		public MaterialType Type { get; set; }
		public string SourceFile { get; set; }
	}

	public class MamCatalogNode
	{
		public int Id { get; set; }
		public int MatId { get; set; }
		public int ParentId { get; set; }
		public string Name { get; set; }
		public int Level { get; set; }
		public double InPoint { get; set; }
		public double OutPoint { get; set; }
	}

	public class MamKeyFrame
	{
		public int Id { get; set; }
		public int MatId { get; set; }
		public int CataNodeId { get; set; }
		public double Position { get; set; }
		public string Name { get; set; }
		public Image Image { get; set; }
	}

	public class MamPattern
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public MamWorkflow Workflow { get; set; } = new MamWorkflow();
		public string ProgramLayerEntityName { get; set; }
		public string SequenceLayerEntityName { get; set; }
		public string SceneLayerEntityName { get; set; }
		public string ShotLayerEntityName { get; set; }

		public string GetEntityNameOfLevel(int lv)
		{
			switch (lv)
			{
				case 0: return ProgramLayerEntityName;
				case 1: return SequenceLayerEntityName;
				case 2: return SceneLayerEntityName;
				case 3: return ShotLayerEntityName;
				default: return null;
			}
		}
	}

	public class MamWorkflow
	{
		public List<IActionNode> Nodes { get; set; } = new List<IActionNode>();
	}

	public interface IActionNode
	{
		ActionNodeType NodeType { get; }
		MaterialState WaitState { get; }
		MaterialState WorkingState { get; }
		MamAuditExt AuditExt { get; }
	}

	public class ActionNode : IActionNode
	{
		public ActionNodeType NodeType { get; set; }
		public MaterialState WaitState { get; set; }
		public MaterialState WorkingState { get; set; }
		public MamAuditExt AuditExt { get; set; }
	}

	public class MamAuditExt
	{
		public bool AuditorCanUpdate { get; set; }
		public List<ActionNodeType> UnpassBranch { get; set; } = new List<ActionNodeType>();
	}

	public class MamAuditCataMarker
	{
		public int NodeId { get; set; }
		public string FieldName { get; set; }
		public string Msg { get; set; }
	}

	public class MamAuditResult
	{
		public int Id { get; set; }
		public int MatId { get; set; }
		public bool Pass { get; set; }
		public string Msg { get; set; }
		public DateTime Time { get; set; }
		public IEnumerable<MamAuditCataMarker> CataMarkers { get; set; }
	}

	// Catalogue data of each level, named by a pattern's *LayerEntityName.
	public class ProgramEntity
	{
		public string Title { get; set; }
		public string Director { get; set; }
		public int Year { get; set; }
		public DateTime AirDate { get; set; }
	}

	public class SequenceEntity
	{
		public string Title { get; set; }
		public string Summary { get; set; }
		public int Order { get; set; }
	}

	public class SceneEntity
	{
		public string Title { get; set; }
		public string Location { get; set; }
		public double Duration { get; set; }
	}

	public class ShotEntity
	{
		public string Title { get; set; }
		public string Camera { get; set; }
		public double Length { get; set; }
	}
}
