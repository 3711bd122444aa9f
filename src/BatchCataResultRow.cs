/*
 * Holds the outcome of checking one row of a batch (its line, whether it passed, the material id
 * and an error message), all set by the constructor and read-only after.
 */
namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 包装一个行的检查结果
	/// </summary>
	public class BatchCataResultRow
	{
		private int _line;
		private bool _success;
		private int _matId;
		private string _errMsg;

		public int Line
		{
			get { return _line; }
		}

		public bool Success
		{
			get { return _success; }
		}

		public int MatId
		{
			get { return _matId; }
		}

		public string ErrMsg
		{
			get { return _errMsg; }
		}

		public BatchCataResultRow(int line, bool success, int matId, string errMsg)
		{
			_line = line;
			_success = success;
			_matId = matId;
			_errMsg = errMsg;
		}
	}
}
