/*
 * Record form for CustomerModel that adds a Fill toolbar button for looking up details through
 * DaDataService. Clicking the button's main part searches companies by INN or OGRN, and its
 * drop-down menu holds one item that searches banks by BIK. Each lookup shows its results in a
 * ChooseItemForm and copies the first chosen item's fields into Record. Any failure is logged and
 * shown in a message box, and the loading panel is hidden on every path.
 */
using DevExpress.Images;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;

using Expert.Controls;
using Expert.Models;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;

using ExpertModels;

using System;
using System.Linq;
using System.Windows.Forms;

namespace Expert.Forms.Refs
{
	public class CustomersRecordForm : BaseRecordForm<CustomerModel>
	{
		protected BarLargeButtonItem FillBtn;
		protected PopupMenu FillBtnPopUpMenu;
		protected BarButtonItem FillBankBtn;

		public CustomersRecordForm(IBaseCrudService<CustomerModel> crud, BaseRecordFormOptions parameters = null)
			: base(crud, parameters)
		{ }

		public CustomersRecordForm(IBaseCrudService<CustomerModel> crud, int id, BaseRecordFormOptions parameters = null)
			: base(crud, id, parameters)
		{ }

		public CustomersRecordForm(IBaseCrudService<CustomerModel> crud, CustomerModel record, BaseRecordFormOptions parameters = null)
			: base(crud, record, parameters)
		{ }

		protected override void SetToolbar()
		{
			// The base toolbar must exist first, because the new button is inserted at position 3
			// among its links.
			base.SetToolbar();

			// These begin calls batch the toolbar changes and stay paired with the EndUpdate and
			// EndInit at the end of the method.
			BarMng.BeginInit();
			Toolbar.BeginUpdate();

			FillBtn = new BarLargeButtonItem(BarMng, "Заполнить")
			{
				PaintStyle = BarItemPaintStyle.CaptionGlyph,
				Name = nameof(FillBtn),
				ImageOptions = { Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/format/fillbackground_16x16.png") : ImageResourceCache.Default.GetImage("images/format/fillbackground_32x32.png") },
				CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom
			};
			FillBtn.ItemClick += FillBtnOnItemClick;

			// DropDown style with ActAsDropDown off splits the button: its main part raises
			// ItemClick for the INN/OGRN lookup, and its arrow opens FillBtnPopUpMenu.
			FillBtn.ButtonStyle = BarButtonStyle.DropDown;
			FillBtn.ActAsDropDown = false;

			FillBtnPopUpMenu = new PopupMenu(BarMng) { Name = nameof(FillBtnPopUpMenu) };
			FillBtn.DropDownControl = FillBtnPopUpMenu;

			Toolbar.LinksPersistInfo.Insert(3, new LinkPersistInfo(FillBtn, true));

			FillBankBtn = new BarButtonItem
			{
				Name = nameof(FillBankBtn),
				Caption = "Заполнить банк по БИК"
			};
			FillBankBtn.ItemClick += FillBankBtnOnItemClick;

			FillBtnPopUpMenu.BeginInit();
			FillBtnPopUpMenu.LinksPersistInfo.AddRange([new LinkPersistInfo(FillBankBtn)]);
			FillBtnPopUpMenu.EndInit();

			Toolbar.EndUpdate();
			BarMng.EndInit();
		}

		/// <summary>
		/// Requires Record.BankBik to be filled. A blank BIK throws into the local catch, so the
		/// user only sees the message. The finally block hides the loading panel even after a
		/// cancel or an empty choice.
		/// </summary>
		private async void FillBankBtnOnItemClick(object sender, ItemClickEventArgs e)
		{
			var handle = ShowLoadingPanel();

			try
			{
				if (string.IsNullOrWhiteSpace(Record?.BankBik))
				{
					throw new ArgumentException("Поле Банк, БИК не заполнено");
				}

				var sel = new ChooseItemForm<BankModel>(await DaDataService.GetBanksAsync(Record.BankBik)) { Text = "Поиск Банка по БИК" };
				if (sel.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				// Only the first selected bank is used; its Bik, Name and Account overwrite the
				// three bank fields of Record.
				var ret = sel.Result.FirstOrDefault();
				if (ret == null)
				{
					return;
				}

				Record.BankBik = ret.Bik;
				Record.BankName = ret.Name;
				Record.BankCA = ret.Account;
			}
			catch (Exception exception)
			{
				Program.Log.Error(exception);
				XtraMessageBox.Show(exception.Message);
			}
			finally
			{
				HideLoadingPanel(handle);
			}
		}

		/// <summary>
		/// Virtual so subclasses can replace the lookup. At least one of INN or OGRN must be
		/// filled; a null Record also fails this check, so Record is non-null past it.
		/// </summary>
		protected virtual async void FillBtnOnItemClick(object sender, ItemClickEventArgs e)
		{
			var handle = ShowLoadingPanel();

			try
			{
				if (string.IsNullOrWhiteSpace(Record?.Inn) && string.IsNullOrWhiteSpace(Record?.Ogrn))
				{
					throw new ArgumentException("Поле ИНН или ОГРН не заполнено");
				}

				// INN wins when both are present. For example, a blank Inn with a filled Ogrn
				// queries by Ogrn, and both filled queries by Inn.
				var sel = new ChooseItemForm<CustomerModel>(await DaDataService.GetCustomersAsync(string.IsNullOrWhiteSpace(Record.Inn) ? Record.Ogrn : Record.Inn)) { Text = "Поиск ЮрЛица по ИНН/ОГРН" };
				if (sel.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				var ret = sel.Result.FirstOrDefault();
				if (ret == null)
				{
					return;
				}

				// Copies thirteen fields from the chosen company over whatever Record held,
				// including the INN and OGRN used for the search.
				Record.Name = ret.Name;
				Record.FullName = ret.FullName;
				Record.Inn = ret.Inn;
				Record.Kpp = ret.Kpp;
				Record.Ogrn = ret.Ogrn;
				Record.Okpo = ret.Okpo;
				Record.Address = ret.Address;
				Record.Boss = ret.Boss;
				Record.BossRod = ret.BossRod;
				Record.BossPosition = ret.BossPosition;
				Record.BossPositionRod = ret.BossPositionRod;
				Record.BossShort = ret.BossShort;
				Record.BossShortRod = ret.BossShortRod;
			}
			catch (Exception exception)
			{
				Program.Log.Error(exception);
				XtraMessageBox.Show(exception.Message);
			}
			finally
			{
				HideLoadingPanel(handle);
			}
		}
	}
}
