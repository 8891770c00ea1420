using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;

namespace Expert.Forms.Utils.Viewers
{
	/// <summary>
	/// Просмотр книги Excel (только чтение), как WordViewForm для документов Word.
	/// </summary>
	public class ExcelViewForm : XtraForm
	{
		private readonly SpreadsheetControl _spreadsheetControl = new() { Dock = DockStyle.Fill, ReadOnly = true };

		private readonly string _filename;

		private readonly string _title;

		public ExcelViewForm(string filename, string title = null)
		{
			_filename = filename;
			_title = title;
			ClientSize = new Size(900, 600);
			Controls.Add(_spreadsheetControl);
			Load += ExcelViewForm_Load;
		}

		/// <summary>
		/// A failed load logs, shows the message and closes the form.
		/// </summary>
		private void ExcelViewForm_Load(object sender, EventArgs e)
		{
			try
			{
				Text = string.IsNullOrWhiteSpace(_title) ? "Файл Excel" : _title;

				if (!string.IsNullOrWhiteSpace(_filename))
					_spreadsheetControl.LoadDocument(_filename);
			}
			catch (Exception ex)
			{
				Program.Log.Error(ex);
				XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
			}
		}
	}
}
