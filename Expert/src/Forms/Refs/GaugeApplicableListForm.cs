/*
 * List form for GaugeApplicableModel whose toolbar gains an Operations drop-down with one bulk
 * action: setting the start date of the selected rows. The action asks for a date, then calls
 * GaugeApplicableService.SetStartDateAsync for each distinct selected row in turn. It updates a
 * row's DateBegin only when the service reports success, and it requires Options.CrudService to be
 * a GaugeApplicableService.
 */
using DevExpress.Images;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;

using Expert.Controls;
using Expert.Services;
using Expert.Utils;

using ExpertModels.Laboratory;

using System;
using System.Linq;
using System.Windows.Forms;

namespace Expert.Forms.Refs
{
	public class GaugeApplicableListForm : BaseListForm<GaugeApplicableModel>
	{
		protected BarLargeButtonItem BulkOperationsBtn;
		protected PopupMenu BulkOperationsBtnPopUpMenu;
		protected BarLargeButtonItem SetStartDatesBtn;

		public GaugeApplicableListForm(BaseListFormOptions<GaugeApplicableModel> options)
			: base(options)
		{ }

		protected override void SetToolbar()
		{
			base.SetToolbar();

			BarMng.BeginInit();
			Toolbar.BeginUpdate();

			// ActAsDropDown makes a click anywhere on the button open the menu, so the button
			// itself has no ItemClick handler.
			BulkOperationsBtn = new BarLargeButtonItem(BarMng, "Операции")
			{
				PaintStyle = BarItemPaintStyle.CaptionGlyph,
				Name = nameof(BulkOperationsBtn),
				ImageOptions = { Image = Program.LocalSettings.ShowSmallIcons ? Properties.Resources.batch_processing_16 : Properties.Resources.batch_processing_32 },
				CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom,
				ButtonStyle = BarButtonStyle.DropDown,
				ActAsDropDown = true
			};

			BulkOperationsBtnPopUpMenu = new PopupMenu(BarMng) { Name = nameof(BulkOperationsBtnPopUpMenu) };
			BulkOperationsBtn.DropDownControl = BulkOperationsBtnPopUpMenu;

			// Inserted at link position 9, relying on the links that base.SetToolbar created
			// before it.
			Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(BulkOperationsBtn, true));

			SetStartDatesBtn = new BarLargeButtonItem(BarMng, "Изменить дату начала действия")
			{
				PaintStyle = BarItemPaintStyle.CaptionGlyph,
				Name = nameof(SetStartDatesBtn),
				ImageOptions = { Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/scheduling/calendar_16x16.png") : ImageResourceCache.Default.GetImage("images/scheduling/calendar_32x32.png") },
				CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom
			};
			SetStartDatesBtn.ItemClick += SetStartDatesBtnOnItemClick;

			BulkOperationsBtnPopUpMenu.AddItem(SetStartDatesBtn);

			Toolbar.EndUpdate();
			BarMng.EndInit();
		}

		private async void SetStartDatesBtnOnItemClick(object sender, ItemClickEventArgs e)
		{
			var rows = GridVw.GetSelectedFocusedRowsData<GaugeApplicableModel>();

			if (rows == null || rows.Count == 0)
			{
				return;
			}

			// Duplicate entries in the selection are dropped, so each row is sent to the service
			// once.
			rows = [.. rows.Distinct()];

			if (!rows.Any())
			{
				return;
			}

			var param = new XtraInputBoxArgs
			{
				Caption = "Задать дату",
				Prompt = "Дата",
				DefaultButtonIndex = 0,
				Editor = new DateEdit(),
				DefaultResponse = DateTime.Now.Trunc()
			};

			// A null answer means the box was cancelled, and nothing is changed.
			var answer = XtraInputBox.Show(param);
			if (answer == null)
			{
				return;
			}

			// This check happens before the loading panel appears; the cast is needed because
			// SetStartDateAsync is called on the concrete service type.
			if (Options.CrudService is not GaugeApplicableService crud)
			{
				throw new Exception("Не удалось преобразовать crud");
			}

			try
			{
				GridVw.ShowLoadingPanel();

				var dated = (DateTime)answer;

				// Rows are processed one at a time. For example, with three rows where the second
				// throws, its error is shown with its Id and the third row is still tried.
				foreach (var row in rows)
				{
					try
					{
						var ret = await crud.SetStartDateAsync(row.Id, dated);
						if (!ret)
						{
							// A false result leaves the row's DateBegin as it was.
							continue;
						}

						row.DateBegin = dated;
					}
					catch (Exception exception)
					{
						Program.Log.Error(exception);

						XtraMessageBox.Show($"#{row.Id}: {exception.Message}", "Ошибка изменения даты начала действия", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			finally
			{
				GridVw.HideLoadingPanel();
			}
		}
	}
}
