/*
 * Record form for FileModel that adds a View button to the base toolbar. Clicking it passes the
 * current Record to UiExts.OpenViewerDialog and does nothing while no record is loaded. The
 * button's icon size and caption placement follow the ShowSmallIcons local setting.
 */
using DevExpress.XtraBars;

using Expert.Controls;
using Expert.Properties;
using Expert.Services.Interfaces;
using Expert.Utils;

using ExpertModels;

namespace Expert.Forms.Refs
{
	public class FileRecordForm : BaseRecordForm<FileModel>
	{
		protected BarLargeButtonItem ViewFileBtn;

		public FileRecordForm(IBaseCrudService<FileModel> crud, BaseRecordFormOptions parameters = null)
			: base(crud, parameters)
		{ }

		public FileRecordForm(IBaseCrudService<FileModel> crud, int id, BaseRecordFormOptions parameters = null)
			: base(crud, id, parameters)
		{ }

		public FileRecordForm(IBaseCrudService<FileModel> crud, FileModel record, BaseRecordFormOptions parameters = null)
			: base(crud, record, parameters)
		{ }

		protected override void SetToolbar()
		{
			// Runs first so the button can be inserted at link position 3 of the toolbar that base
			// built. BeginInit and BeginUpdate batch the change until the matching End calls.
			base.SetToolbar();

			BarMng.BeginInit();
			Toolbar.BeginUpdate();

			ViewFileBtn = new BarLargeButtonItem(BarMng, "Просмотр")
			{
				PaintStyle = BarItemPaintStyle.CaptionGlyph,
				Name = nameof(ViewFileBtn),
				ImageOptions = { Image = Program.LocalSettings.ShowSmallIcons ? Resources.viewfile_16 : Resources.viewfile_32 },
				CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom
			};
			ViewFileBtn.ItemClick += ViewFileBtnOnItemClick;

			Toolbar.LinksPersistInfo.Insert(3, new LinkPersistInfo(ViewFileBtn, true));

			Toolbar.EndUpdate();
			BarMng.EndInit();
		}

		private void ViewFileBtnOnItemClick(object sender, ItemClickEventArgs e)
		{
			if (Record == null)
			{
				return;
			}

			UiExts.OpenViewerDialog(Record);
		}
	}
}
