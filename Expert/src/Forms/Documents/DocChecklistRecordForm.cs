/*
 * Edit form for a checklist document, built on the generic record form and changed only through
 * its overridden hooks. Before load it sets a default date, the allowed file types and two
 * parameter panels: an editable one described by options and a fixed-characteristics control
 * placed on a second tab. SetFillParametersAction then tells each panel which parameter view to
 * fill. After load, the brand, model, frame and config lookups are chained so each list is
 * filtered by the value chosen above it, and pasting into the VIN field can be blocked. The
 * remaining hooks arrange the main fields into a grid and add a toolbar button for claim documents
 * linked to the checklist.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Properties;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Expert.Forms.Documents
{
    public class DocChecklistRecordForm : BaseRecordForm<DocChecklistModel>
    {
        /// <summary>
        /// Created in SetToolbar, so it stays null until the toolbar has been built.
        /// </summary>
        protected BarLargeButtonItem OpenDocClaimsBtn;

        /// <summary>
        /// Each constructor hands a fresh DocChecklistsCrudService to the base form; they differ
        /// only in whether they start from nothing, an id or a given record.
        /// </summary>
        public DocChecklistRecordForm(BaseRecordFormOptions parameters = null) : base(new DocChecklistsCrudService(), parameters)
        {
        }

        public DocChecklistRecordForm(int id, BaseRecordFormOptions parameters = null) : base(new DocChecklistsCrudService(), id, parameters)
        {
        }

        public DocChecklistRecordForm(DocChecklistModel record, BaseRecordFormOptions parameters = null) : base(new DocChecklistsCrudService(), record, parameters)
        {
        }

        /// <summary>
        /// Every step here changes Options or the parameter tabs, and the base hook is called only
        /// at the end, after all of them are in place.
        /// </summary>
        protected override Task BeforeFormOnLoadAsync()
        {
            // Options is null when a constructor received no parameters, so it is created here
            // before any field is assigned.
            Options ??= new BaseRecordFormOptions();
            (Options.DefaultValues ??= new Dictionary<string, object>()).AddOrUpdate("Dated", DateTime.Now.Trunc());
            // FilesParameters is replaced outright, so any file settings passed in by the caller
            // are discarded.
            Options.FilesParameters = new BaseRecordFormFilesParameters()
            {
                HasFiles = true,
                AvailableFileTypeNames = [FileType.СканПаспорта, FileType.Фотография],
            };
            // A supplied ParametersOptions object is kept, but the fields below overwrite its
            // values, and its editability follows the form-level Options.Editable.
            Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
            Options.ParametersOptions.HasParameters = true;
            Options.ParametersOptions.Editable = Options.Editable;
            Options.ParametersOptions.SourceTypes = [SourceType.ДокументЧекЛист];
            Options.ParametersOptions.ParametersListControlType = typeof(DocChecklistParametersControl);
            Options.ParametersOptions.HeightAdd = 0;
            Options.ParametersOptions.TabTitle = "Изменяемые характеристики";
            // Any name other than "Const" makes SetFillParametersAction choose
            // ИзменяемыеХарактеристики, so this panel gets that view.
            Options.ParametersOptions.LogicalName = "Editable";

            // The fixed-characteristics control is built by hand on the second tab page. Its
            // LogicalName "Const" is what SetFillParametersAction uses to pick
            // ParameterView.УсловноПостоянныеХарактеристики.
            DocChecklistConditionsControl constRecordAdd = new(new BaseRecordFormParametersOptions()
            {
                Editable = Options.Editable,
                HeightAdd = 0,
                SourceTypes = [SourceType.ДокументЧекЛист],
                LogicalName = "Const"
            })
            {
                Dock = DockStyle.Fill
            };

            // Layout is suspended on both controls so the page changes below are applied together,
            // then resumed in reverse order.
            ParametersTabCtrl.SuspendLayout();
            Add2TabPage.SuspendLayout();

            Add2TabPage.Enabled = true;
            Add2TabPage.PageVisible = true;
            Add2TabPage.Text = "Условно постоянные характеристики";
            Add2TabPage.Controls.Add(constRecordAdd);
            // Moving the page to index 0 and selecting it makes the fixed characteristics the
            // first tab shown when the form opens.
            ParametersTabCtrl.TabPages.Move(0, Add2TabPage);
            ParametersTabCtrl.SelectedTabPage = Add2TabPage;

            Add2TabPage.ResumeLayout();
            ParametersTabCtrl.ResumeLayout();
            // Adding the control to RecordAdds is what lets SetFillParametersAction reach it along
            // with the other panels.
            RecordAdds.Add(constRecordAdd);
            return base.BeforeFormOnLoadAsync();
        }

        protected override void SetFillParametersAction()
        {
            // For example, with panels named "Const" and "Editable", the first gets
            // УсловноПостоянныеХарактеристики and the second ИзменяемыеХарактеристики; each lambda
            // captures its own loop-scoped parameterView.
            foreach (var recordAdd in RecordAdds)
            {
                ParameterView parameterView = recordAdd.LogicalName == "Const" ? ParameterView.УсловноПостоянныеХарактеристики : ParameterView.ИзменяемыеХарактеристики;
                recordAdd.SetFillParametersAction(() => new ParameterFillListControlFillPayload()
                {
                    ParameterView = parameterView
                });
            }
            // The base call comes after the per-panel fill actions have been set.
            base.SetFillParametersAction();
        }


        protected override async Task AfterFormOnLoad()
        {
            BaseSearchLookUpEdit<VehicleBrandModel> brandCtrl = DataLayout.GetLookup<VehicleBrandModel>("BrandId");
            BaseSearchLookUpEdit<VehicleModelModel> modelCtrl = DataLayout.GetLookup<VehicleModelModel>("ModelId");
            BaseSearchLookUpEdit<VehicleFrameModel> frameCtrl = DataLayout.GetLookup<VehicleFrameModel>("FrameId");
            BaseSearchLookUpEdit<VehicleConfigModel> configCtrl = DataLayout.GetLookup<VehicleConfigModel>("ConfigId");
            // All four lookups defer loading their lists until the dropdown opens.
            brandCtrl.Options.LoadDataOnPopup = true;
            modelCtrl.Options.LoadDataOnPopup = true;
            frameCtrl.Options.LoadDataOnPopup = true;
            configCtrl.Options.LoadDataOnPopup = true;
            // " 1=0 " matches no rows, so the model, frame and config lists start empty until a
            // parent value is known.
            modelCtrl.Options.QueryConditions = " 1=0 ";
            frameCtrl.Options.QueryConditions = " 1=0 ";
            configCtrl.Options.QueryConditions = " 1=0 ";
            // For an existing record, each child list is filtered by the parent id already stored.
            // For example, BrandId 7 with ModelId 0 filters models by brand 7, while the frame and
            // config lists stay on " 1=0 ".
            if (Record != null)
            {
                if (Record.BrandId > 0)
                {
                    modelCtrl.Options.QueryConditions = " BrandId = @BrandId ";
                    modelCtrl.Options.QueryParameters.AddOrUpdate("BrandId", Record.BrandId);
                }
                if (Record.ModelId > 0)
                {
                    frameCtrl.Options.QueryConditions = " ModelId = @ModelId ";
                    frameCtrl.Options.QueryParameters.AddOrUpdate("ModelId", Record.ModelId);
                }
                if (Record.FrameId > 0)
                {
                    configCtrl.Options.QueryConditions = " FrameId = @FrameId ";
                    configCtrl.Options.QueryParameters.AddOrUpdate("FrameId", Record.FrameId);
                }
            }
            // A new brand reloads the models for that brand and clears frame and config, since
            // their earlier choices belonged to the previous brand.
            brandCtrl.EditValueChanged += async (sender, _) =>
            {
                if (sender is not BaseSearchLookUpEdit<VehicleBrandModel> brandCtr) return;
                modelCtrl.Options.QueryConditions = " BrandId = @BrandId ";
                modelCtrl.Options.QueryParameters.AddOrUpdate("BrandId", brandCtr.EditValue);
                await modelCtrl.LoadDataAsync();
                frameCtrl.ClearData(true);
                configCtrl.ClearData(true);
            };
            // A new model reloads the frames for that model and clears config, one level below.
            modelCtrl.EditValueChanged += async (sender, _) =>
            {
                if (sender is not BaseSearchLookUpEdit<VehicleModelModel> modelCtr) return;
                frameCtrl.Options.QueryConditions = " ModelId = @ModelId ";
                frameCtrl.Options.QueryParameters.AddOrUpdate("ModelId", modelCtr.EditValue);
                await frameCtrl.LoadDataAsync();
                configCtrl.ClearData(true);
            };
            // Frame is the last parent in the chain, so a change here only reloads the config
            // list.
            frameCtrl.EditValueChanged += async (sender, _) =>
            {
                if (sender is not BaseSearchLookUpEdit<VehicleFrameModel> frameCtr) return;
                configCtrl.Options.QueryConditions = " FrameId = @FrameId ";
                configCtrl.Options.QueryParameters.AddOrUpdate("FrameId", frameCtr.EditValue);
                await configCtrl.LoadDataAsync();
            };
            // The system options are read on every form load. When VinClipboard is false, the VIN
            // editor ignores Ctrl+V, Shift+Insert and the context-menu key.
            var sysOptions = await new SysOptionsCrudService().GetCurrentAsync();
            if (!sysOptions.VinClipboard)
            {
                if (DataLayout.GetControlByFieldName("Vin") is TextEdit vinCtrl)
                {
                    vinCtrl.KeyDown += (_, args) =>
                    {
                        if (args is { Control: true, KeyCode: Keys.V } or { Shift: true, KeyCode: Keys.Insert })
                        {
                            args.SuppressKeyPress = true;
                        }
                        if (args.KeyCode == Keys.Apps)
                        {
                            args.Handled = true;
                        }
                    };
                    // An empty ContextMenuStrip takes the place of the editor's usual menu, so no
                    // paste command is offered by right-click.
                    vinCtrl.ContextMenuStrip = new ContextMenuStrip();
                }
            }
            // The base hook runs last, after the lookups and the VIN editor have been set up.
            await base.AfterFormOnLoad();
        }

        protected override void SetDataLayout()
        {
            // The base builds the layout items first; this override only rearranges them and
            // changes the size limits.
            base.SetDataLayout();
            DataLayout.SuspendLayout();
            DataLayout.BeginUpdate();
            // The height is capped at 160 while the existing maximum width is kept.
            DataLayout.MaximumSize = new Size(DataLayout.MaximumSize.Width, 160);
            var parentGroup = DataLayout.GetItemByFieldName("Dated").Parent;
            // The group holding Dated is switched to table mode, and every row of it is given an
            // absolute size.
            parentGroup.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            foreach (DevExpress.XtraLayout.RowDefinition rowDefinition in parentGroup.OptionsTableLayoutGroup.RowDefinitions)
            {
                rowDefinition.SizeType = SizeType.Absolute;
            }
            // Resulting grid: row 0 Dated | LaboratoryAddressId, row 1 BrandId | ModelId, row 2
            // FrameId | ConfigId, row 3 Vin alone, row 4 DriveType | TransmissionType.
            DataLayout.GetItemByFieldName("Dated").OptionsTableLayoutItem.ColumnIndex = 0;
            DataLayout.GetItemByFieldName("Dated").OptionsTableLayoutItem.RowIndex = 0;
            DataLayout.GetItemByFieldName("LaboratoryAddressId").OptionsTableLayoutItem.ColumnIndex = 1;
            DataLayout.GetItemByFieldName("LaboratoryAddressId").OptionsTableLayoutItem.RowIndex = 0;
            DataLayout.GetItemByFieldName("BrandId").OptionsTableLayoutItem.ColumnIndex = 0;
            DataLayout.GetItemByFieldName("BrandId").OptionsTableLayoutItem.RowIndex = 1;
            DataLayout.GetItemByFieldName("ModelId").OptionsTableLayoutItem.ColumnIndex = 1;
            DataLayout.GetItemByFieldName("ModelId").OptionsTableLayoutItem.RowIndex = 1;
            DataLayout.GetItemByFieldName("FrameId").OptionsTableLayoutItem.ColumnIndex = 0;
            DataLayout.GetItemByFieldName("FrameId").OptionsTableLayoutItem.RowIndex = 2;
            DataLayout.GetItemByFieldName("ConfigId").OptionsTableLayoutItem.ColumnIndex = 1;
            DataLayout.GetItemByFieldName("ConfigId").OptionsTableLayoutItem.RowIndex = 2;
            DataLayout.GetItemByFieldName("Vin").OptionsTableLayoutItem.ColumnIndex = 0;
            DataLayout.GetItemByFieldName("Vin").OptionsTableLayoutItem.RowIndex = 3;
            DataLayout.GetItemByFieldName("DriveType").OptionsTableLayoutItem.ColumnIndex = 0;
            DataLayout.GetItemByFieldName("DriveType").OptionsTableLayoutItem.RowIndex = 4;
            DataLayout.GetItemByFieldName("TransmissionType").OptionsTableLayoutItem.ColumnIndex = 1;
            DataLayout.GetItemByFieldName("TransmissionType").OptionsTableLayoutItem.RowIndex = 4;
            DataLayout.EndUpdate();
            // ResumeLayout(false) skips an immediate layout pass; the minimum size is set
            // afterwards.
            DataLayout.ResumeLayout(false);
            DataLayout.MinimumSize = new Size(300, UiExts.ZoomToHeight(150, 190, 215));
        }

        protected override void SetToolbar()
        {
            // The base toolbar is built first, so index 5 below refers to a position among its
            // existing links.
            base.SetToolbar();
            BarMng.BeginInit();
            Toolbar.BeginUpdate();
            OpenDocClaimsBtn = new BarLargeButtonItem(BarMng, "Документы\n заявителей")
            {
                PaintStyle = BarItemPaintStyle.CaptionGlyph,
                Name = nameof(OpenDocClaimsBtn)
            };
            // Icon size and caption placement both follow the ShowSmallIcons setting: small icons
            // get captions on the right, large ones underneath.
            OpenDocClaimsBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? Resources.claim_16 : Resources.claim_32;
            OpenDocClaimsBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
            OpenDocClaimsBtn.ItemClick += OpenDocClaimsBtnOnItemClick;
            // Inserting at index 5 shifts later links one place; the true argument begins a new
            // group at this button.
            Toolbar.LinksPersistInfo.Insert(5, new LinkPersistInfo(OpenDocClaimsBtn, true));
            Toolbar.EndUpdate();
            BarMng.EndInit();
        }

        /// <summary>
        /// As an event handler this is async void. It does nothing without a record or when the
        /// record's Id is 0, and otherwise passes a single-element id array.
        /// </summary>
        private async void OpenDocClaimsBtnOnItemClick(object sender, ItemClickEventArgs e)
        {
            if (Record == null || Record.Id == 0) return;
            await UiExts.OpenDocClaimsFormFromDocCheckListAsync([Record.Id]);
        }
    }
}
