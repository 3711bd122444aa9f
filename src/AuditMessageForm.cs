/*
 * Builds a fixed-size dialog for an audit decision: an info label, an editable message and, for a
 * rejection, a drop-down of return steps. The caller reads Msg and, on rejection, NodeType after
 * the dialog returns OK. For a rejection DisplayHandleNode has to be called first, since OK starts
 * disabled and is enabled only when that list has an entry.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Mam.Entity;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 审核意见对话框: shows the info, takes the message and, for a rejection, the workflow step
	/// the material returns to. OK stays disabled for a rejection until a step can be chosen.
	/// </summary>
	public class AuditMessageForm : XtraForm
	{
		private LabelControl labelInfo;
		private TextEdit textMsg;
		private LabelControl labelNode;
		private ComboBox comboNode;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public AuditMessageForm(string title, string info, string msg, bool pass)
		{
			labelInfo = new LabelControl();
			labelInfo.Name = "labelInfo";
			labelInfo.Location = new System.Drawing.Point(12, 12);
			labelInfo.Size = new System.Drawing.Size(420, 30);
			labelInfo.Text = info;

			textMsg = new TextEdit();
			textMsg.Name = "textMsg";
			textMsg.Location = new System.Drawing.Point(12, 46);
			textMsg.Size = new System.Drawing.Size(420, 21);
			textMsg.Text = msg;

			labelNode = new LabelControl();
			labelNode.Name = "labelNode";
			labelNode.Location = new System.Drawing.Point(12, 80);
			labelNode.Size = new System.Drawing.Size(80, 16);
			labelNode.Text = Resources.ReturnTo;

			comboNode = new ComboBox();
			comboNode.Name = "comboNode";
			comboNode.DropDownStyle = ComboBoxStyle.DropDownList;
			comboNode.Location = new System.Drawing.Point(100, 76);
			comboNode.Size = new System.Drawing.Size(200, 21);

			// The label and the drop-down appear only for a rejection.
			labelNode.Visible = comboNode.Visible = !pass;

			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = Resources.OK;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(276, 110);
			buttonOK.Size = new System.Drawing.Size(75, 25);
			// A pass can be confirmed at once.
			buttonOK.Enabled = pass;

			buttonCancel = new SimpleButton();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = Resources.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(357, 110);
			buttonCancel.Size = new System.Drawing.Size(75, 25);

			Controls.AddRange(new Control[] { labelInfo, textMsg, labelNode, comboNode, buttonOK, buttonCancel });
			// Enter and Esc act as OK and Cancel.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(444, 145);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterScreen;
			Name = "AuditMessageForm";
			Text = title;
		}

		/// <summary>
		/// 显示打回时可以返回的流程步骤，预选第一个。
		/// </summary>
		public void DisplayHandleNode(List<ActionNodeType> types)
		{
			// Calling again replaces the earlier steps; an empty list leaves nothing selected and
			// OK disabled.
			comboNode.Items.Clear();
			foreach (ActionNodeType t in types)
				comboNode.Items.Add(t);
			if (comboNode.Items.Count > 0)
				comboNode.SelectedIndex = 0;
			buttonOK.Enabled = comboNode.Items.Count > 0;
		}

		public string Msg
		{
			// Returned as typed; no check for an empty message is made here.
			get { return textMsg.Text; }
		}

		public ActionNodeType NodeType
		{
			// Unboxes the selected step. An enabled OK on a rejection means the first step was
			// preselected, and the drop-down list style keeps a selection once one is made.
			get { return (ActionNodeType)comboNode.SelectedItem; }
		}
	}
}
