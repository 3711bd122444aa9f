// Stand-in for the shell's server entrance, pattern locator and batch catalogue import services (MamClient2.Infrastructure.Interface).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using ExcelDataReader;
using Mam.Entity;
using Mam.Server;

namespace MamClient2.Infrastructure.Interface
{
	public interface IClientEntrance
	{
		ServerHandle ServerHandle { get; }
	}

	public class ClientEntrance : IClientEntrance
	{
		public ClientEntrance(ServerHandle h)
		{
			ServerHandle = h;
		}

		public ServerHandle ServerHandle { get; }
	}

	public interface IPatternLocator
	{
		MamPattern GetPattern(int patternId);
	}

	public class PatternLocator : IPatternLocator
	{
		readonly MemoryServer _server;

		public PatternLocator(MemoryServer s)
		{
			_server = s;
		}

		public MamPattern GetPattern(int patternId)
		{
			return _server.GetPattern(patternId);
		}
	}

	public interface IBatchCatalogImportFile
	{
		int RowCount { get; }
		List<string> GetRow(int i);
	}

	public interface IBatchCatalogImportFileService
	{
		IBatchCatalogImportFile Open(string fileName);
	}

	// Reads every row of the first sheet of an .xls file as strings.
	public class BatchCatalogImportFileService : IBatchCatalogImportFileService
	{
		public IBatchCatalogImportFile Open(string fileName)
		{
			Rows rows = new Rows();
			using (FileStream s = File.OpenRead(fileName))
			using (IExcelDataReader r = ExcelReaderFactory.CreateReader(s))
			{
				while (r.Read())
				{
					List<string> row = new List<string>();
					for (int i = 0; i < r.FieldCount; i++)
						row.Add(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
					rows.Add(row);
				}
			}
			return rows;
		}

		class Rows : List<List<string>>, IBatchCatalogImportFile
		{
			public int RowCount => Count;

			public List<string> GetRow(int i)
			{
				return this[i];
			}
		}
	}

	public interface IBatchCatalogService
	{
		void SetColumnNames(List<string> names);
		bool Import(List<string> row, out int matId, out string errMsg);
	}

	// Imports one row as a catalogue node: MatId, Name, Level (0-3), optional InPoint, OutPoint, ParentId;
	// every other column is a property of the level's entity class.
	public class BatchCatalogService : IBatchCatalogService
	{
		static readonly string[] NodeColumns = { "MatId", "Name", "Level", "InPoint", "OutPoint", "ParentId" };
		readonly ServerHandle _h;
		List<string> _cols = new List<string>();

		public BatchCatalogService(ServerHandle h)
		{
			_h = h;
		}

		public void SetColumnNames(List<string> names)
		{
			_cols = names.ConvertAll(n => (n ?? "").Trim());
		}

		public bool Import(List<string> row, out int matId, out string errMsg)
		{
			matId = 0;
			errMsg = "";
			try
			{
				int id = (int)Cell(row, "MatId", typeof(int), true);
				if (_h.MaterialManager.GetMaterial(id) == null)
					throw new ArgumentException("Unknown material " + id);
				matId = id;
				MamCatalogNode node = new MamCatalogNode
				{
					MatId = id,
					Name = (string)Cell(row, "Name", typeof(string), true),
					Level = (int)Cell(row, "Level", typeof(int), true),
					InPoint = (double)(Cell(row, "InPoint", typeof(double), false) ?? 0.0),
					OutPoint = (double)(Cell(row, "OutPoint", typeof(double), false) ?? 0.0),
					ParentId = (int)(Cell(row, "ParentId", typeof(int), false) ?? 0)
				};
				if (node.Level < 0 || node.Level > 3)
					throw new ArgumentException("Level must be 0-3");
				ICatalogManager cat = _h.CatalogManager;
				KeyValuePair<MamCatalogNode, object> added = cat.AddNode(node);
				try
				{
					object data = added.Value;
					foreach (string c in _cols)
					{
						if (Array.IndexOf(NodeColumns, c) >= 0)
							continue;
						PropertyInfo p = data.GetType().GetProperty(c);
						if (p == null || !p.CanWrite)
							throw new ArgumentException("Unknown column " + c);
						object v = Cell(row, c, p.PropertyType, false);
						if (v != null)
							p.SetValue(data, v);
					}
					cat.UpdateNodeEntityData(added.Key.Id, data);
				}
				catch
				{
					cat.DelNode(added.Key.Id);
					throw;
				}
				return true;
			}
			catch (Exception e)
			{
				errMsg = e.Message;
				return false;
			}
		}

		// The cell of the named column converted to t; null when empty and not required.
		object Cell(List<string> row, string col, Type t, bool required)
		{
			int i = _cols.IndexOf(col);
			string s = i >= 0 && i < row.Count ? row[i] : null;
			if (string.IsNullOrEmpty(s))
			{
				if (required)
					throw new ArgumentException("Missing " + col);
				return null;
			}
			try
			{
				return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new FormatException(col + ": " + e.Message);
			}
		}
	}
}
