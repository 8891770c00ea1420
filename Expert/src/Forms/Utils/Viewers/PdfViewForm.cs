using DevExpress.XtraEditors;
using DxPdfLib;

namespace Expert.Forms.Utils.Viewers
{
	/// <summary>
	/// Просмотр PDF: страницы, отрисованные в изображения, одна под другой с прокруткой.
	/// </summary>
	public class PdfViewForm : XtraForm
	{
		private readonly FlowLayoutPanel _pagesPanel = new()
		{
			Dock = DockStyle.Fill,
			AutoScroll = true,
			FlowDirection = FlowDirection.TopDown,
			WrapContents = false,
			BackColor = Color.DimGray
		};

		private readonly string _filename;

		private readonly string _title;

		public PdfViewForm(string filename, string title = null)
		{
			_filename = filename;
			_title = title;
			ClientSize = new Size(900, 700);
			Controls.Add(_pagesPanel);
			Load += PdfViewForm_Load;
		}

		private void PdfViewForm_Load(object sender, EventArgs e)
		{
			try
			{
				Text = string.IsNullOrWhiteSpace(_title) ? "Файл PDF" : _title;

				if (string.IsNullOrWhiteSpace(_filename))
					return;

				foreach (var page in DxPdf.PdfToJpeg(_filename))
				{
					// A 32-bit copy: Mono's libgdiplus leaves a 24-bit JPEG blank when it is drawn unscaled over its whole box.
					var image = new Bitmap(Image.FromStream(new MemoryStream(page)));
					_pagesPanel.Controls.Add(new PictureBox
					{
						Image = image,
						SizeMode = PictureBoxSizeMode.AutoSize,
						Margin = new Padding(8)
					});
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
