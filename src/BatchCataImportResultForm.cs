/*
 * Shows the outcome of a batch catalogue import in a resizable list. There is one row per result
 * with its line, success flag, material id and error message, and OK closes it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 批量编目导入结果: one line per imported file row.
	/// </summary>
	public class BatchCataImportResultForm : XtraForm
	{
		private ListView listResult;
		private SimpleButton buttonOK;

		public BatchCataImportResultForm(List<BatchCataResultRow> rows)
		{
			// Set before the controls are added, so their anchors keep the distances measured from
			// this size.
			ClientSize = new System.Drawing.Size(504, 297);
			listResult = new ListView();
			listResult.Name = "listResult";
			listResult.View = View.Details;
			listResult.FullRowSelect = true;
			listResult.Location = new System.Drawing.Point(12, 12);
			listResult.Size = new System.Drawing.Size(480, 240);
			// Anchored on all sides, the list grows with the form, while OK keeps to the bottom
			// right.
			listResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listResult.Columns.Add(Resources.Line, 50);
			listResult.Columns.Add(Resources.Success, 60);
			listResult.Columns.Add(Resources.MatId, 80);
			listResult.Columns.Add(Resources.ErrMsg, 280);
			foreach (BatchCataResultRow row in rows)
			{
				listResult.Items.Add(new ListViewItem(new string[] {
					row.Line.ToString(), row.Success.ToString(), row.MatId.ToString(), row.ErrMsg }));
			}

			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = Resources.OK;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(417, 262);
			buttonOK.Size = new System.Drawing.Size(75, 25);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.AddRange(new Control[] { listResult, buttonOK });
			// Enter and Esc both close the dialog with OK.
			AcceptButton = CancelButton = buttonOK;
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterScreen;
			Name = "BatchCataImportResultForm";
			Text = Resources.BatchCataImportResult;
		}
	}
}
