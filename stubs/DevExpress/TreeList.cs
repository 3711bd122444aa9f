// Stand-in for the DevExpress XtraTreeList: a data-bound tree list shown through a WinForms TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListColumn
	{
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; }
		public int Width { get; set; }
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	public class TreeListNodes : ReadOnlyCollection<TreeListNode>
	{
		internal TreeListNodes() : base(new List<TreeListNode>())
		{
		}

		internal void Add(TreeListNode n)
		{
			Items.Add(n);
		}

		internal void Clear()
		{
			Items.Clear();
		}
	}

	public class TreeListNode
	{
		internal readonly TreeNode View = new TreeNode { ImageIndex = 0, SelectedImageIndex = 0 };
		internal object Row;

		internal TreeListNode()
		{
			View.Tag = this;
		}

		public int Id { get; internal set; }
		public TreeListNodes Nodes { get; } = new TreeListNodes();

		public int ImageIndex
		{
			get { return View.ImageIndex; }
			set { View.ImageIndex = value; }
		}

		public int SelectImageIndex
		{
			get { return View.SelectedImageIndex; }
			set { View.SelectedImageIndex = value; }
		}

		public string GetDisplayText(TreeListColumn column)
		{
			return Convert.ToString(XtraTreeList.TreeList.GetValue(Row, column.FieldName));
		}
	}
}

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Only Add is defined, and NodeChanged is raised only for new rows during Rebuild; DevExpress
	/// defines more kinds of node change and raises the event for them.
	/// </summary>
	public enum NodeChangeTypeEnum { Add }

	public class NodeChangedEventArgs : EventArgs
	{
		public NodeChangedEventArgs(TreeListNode node, NodeChangeTypeEnum changeType)
		{
			Node = node;
			ChangeType = changeType;
		}

		public TreeListNode Node { get; }
		public NodeChangeTypeEnum ChangeType { get; }
	}

	public delegate void NodeChangedEventHandler(object sender, NodeChangedEventArgs e);

	public class FocusedNodeChangedEventArgs : EventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
		{
			OldNode = oldNode;
			Node = node;
		}

		public TreeListNode OldNode { get; }
		public TreeListNode Node { get; }
	}

	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class TreeListOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool ImmediateEditor { get; set; } = true;
	}

	/// <summary>
	/// This option and the view and appearance options below are only stored, because nothing in
	/// this stub reads them; DevExpress applies them to the drawn tree.
	/// </summary>
	public class TreeListOptionsSelection
	{
		public bool InvertSelection { get; set; }
	}

	public class TreeListOptionsView
	{
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
	}

	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
	}

	public class AppearanceObject
	{
		public Color BackColor { get; set; }
		public AppearanceOptions Options { get; } = new AppearanceOptions();
	}

	public class TreeListAppearanceCollection
	{
		public AppearanceObject TreeLine { get; } = new AppearanceObject();
	}

	/// <summary>
	/// Only the focused node counts as selected, so Count is 0 or 1; the DevExpress selection can
	/// hold several nodes when multi-select is on.
	/// </summary>
	public class TreeListMultiSelection
	{
		readonly TreeList _owner;

		internal TreeListMultiSelection(TreeList owner)
		{
			_owner = owner;
		}

		public int Count
		{
			get { return _owner.FocusedNode == null ? 0 : 1; }
		}

		public TreeListNode this[int index]
		{
			get { return index == 0 && Count == 1 ? _owner.FocusedNode : throw new ArgumentOutOfRangeException(nameof(index)); }
		}
	}

	public class TreeList : Control, ISupportInitialize
	{
		readonly TreeView _view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, LabelEdit = true };
		readonly List<TreeListNode> _all = new List<TreeListNode>();
		object _dataSource;
		string _keyField, _parentField;
		TreeListNode _focused;
		bool _initializing, _syncing;

		public TreeList()
		{
			Selection = new TreeListMultiSelection(this);
			_view.AfterSelect += (s, e) => ViewFocus(e.Node);
			_view.MouseDown += (s, e) => ViewFocus(_view.GetNodeAt(e.Location));
			_view.BeforeLabelEdit += (s, e) => e.CancelEdit = !OptionsBehavior.Editable || FirstColumn == null;
			_view.AfterLabelEdit += ViewAfterLabelEdit;
			Controls.Add(_view);
		}

		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event NodeChangedEventHandler NodeChanged;

		public List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();
		public TreeListNodes Nodes { get; } = new TreeListNodes();
		public TreeListMultiSelection Selection { get; }
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();

		public BorderStyles BorderStyle
		{
			get { return _view.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
			set { _view.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
		}

		public ImageList SelectImageList
		{
			get { return _view.ImageList; }
			set { _view.ImageList = value; }
		}

		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (_dataSource is IBindingList old)
				{
					old.ListChanged -= OnListChanged;
				}
				_dataSource = value;
				if (value is IBindingList list)
				{
					list.ListChanged += OnListChanged;
				}
				Rebuild();
			}
		}

		public string KeyFieldName
		{
			get { return _keyField; }
			set
			{
				_keyField = value;
				Rebuild();
			}
		}

		public string ParentFieldName
		{
			get { return _parentField; }
			set
			{
				_parentField = value;
				Rebuild();
			}
		}

		public TreeListNode FocusedNode
		{
			get { return _focused; }
			set
			{
				if (value == _focused)
				{
					return;
				}
				TreeListNode old = _focused;
				_focused = value;
				_syncing = true;
				_view.SelectedNode = value?.View;
				_syncing = false;
				value?.View.EnsureVisible();
				FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
			}
		}

		public TreeListNode FindNodeByID(int id)
		{
			return id >= 0 && id < _all.Count ? _all[id] : null;
		}

		public void ExpandAll()
		{
			_view.ExpandAll();
		}

		public void ShowEditor()
		{
			_focused?.View.BeginEdit();
		}

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
			Rebuild();
		}

		protected override void OnContextMenuStripChanged(EventArgs e)
		{
			_view.ContextMenuStrip = ContextMenuStrip;
			base.OnContextMenuStripChanged(e);
		}

		/// <summary>
		/// Only this first visible column is shown and edited, as the node's label text; DevExpress
		/// shows each visible column as a cell and edits it in place.
		/// </summary>
		TreeListColumn FirstColumn
		{
			get { return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault(); }
		}

		internal static object GetValue(object row, string field)
		{
			return row == null || field == null ? null : TypeDescriptor.GetProperties(row)[field]?.GetValue(row);
		}

		void ViewFocus(TreeNode tn)
		{
			if (!_syncing && tn != null)
			{
				FocusedNode = (TreeListNode)tn.Tag;
			}
		}

		void ViewAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			TreeListNode n = (TreeListNode)e.Node.Tag;
			PropertyDescriptor pd = e.Label == null ? null : TypeDescriptor.GetProperties(n.Row)[FirstColumn.FieldName];
			if (pd != null && !pd.IsReadOnly)
			{
				pd.SetValue(n.Row, pd.Converter.ConvertFromString(e.Label));
			}
			else
			{
				e.CancelEdit = true;
			}
		}

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			Rebuild();
		}

		// Remakes the tree from the list: nodes of rows still in the list are kept (with their images),
		// new rows get new nodes announced by NodeChanged(Add); node Id is the row index.
		void Rebuild()
		{
			if (_initializing)
			{
				return;
			}
			IList rows = _dataSource as IList ?? (_dataSource as IListSource)?.GetList() ?? new object[0];
			Dictionary<object, TreeListNode> old = _all.ToDictionary(n => n.Row);
			int focusIndex = _focused == null ? -1 : _focused.Id;
			var expanded = new HashSet<TreeListNode>(_all.Where(n => n.View.IsExpanded));
			var created = new List<TreeListNode>();
			var byKey = new Dictionary<object, TreeListNode>();
			_syncing = true;
			_view.BeginUpdate();
			_view.Nodes.Clear();
			foreach (TreeListNode n in _all)
			{
				n.View.Nodes.Clear();
				n.Nodes.Clear();
			}
			_all.Clear();
			Nodes.Clear();
			TreeListColumn col = FirstColumn;
			for (int i = 0; i < rows.Count; i++)
			{
				object row = rows[i];
				if (!old.TryGetValue(row, out TreeListNode n))
				{
					n = new TreeListNode { Row = row };
					created.Add(n);
				}
				old.Remove(row);
				n.Id = i;
				n.View.Text = col == null ? "" : Convert.ToString(GetValue(row, col.FieldName));
				_all.Add(n);
				object key = GetValue(row, _keyField);
				if (key != null && !byKey.ContainsKey(key))
				{
					byKey[key] = n;
				}
			}
			foreach (TreeListNode n in _all)
			{
				object pkey = GetValue(n.Row, _parentField);
				TreeListNode p = pkey != null && byKey.TryGetValue(pkey, out TreeListNode found) && found != n ? found : null;
				(p == null ? Nodes : p.Nodes).Add(n);
				(p == null ? _view.Nodes : p.View.Nodes).Add(n.View);
			}
			foreach (TreeListNode n in expanded.Where(_all.Contains))
			{
				n.View.Expand();
			}
			TreeListNode keep = _focused != null && !old.ContainsValue(_focused) ? _focused : FindNodeByID(focusIndex);
			_view.SelectedNode = keep?.View;
			_view.EndUpdate();
			_syncing = false;
			foreach (TreeListNode n in created)
			{
				NodeChanged?.Invoke(this, new NodeChangedEventArgs(n, NodeChangeTypeEnum.Add));
			}
			FocusedNode = keep;
		}
	}
}
