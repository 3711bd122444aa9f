// Stand-in for the server library's entity transfer API: entity descriptions, layouts, data panels and mark labels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mam.EntityTransfer
{
	public interface IEntityDesc
	{
		Type EntityType { get; }
		IList<PropertyInfo> Fields { get; }
	}

	public interface IEntityLayout
	{
		string TypeName { get; }
		IList<string> FieldNames { get; }
		string GetCaption(string fieldName);
	}

	public class EntityLayout : IEntityLayout
	{
		readonly List<string> _names = new List<string>();
		readonly Dictionary<string, string> _captions = new Dictionary<string, string>();

		public EntityLayout(string typeName)
		{
			TypeName = typeName;
		}

		public string TypeName { get; }
		public IList<string> FieldNames => _names;

		public void Add(string fieldName, string caption)
		{
			if (!_captions.ContainsKey(fieldName))
				_names.Add(fieldName);
			_captions[fieldName] = caption;
		}

		public string GetCaption(string fieldName)
		{
			return _captions.TryGetValue(fieldName, out var c) && !string.IsNullOrEmpty(c) ? c : fieldName;
		}
	}

	public interface IEntityDataPanel
	{
		void Draw(IEntityDesc desc, IEntityLayout layout);
		void SetData(object data);
		bool GetData(object data, out string err);
		bool IsModified { get; }
		event EventHandler DataModified;
		void ClearModifyFlag();
		bool ReadyOnly { get; set; }
	}

	public interface IMarkLabel
	{
		string FieldName { get; }
		bool Selected { get; set; }
		bool Marked { get; set; }
		string Msg { get; set; }
	}

	public delegate void MarkLabelEventHandler(IMarkLabel label);

	public interface IMarkLabelContainer
	{
		event MarkLabelEventHandler MarkLabelClick;
		event MarkLabelEventHandler MarkLabelDblClick;
		IList<IMarkLabel> MarkLabels { get; }
		IEnumerable<IMarkLabel> SelectedMarkLabels { get; }
		void ClearAllMarkLabel();
	}
}

namespace Mam.EntityTransfer.Desc
{
	public class EntityDescFactory
	{
		class EntityDesc : IEntityDesc
		{
			public Type EntityType { get; set; }
			public IList<PropertyInfo> Fields { get; set; }
		}

		public IEntityDesc Create(Type t)
		{
			var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
			return new EntityDesc { EntityType = t, Fields = props.ToList() };
		}
	}
}
