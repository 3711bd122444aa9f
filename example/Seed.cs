/*
 * Builds a MemoryServer for the example shell. It holds a News pattern whose workflow has catalog,
 * property-audit and publish steps, and grants read, update and audit rights on one folder. Five
 * materials share one 20-second clip, and four of them get a three-node tree. Documentary also
 * gets a key frame and a rejected audit result. MakeVideo runs first to give Create the clip path.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Jillzhang.VideoCapture;
using Mam;
using Mam.Entity;
using Mam.Server;

namespace MamClient2.Example
{
	/// <summary>
	/// Seeds the in-memory server: one pattern with its workflow, materials in cataloguing, in audit
	/// and with an earlier audit result, nodes with data, and a short video made by ffmpeg.
	/// </summary>
	public static class Seed
	{
		/// <summary>
		/// Every seeded material is put in this folder, and the rights are granted on it.
		/// </summary>
		public const int Folder = 1;

		public static string MakeVideo(string dir)
		{
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "clip.mp4");
			// An existing clip is reused; ffmpeg runs only when the file is missing.
			if (!File.Exists(file))
			{
				// The test source gives 20 seconds at 320x240 and 25 fps, matching MediaLen 20 and
				// the node out points.
				Process p = Process.Start(new ProcessStartInfo("ffmpeg",
					"-loglevel error -y -f lavfi -i testsrc=duration=20:size=320x240:rate=25 -pix_fmt yuv420p \"" + file + "\"")
					{ UseShellExecute = false });
				p.WaitForExit();
			}
			return file;
		}

		public static MemoryServer Create(string video)
		{
			MemoryServer s = new MemoryServer();
			MamPattern p = new MamPattern();
			p.Name = "News";
			p.ProgramLayerEntityName = typeof(ProgramEntity).FullName;
			p.SequenceLayerEntityName = typeof(SequenceEntity).FullName;
			p.SceneLayerEntityName = typeof(SceneEntity).FullName;
			p.ShotLayerEntityName = typeof(ShotEntity).FullName;
			p.Workflow = new MamWorkflow();
			p.Workflow.Nodes.Add(Node(ActionNodeType.Catalog, MaterialState.CatalogIng, MaterialState.CatalogIng, null));
			// Auditors may edit during property audit, and the rejection branch lists the Catalog
			// step alone.
			p.Workflow.Nodes.Add(Node(ActionNodeType.AddPropAudit, MaterialState.AddPropAuditIng, MaterialState.AddPropAuditIng,
				new MamAuditExt { AuditorCanUpdate = true, UnpassBranch = new List<ActionNodeType> { ActionNodeType.Catalog } }));
			p.Workflow.Nodes.Add(Node(ActionNodeType.Publish, MaterialState.Published, MaterialState.Published, null));
			// The pattern the server returns is kept, so p.Id is the id the materials refer to.
			p = s.AddPattern(p);
			s.Grant(Folder, UserRights.Read | UserRights.Update | UserRights.Audit);

			Material news = Mat(s, p, "Evening news", MaterialState.CatalogIng, video);
			Mat(s, p, "Sports", MaterialState.CatalogIng, video);
			Material weather = Mat(s, p, "Weather", MaterialState.AddPropAuditIng, video);
			Material docu = Mat(s, p, "Documentary", MaterialState.CatalogIng, video);
			// Points at missing.mp4 next to the clip, a file MakeVideo never writes.
			Material broken = Mat(s, p, "Broken media", MaterialState.CatalogIng, Path.Combine(Path.GetDirectoryName(video), "missing.mp4"));

			// Sports is left out and starts with no nodes. Each of the others gets a top node from
			// 0 to 20 s, with children Opening (0 to 8 s) and Main part (8 to 20 s).
			foreach (Material m in new[] { news, weather, docu, broken })
			{
				int top = AddNode(s, m.Id, 0, m.Name, 0, 0, 20);
				AddNode(s, m.Id, top, "Opening", 1, 0, 8);
				AddNode(s, m.Id, top, "Main part", 1, 8, 20);
			}
			foreach (var n in s.GetAllNodes(docu.Id))
			{
				// Only Documentary's top node gets the key frame, grabbed at 2 s, and the rejected
				// result that marks its Title field.
				if (n.Key.ParentId == 0)
				{
					s.AddKeyFrame(new MamKeyFrame
					{
						MatId = docu.Id, CataNodeId = n.Key.Id, Position = 2, Name = "Test card",
						Image = FrameGrabber.GetFrameFromVideo(video, 2)
					});
					s.AddAuditResult(docu.Id, false, "Title is wrong", new[]
					{
						new MamAuditCataMarker { NodeId = n.Key.Id, FieldName = "Title", Msg = "Spelling" }
					});
				}
			}
			return s;
		}

		static IActionNode Node(ActionNodeType type, MaterialState wait, MaterialState working, MamAuditExt ext)
		{
			return new ActionNode { NodeType = type, WaitState = wait, WorkingState = working, AuditExt = ext };
		}

		static Material Mat(MemoryServer s, MamPattern p, string name, MaterialState state, string file)
		{
			return s.AddMaterial(new Material
			{
				Name = name, State = state, FolderId = Folder, PatternId = p.Id,
				MediaLen = 20, Type = MaterialType.Video, SourceFile = file
			});
		}

		static int AddNode(MemoryServer s, int matId, int parentId, string name, int level, double inPoint, double outPoint)
		{
			var n = s.AddNode(new MamCatalogNode
			{
				MatId = matId, ParentId = parentId, Name = name, Level = level, InPoint = inPoint, OutPoint = outPoint
			});
			// The entity data's type is inspected at run time, and only one with a Title property
			// is filled and saved back; for example, "Opening" gets "Opening title".
			var title = n.Value.GetType().GetProperty("Title");
			if (title != null)
			{
				title.SetValue(n.Value, name + " title");
				s.UpdateNodeEntityData(n.Key.Id, n.Value);
			}
			return n.Key.Id;
		}
	}
}
