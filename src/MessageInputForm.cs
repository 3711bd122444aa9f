/*
 * A fixed-size dialog asks for a description of at most 64 characters under a title given by the
 * caller. It returns the text through Msg only when OK is pressed. CatalogAuditDataModifyInfo
 * carries a single modified flag shared by handlers.
 */
using System;

using System.Windows.Forms;

namespace MamClient2.CatalogueAuditPart
{
    public partial class MessageInputForm :  DevExpress.XtraEditors.XtraForm
    {
        private string _msg;

        public string Msg
        {
            get { return _msg; }
        }

        public MessageInputForm( string title )
        {
            InitializeComponent();

            Text = title;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Msg is set only on OK; Cancel or closing the window leaves it null.
            _msg = textBox1.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }

	/// <summary>
	/// 编目或审核中发生信息修改，[通知编目审核模块修改信息暂存]的数据，命令客户端视图执行信息收集动作；
	/// 调用者根据返回的收集到的修改信息，决定后续的操作，同时将[编目或审核中发生信息修改]的标志清零
	/// </summary>
	//如果 CatalogueModified=true,则说明编目审核模块修改过
	public class CatalogAuditDataModifyInfo
	{
		/// <summary>
		/// Starts false; any handler may set it true, and the catalog presenter never sets it back.
		/// </summary>
		private bool _catalogueModified;
		public bool CatalogueModified
		{
			get{return _catalogueModified;}
			set {_catalogueModified = value;}
		}
	}

}
