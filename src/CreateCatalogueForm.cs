/*
 * Dialog that builds a new catalogue node for a material over fixed in and out points, exposed
 * through TheNode. The user names the node, chooses top level or a child of the given parent, and
 * picks one of four levels numbered 0 to 3. Only levels the pattern names an entity for are
 * offered, and under a parent only levels deeper than the parent's. The radio buttons write their
 * level into the node, and OK stays disabled until both a name and a level are present.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Mam.Entity;

namespace MamClient2.CatalogueAuditPart
{
	public class CreateCatalogueForm : XtraForm
	{
		private Mam.Entity.Material _material;
		private Mam.Entity.MamPattern _pattern;
		private Mam.Entity.MamCatalogNode _parent;

		private IContainer components = null;
		private SimpleButton _buttonOK;
		private SimpleButton _buttonCancel;
		private CheckEdit _radioButtonShotLevel;
		private CheckEdit _radioButtonSceneLevel;
		private CheckEdit _radioButtonSequenceLevel;
		private CheckEdit _radioButtonProgramLevel;
		private CheckEdit _checkBoxTopNode;
		private DevExpress.XtraEditors.LabelControl label1;
		private TextEdit _textBoxName;
		private TextEdit _textBoxInpoint;
		private DevExpress.XtraEditors.LabelControl label2;
		private TextEdit _textBoxOutpoint;
		private DevExpress.XtraEditors.LabelControl label3;
		private TextEdit _textBoxParent;
		private DevExpress.XtraEditors.LabelControl label4;
		private TextEdit _textBoxMaterial;
		private DevExpress.XtraEditors.LabelControl label5;
		/// <summary>
		/// Node being built; ParentId 0 is what the top-level choice writes, and Level -1 means no
		/// level is chosen yet.
		/// </summary>
		private MamCatalogNode _node = new MamCatalogNode();

		public CreateCatalogueForm(Material material, MamPattern pattern, MamCatalogNode parent,
			double inpoint, double outpoint)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_material = material;
			_pattern = pattern;
			_parent = parent;

			_node.InPoint = inpoint;
			_node.OutPoint = outpoint;
			_node.MatId = _material.Id;
			_node.Level = -1;
			_node.ParentId = 0;

			_node.Name = MamClient2.CatalogueAuditPart.Resources.NewNode;

            _buttonOK.Click += new EventHandler(_buttonOK_Click);

			// Subscribing here, before OnLoad, means the forced Checked = true in OnLoad already
			// runs ChangeTopState, RestrictFromPattern and UpdateControlState through this
			// handler.
			_checkBoxTopNode.CheckedChanged += new EventHandler(_checkBoxTopNode_CheckedChanged);
		}

		private void _checkBoxTopNode_CheckedChanged(object sender, EventArgs e)
		{
			ChangeTopState();
			RestrictFromPattern();
			UpdateControlState();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			_textBoxInpoint.Text = _node.InPoint.ToString();
			_textBoxOutpoint.Text = _node.OutPoint.ToString();
            // Shows the material as its id in braces and its name in brackets; for example, id 12
            // and name News give {12}-[News].
            _textBoxMaterial.Text = "{" + _material.Id + "}-[" + _material.Name + "]";

            // With no parent, or a parent at level 3 or deeper, no level remains below it, so the
            // node must be top level and the checkbox is locked.
            bool forceTopLv = false;
            if (null == _parent)
            {
                forceTopLv = true;
            }
            else if (_parent.Level > 2)
            {
                forceTopLv = true;
            }

            if (forceTopLv)
            {
                _checkBoxTopNode.Checked = true;
                _checkBoxTopNode.Enabled = false;
                _textBoxParent.Text = "";
            }
            else
            {
                ChangeTopState();
            }

			RestrictFromPattern();

			PickFirstAvailableLevel();

			_textBoxName.Focus();
		}

		/// <summary>
		/// Disables and unchecks each level whose layer entity name is empty in the pattern; the
		/// chained assignment sets Checked to false and then Enabled to that same false.
		/// </summary>
		private void RestrictFromPattern()
		{
			if (String.IsNullOrEmpty(_pattern.ProgramLayerEntityName))
			{
				_radioButtonProgramLevel.Enabled =
				_radioButtonProgramLevel.Checked = false;
			}

			if (String.IsNullOrEmpty(_pattern.SequenceLayerEntityName))
			{
				_radioButtonSequenceLevel.Enabled =
				_radioButtonSequenceLevel.Checked = false;
			}

			if (String.IsNullOrEmpty(_pattern.SceneLayerEntityName))
			{
				_radioButtonSceneLevel.Enabled =
				_radioButtonSceneLevel.Checked = false;
			}

			if (String.IsNullOrEmpty(_pattern.ShotLayerEntityName))
			{
				_radioButtonShotLevel.Enabled =
				_radioButtonShotLevel.Checked = false;
			}
		}

		/// <summary>
		/// At top level every level the pattern names is offered and ParentId becomes 0. Under the
		/// parent, only levels greater than the parent's are offered: a parent at level 1 allows
		/// scene (2) and shot (3), each only if the pattern names it, and program is never offered.
		/// </summary>
		private void ChangeTopState()
		{
			if (_checkBoxTopNode.Checked)
			{
				_radioButtonProgramLevel.Enabled = CanUseLevel(0);
				_radioButtonSequenceLevel.Enabled = CanUseLevel(1);
				_radioButtonSceneLevel.Enabled = CanUseLevel(2);
				_radioButtonShotLevel.Enabled = CanUseLevel(3);

				_textBoxParent.Text = "";
				_node.ParentId = 0;
			}
			else
			{
				// A level checked at the top level may not be offered under the parent, so the
				// level is picked again below; with none offered, none stays checked.
				_radioButtonProgramLevel.Checked = _radioButtonSequenceLevel.Checked =
					_radioButtonSceneLevel.Checked = _radioButtonShotLevel.Checked = false;
				_radioButtonProgramLevel.Enabled = false;
				_radioButtonSequenceLevel.Enabled = _parent.Level < 1 && CanUseLevel(1);
				_radioButtonSceneLevel.Enabled = _parent.Level < 2 && CanUseLevel(2);
				_radioButtonShotLevel.Enabled = _parent.Level < 3 && CanUseLevel(3);

				_textBoxParent.Text = _parent.Name;
				_node.ParentId = _parent.Id;
			}

			PickFirstAvailableLevel();
		}

		/// <summary>
		/// A level is usable when the pattern returns a non-empty entity name for it.
		/// </summary>
		private bool CanUseLevel(int lv)
		{
			if (String.IsNullOrEmpty(_pattern.GetEntityNameOfLevel(lv)))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks the first enabled level in the order program, sequence, scene, shot; checking it
		/// fires that radio's handler, which stores the level in the node. With none enabled,
		/// nothing changes.
		/// </summary>
		private void PickFirstAvailableLevel()
		{
			if (_radioButtonProgramLevel.Enabled)
			{
				_radioButtonProgramLevel.Checked = true;
			}
			else if (_radioButtonSequenceLevel.Enabled)
			{
				_radioButtonSequenceLevel.Checked = true;
			}
			else if (_radioButtonSceneLevel.Enabled)
			{
				_radioButtonSceneLevel.Checked = true;
			}
			else if (_radioButtonShotLevel.Enabled)
			{
				_radioButtonShotLevel.Checked = true;
			}
		}

		private void _buttonOK_Click(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(_textBoxName.Text))
			{
				XtraMessageBox.Show(MamClient2.CatalogueAuditPart.Resources.PleaseInputNodeName);
				return;
			}
			else
			{
				_node.Name = _textBoxName.Text;
			}

			if (_node.Level < 0)
			{
				XtraMessageBox.Show(MamClient2.CatalogueAuditPart.Resources.PleaseChooseNodeType);
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

        internal MamCatalogNode TheNode
		{
			get { return _node; }
		}

		private void UpdateControlState()
		{
			_buttonOK.Enabled = !(String.IsNullOrEmpty(_textBoxName.Text)) && !(_node.Level < 0);
		}

		private void _textBoxName_TextChanged(object sender, EventArgs e)
		{
			UpdateControlState();
		}

		private void _radioButtonProgramLevel_CheckedChanged(object sender, EventArgs e)
		{
			LevelRadioCheckedChanged(_radioButtonProgramLevel, 0);
		}

		private void _radioButtonSequenceLevel_CheckedChanged(object sender, EventArgs e)
		{
			LevelRadioCheckedChanged(_radioButtonSequenceLevel, 1);
		}

		private void _radioButtonSceneLevel_CheckedChanged(object sender, EventArgs e)
		{
			LevelRadioCheckedChanged(_radioButtonSceneLevel, 2);
		}

		private void _radioButtonShotLevel_CheckedChanged(object sender, EventArgs e)
		{
			LevelRadioCheckedChanged(_radioButtonShotLevel, 3);
		}

		/// <summary>
		/// All four radio buttons share radio group 0, so checking one unchecks another and both
		/// fire this handler. The level is cleared only if it still equals this button's level, so
		/// an uncheck arriving after the new check cannot wipe the new level. Example: switching
		/// from sequence (1) to scene (2), the sequence uncheck sees Level 2 and leaves it.
		/// </summary>
		private void LevelRadioCheckedChanged(CheckEdit radioBtn, int lv)
		{
			if (radioBtn.Checked)
			{
				_node.Level = lv;
			}
			else if (_node.Level == lv)
			{
				_node.Level = -1;
			}

			UpdateControlState();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._buttonOK = new DevExpress.XtraEditors.SimpleButton();
			this._buttonCancel = new DevExpress.XtraEditors.SimpleButton();
			this._radioButtonShotLevel = new DevExpress.XtraEditors.CheckEdit();
			this._radioButtonSceneLevel = new DevExpress.XtraEditors.CheckEdit();
			this._radioButtonSequenceLevel = new DevExpress.XtraEditors.CheckEdit();
			this._radioButtonProgramLevel = new DevExpress.XtraEditors.CheckEdit();
			this._checkBoxTopNode = new DevExpress.XtraEditors.CheckEdit();
			this.label1 = new DevExpress.XtraEditors.LabelControl();
			this._textBoxName = new DevExpress.XtraEditors.TextEdit();
			this._textBoxInpoint = new DevExpress.XtraEditors.TextEdit();
			this.label2 = new DevExpress.XtraEditors.LabelControl();
			this._textBoxOutpoint = new DevExpress.XtraEditors.TextEdit();
			this.label3 = new DevExpress.XtraEditors.LabelControl();
			this._textBoxParent = new DevExpress.XtraEditors.TextEdit();
			this.label4 = new DevExpress.XtraEditors.LabelControl();
			this._textBoxMaterial = new DevExpress.XtraEditors.TextEdit();
			this.label5 = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonShotLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonSceneLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonSequenceLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonProgramLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._checkBoxTopNode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxInpoint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxOutpoint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxParent.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxMaterial.Properties)).BeginInit();
			this.SuspendLayout();

			this._buttonOK.Enabled = false;
			this._buttonOK.Location = new System.Drawing.Point(196, 151);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new System.Drawing.Size(75, 25);
			this._buttonOK.TabIndex = 7;
			this._buttonOK.Text = MamClient2.CatalogueAuditPart.Resources.OK;

			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.Location = new System.Drawing.Point(277, 151);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new System.Drawing.Size(75, 25);
			this._buttonCancel.TabIndex = 8;
			this._buttonCancel.Text = MamClient2.CatalogueAuditPart.Resources.Cancel;

			this._radioButtonShotLevel.Location = new System.Drawing.Point(21, 101);
			this._radioButtonShotLevel.Name = "_radioButtonShotLevel";
			this._radioButtonShotLevel.Properties.Caption = MamClient2.CatalogueAuditPart.Resources.ShotLevel;
			this._radioButtonShotLevel.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this._radioButtonShotLevel.Properties.RadioGroupIndex = 0;
			this._radioButtonShotLevel.Size = new System.Drawing.Size(61, 19);
			this._radioButtonShotLevel.TabIndex = 3;
			this._radioButtonShotLevel.TabStop = false;
			this._radioButtonShotLevel.CheckedChanged += new EventHandler(this._radioButtonShotLevel_CheckedChanged);

			this._radioButtonSceneLevel.Location = new System.Drawing.Point(21, 79);
			this._radioButtonSceneLevel.Name = "_radioButtonSceneLevel";
			this._radioButtonSceneLevel.Properties.Caption = MamClient2.CatalogueAuditPart.Resources.SceneLevel;
			this._radioButtonSceneLevel.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this._radioButtonSceneLevel.Properties.RadioGroupIndex = 0;
			this._radioButtonSceneLevel.Size = new System.Drawing.Size(61, 19);
			this._radioButtonSceneLevel.TabIndex = 2;
			this._radioButtonSceneLevel.TabStop = false;
			this._radioButtonSceneLevel.CheckedChanged += new EventHandler(this._radioButtonSceneLevel_CheckedChanged);

			this._radioButtonSequenceLevel.Location = new System.Drawing.Point(21, 57);
			this._radioButtonSequenceLevel.Name = "_radioButtonSequenceLevel";
			this._radioButtonSequenceLevel.Properties.Caption = MamClient2.CatalogueAuditPart.Resources.SequenceLevel;
			this._radioButtonSequenceLevel.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this._radioButtonSequenceLevel.Properties.RadioGroupIndex = 0;
			this._radioButtonSequenceLevel.Size = new System.Drawing.Size(61, 19);
			this._radioButtonSequenceLevel.TabIndex = 1;
			this._radioButtonSequenceLevel.TabStop = false;
			this._radioButtonSequenceLevel.CheckedChanged += new EventHandler(this._radioButtonSequenceLevel_CheckedChanged);

			this._radioButtonProgramLevel.Location = new System.Drawing.Point(21, 35);
			this._radioButtonProgramLevel.Name = "_radioButtonProgramLevel";
			this._radioButtonProgramLevel.Properties.Caption = MamClient2.CatalogueAuditPart.Resources.ProgramLevel;
			this._radioButtonProgramLevel.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this._radioButtonProgramLevel.Properties.RadioGroupIndex = 0;
			this._radioButtonProgramLevel.Size = new System.Drawing.Size(61, 19);
			this._radioButtonProgramLevel.TabIndex = 0;
			this._radioButtonProgramLevel.TabStop = false;
			this._radioButtonProgramLevel.CheckedChanged += new System.EventHandler(this._radioButtonProgramLevel_CheckedChanged);

			this._checkBoxTopNode.Location = new System.Drawing.Point(12, 7);
			this._checkBoxTopNode.Name = "_checkBoxTopNode";
			this._checkBoxTopNode.Properties.Caption = MamClient2.CatalogueAuditPart.Resources.TopLevelNode;
			this._checkBoxTopNode.Size = new System.Drawing.Size(74, 19);
			this._checkBoxTopNode.TabIndex = 6;

			this.label1.Location = new System.Drawing.Point(115, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 14);
			this.label1.TabIndex = 8;
			this.label1.Text = MamClient2.CatalogueAuditPart.Resources.NodeName;

			this._textBoxName.ImeMode = System.Windows.Forms.ImeMode.Hangul;
			this._textBoxName.Location = new System.Drawing.Point(162, 12);
			this._textBoxName.Name = "_textBoxName";
			this._textBoxName.Size = new System.Drawing.Size(188, 21);
			this._textBoxName.TabIndex = 0;
			this._textBoxName.TextChanged += new System.EventHandler(this._textBoxName_TextChanged);

			this._textBoxInpoint.Location = new System.Drawing.Point(162, 35);
			this._textBoxInpoint.Name = "_textBoxInpoint";
			this._textBoxInpoint.Properties.ReadOnly = true;
			this._textBoxInpoint.Size = new System.Drawing.Size(188, 21);
			this._textBoxInpoint.TabIndex = 1;

			this.label2.Location = new System.Drawing.Point(115, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(36, 14);
			this.label2.TabIndex = 10;
			this.label2.Text = MamClient2.CatalogueAuditPart.Resources.InPoint;

			this._textBoxOutpoint.Location = new System.Drawing.Point(162, 58);
			this._textBoxOutpoint.Name = "_textBoxOutpoint";
			this._textBoxOutpoint.Properties.ReadOnly = true;
			this._textBoxOutpoint.Size = new System.Drawing.Size(188, 21);
			this._textBoxOutpoint.TabIndex = 2;

			this.label3.Location = new System.Drawing.Point(115, 61);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(36, 14);
			this.label3.TabIndex = 12;
			this.label3.Text = MamClient2.CatalogueAuditPart.Resources.OutPoint;

			this._textBoxParent.Location = new System.Drawing.Point(162, 81);
			this._textBoxParent.Name = "_textBoxParent";
			this._textBoxParent.Properties.ReadOnly = true;
			this._textBoxParent.Size = new System.Drawing.Size(188, 21);
			this._textBoxParent.TabIndex = 3;

			this.label4.Location = new System.Drawing.Point(103, 84);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 14);
			this.label4.TabIndex = 14;
			this.label4.Text = MamClient2.CatalogueAuditPart.Resources.ParentNode;

			this._textBoxMaterial.Location = new System.Drawing.Point(162, 105);
			this._textBoxMaterial.Name = "_textBoxMaterial";
			this._textBoxMaterial.Properties.ReadOnly = true;
			this._textBoxMaterial.Size = new System.Drawing.Size(188, 21);
			this._textBoxMaterial.TabIndex = 4;

			this.label5.Location = new System.Drawing.Point(103, 108);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 14);
			this.label5.TabIndex = 16;
			this.label5.Text = MamClient2.CatalogueAuditPart.Resources.MatName;

			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new System.Drawing.Size(366, 181);
			this.Controls.Add(this._radioButtonShotLevel);
			this.Controls.Add(this._radioButtonSceneLevel);
			this.Controls.Add(this._textBoxMaterial);
			this.Controls.Add(this._radioButtonSequenceLevel);
			this.Controls.Add(this.label5);
			this.Controls.Add(this._radioButtonProgramLevel);
			this.Controls.Add(this._textBoxParent);
			this.Controls.Add(this.label4);
			this.Controls.Add(this._textBoxOutpoint);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._textBoxInpoint);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._textBoxName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._checkBoxTopNode);
			this.Controls.Add(this._buttonCancel);
			this.Controls.Add(this._buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateCatalogueForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = MamClient2.CatalogueAuditPart.Resources.CreateNewCataNode;
			((System.ComponentModel.ISupportInitialize)(this._radioButtonShotLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonSceneLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonSequenceLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._radioButtonProgramLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._checkBoxTopNode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxInpoint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxOutpoint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxParent.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textBoxMaterial.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
