using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.SmartParts;
using MamClient2.CatalogueAuditPart.Constants;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 关键帧卡片视图: one ListView item per card (thumbnail, "Name Position"), the card in Tag.
	/// </summary>
	[SmartPart]
	public class CataKeyframeView : DevExpress.XtraEditors.XtraUserControl, ICataKeyframeView
	{
		private CataKeyframeViewPresenter _presenter;
		private bool _readonly = true;
		/// <summary>
		/// Cards of every node shown since the material was opened, as the presenter keeps them, so
		/// edits on a node that was left are saved too. Clear drops them.
		/// </summary>
		private readonly HashSet<KeyFrameBindCard> _shownCards = new HashSet<KeyFrameBindCard>();
		private System.ComponentModel.IContainer components;
		private ListView listView1;
		private ImageList imageList1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem captureToolStripMenuItem;
		private ToolStripMenuItem autoCaptureToolStripMenuItem;
		private ToolStripMenuItem renameToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;

		[CreateNew]
		public CataKeyframeViewPresenter Presenter
		{
			set
			{
				_presenter = value;
				_presenter.View = this;
			}
		}

		public CataKeyframeView()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// As in CataNodeTreeView: invokers need the injected presenter's WorkItem.
			_presenter.WorkItem.Commands[CommandNames.CaptureKeyFrame].AddInvoker(captureToolStripMenuItem, "Click");
			_presenter.WorkItem.Commands[CommandNames.AutoCaptureKeyFrame].AddInvoker(autoCaptureToolStripMenuItem, "Click");
			_presenter.WorkItem.Commands[CommandNames.RenameKeyFrame].AddInvoker(renameToolStripMenuItem, "Click");
			_presenter.WorkItem.Commands[CommandNames.DeleteKeyFrame].AddInvoker(deleteToolStripMenuItem, "Click");
			_presenter.OnViewReady();
			base.OnLoad(e);
		}

		private static string Caption(KeyFrameBindCard card)
		{
			return card.Name + " " + card.Position;
		}

		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			_presenter.SelectedCardsChanged();
		}

		private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// The edit box shows the name only; the item goes back to "Name Position" whatever
			// happens. A null label means the edit was cancelled. Mono's edit box hands back the
			// line break that Enter typed; it is not part of the name.
			ListViewItem item = listView1.Items[e.Item];
			KeyFrameBindCard card = (KeyFrameBindCard)item.Tag;
			if (e.Label != null && !_readonly)
				card.Name = e.Label.Replace("\r", "").Replace("\n", "");
			e.CancelEdit = true;
			item.Text = Caption(card);
		}

		#region ICataKeyframeView 成员

		public void Clear()
		{
			listView1.Items.Clear();
			imageList1.Images.Clear();
			_shownCards.Clear();
		}

		/// <summary>
		/// Shows another node's cards; the cards shown before stay in <see cref="_shownCards"/>.
		/// </summary>
		public void Display(IEnumerable<KeyFrameBindCard> cardList)
		{
			listView1.Items.Clear();
			imageList1.Images.Clear();
			foreach (KeyFrameBindCard card in cardList)
				Add(card);
		}

		public bool Readonly
		{
			get { return _readonly; }
			set
			{
				_readonly = value;
				listView1.LabelEdit = !value;
			}
		}

		public void Add(KeyFrameBindCard card)
		{
			ListViewItem item = new ListViewItem(Caption(card));
			item.Tag = card;
			_shownCards.Add(card);
			if (card.Clip != null)
			{
				imageList1.Images.Add(card.Clip);
				item.ImageIndex = imageList1.Images.Count - 1;
			}
			listView1.Items.Add(item);
		}

		/// <summary>
		/// A new list: the presenter caches it for the node being left.
		/// </summary>
		public IEnumerable<KeyFrameBindCard> AllCards
		{
			get
			{
				List<KeyFrameBindCard> cards = new List<KeyFrameBindCard>();
				foreach (ListViewItem item in listView1.Items)
					cards.Add((KeyFrameBindCard)item.Tag);
				return cards;
			}
		}

		public bool IsModified
		{
			get
			{
				foreach (KeyFrameBindCard card in _shownCards)
				{
					if (card.IsModified)
						return true;
				}
				return false;
			}
		}

		public bool SaveAllModifiedNodes()
		{
			foreach (KeyFrameBindCard card in _shownCards)
			{
				if (card.IsModified)
					_presenter.SaveCard(card);
			}
			return true;
		}

		public void BeginNameEdit()
		{
			if (_readonly || listView1.SelectedItems.Count == 0)
				return;
			ListViewItem item = listView1.SelectedItems[0];
			item.Text = ((KeyFrameBindCard)item.Tag).Name;
			item.BeginEdit();
		}

		/// <summary>
		/// A new list: the presenter removes cards from the view while walking it.
		/// </summary>
		public IList<KeyFrameBindCard> SelectedCards
		{
			get
			{
				List<KeyFrameBindCard> cards = new List<KeyFrameBindCard>();
				foreach (ListViewItem item in listView1.SelectedItems)
					cards.Add((KeyFrameBindCard)item.Tag);
				return cards;
			}
		}

		public void Remove(int keyFrameId)
		{
			foreach (ListViewItem item in listView1.Items)
			{
				if (((KeyFrameBindCard)item.Tag).KeyFrame.Id == keyFrameId)
				{
					_shownCards.Remove((KeyFrameBindCard)item.Tag);
					listView1.Items.Remove(item);
					return;
				}
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_presenter != null)
					_presenter.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			listView1 = new ListView();
			imageList1 = new ImageList(components);
			contextMenuStrip1 = new ContextMenuStrip(components);
			captureToolStripMenuItem = new ToolStripMenuItem();
			autoCaptureToolStripMenuItem = new ToolStripMenuItem();
			renameToolStripMenuItem = new ToolStripMenuItem();
			deleteToolStripMenuItem = new ToolStripMenuItem();
			SuspendLayout();

			imageList1.ColorDepth = ColorDepth.Depth24Bit;
			imageList1.ImageSize = new System.Drawing.Size(96, 72);

			captureToolStripMenuItem.Name = "captureToolStripMenuItem";
			captureToolStripMenuItem.Text = Resources.CaptureKeyFrame;
			autoCaptureToolStripMenuItem.Name = "autoCaptureToolStripMenuItem";
			autoCaptureToolStripMenuItem.Text = Resources.AutoCaptureKeyFrame;
			renameToolStripMenuItem.Name = "renameToolStripMenuItem";
			renameToolStripMenuItem.Text = Resources.Rename;
			deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			deleteToolStripMenuItem.Text = Resources.DeleteKeyframe;
			contextMenuStrip1.Name = "contextMenuStrip1";
			contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				captureToolStripMenuItem, autoCaptureToolStripMenuItem, renameToolStripMenuItem, deleteToolStripMenuItem });

			listView1.Name = "listView1";
			listView1.Dock = DockStyle.Fill;
			listView1.View = View.LargeIcon;
			listView1.LargeImageList = imageList1;
			listView1.HideSelection = false;
			listView1.ContextMenuStrip = contextMenuStrip1;
			listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
			listView1.AfterLabelEdit += new LabelEditEventHandler(listView1_AfterLabelEdit);

			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(listView1);
			Name = "CataKeyframeView";
			Size = new System.Drawing.Size(400, 200);
			ResumeLayout(false);
		}
	}
}
