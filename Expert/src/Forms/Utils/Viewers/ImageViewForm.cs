using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Expert.Forms.Utils.Viewers
{
	/// <summary>
	/// Просмотр изображения, вписанного в окно.
	/// </summary>
	public class ImageViewForm : XtraForm
	{
		private readonly PictureEdit _pictureEdit = new() { Dock = DockStyle.Fill };

		private readonly string _filename;

		private readonly string _title;

		public ImageViewForm(string filename, string title = null)
		{
			_filename = filename;
			_title = title;
			_pictureEdit.Properties.SizeMode = PictureSizeMode.Zoom;
			_pictureEdit.Properties.ShowMenu = false;
			ClientSize = new Size(900, 700);
			Controls.Add(_pictureEdit);
			Load += ImageViewForm_Load;
		}

		private void ImageViewForm_Load(object sender, EventArgs e)
		{
			try
			{
				Text = string.IsNullOrWhiteSpace(_title) ? "Изображение" : _title;

				// The file is read into memory so that it stays free while the form is open.
				if (!string.IsNullOrWhiteSpace(_filename))
					_pictureEdit.EditValue = Image.FromStream(new MemoryStream(File.ReadAllBytes(_filename)));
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
