/*
 * Shows a Word document in a rich edit control. The document is loaded when the form loads, from
 * either a file path or a byte array given to the constructor.
 */
using DevExpress.XtraEditors;

using System;
using System.Windows.Forms;

namespace Expert.Forms.Utils.Viewers
{
	public partial class WordViewForm : XtraForm
	{
		private readonly string _filename;

		private readonly byte[] _data;

		private readonly string _title;

		public WordViewForm()
		{
			InitializeComponent();
		}

		public WordViewForm(string filename, string title = null)
		{
			InitializeComponent();

			_filename = filename;
			_title = title;
		}

		public WordViewForm(byte[] data, string title = null)
		{
			InitializeComponent();

			_data = data;
			_title = title;
		}

		private void WordViewForm_Load(object sender, EventArgs e)
		{
			try
			{
				Text = string.IsNullOrWhiteSpace(_title) ? "Файл Word" : _title;

				// A non-blank file name wins over data, and with neither the control stays empty.
				// Any load error is logged and shown, and then the form closes.
				if (!string.IsNullOrWhiteSpace(_filename))
				{
					richEditControl1.LoadDocument(_filename);
				}
				else if (_data?.Length > 0)
				{
					richEditControl1.LoadDocument(_data);
				}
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
