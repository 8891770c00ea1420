/*
 * Edits a single claim document: it builds the field layout, wires chained lookups, fills photo
 * slots from the linked checklist and adds toolbar actions for opening checklists, refilling
 * photos, previewing reports and exporting them. The class overrides hooks of BaseRecordForm.
 * BeforeFormOnLoadAsync sets defaults, file types and an extra tab holding a parameters control.
 * SetDataLayout registers custom editors and a three-column table layout, AfterFormOnLoad sets
 * lookup filters and change handlers, and SetToolbar adds the buttons. Brand narrows models and
 * model narrows frames, while laboratory narrows checklists and renumbers the document. The chosen
 * checklist supplies comments, configuration name and up to MaxPhotoCount photo ids, which are
 * written by name into Photo1Id..Photo8Id through SetValue.
 */
using Dapper;
using DevExpress.XtraBars;
using DevExpress.XtraDataLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraSpreadsheet.DocumentFormats;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTab;
using Expert.Controls;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.ParametersControls;
using Expert.Properties;
using Expert.Reports;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Expert.Forms.Documents;

/// <summary>
/// Record form for DocClaimModel; every constructor hands a new DocClaimsService to the base form
/// as its crud service.
/// </summary>
public class DocClaimRecordForm : BaseRecordForm<DocClaimModel>
{
    /// <summary>
    /// Creates the form without a record id; the optional options go straight to the base form.
    /// </summary>
    public DocClaimRecordForm(BaseRecordFormOptions parameters = null) :
        base(new DocClaimsService(), parameters)
    {
    }

    /// <summary>
    /// Opens the claim with the given id through the base form and DocClaimsService.
    /// </summary>
    public DocClaimRecordForm(int id, BaseRecordFormOptions parameters = null) :
        base(new DocClaimsService(), id, parameters)
    {
    }

    /// <summary>
    /// Wraps an already built record instance instead of loading one by id.
    /// </summary>
    public DocClaimRecordForm(DocClaimModel record, BaseRecordFormOptions parameters = null) :
        base(new DocClaimsService(), record, parameters)
    {
    }

    /// <summary>
    /// Prepares options and the extra tab before the base load runs, so the base sees the defaults
    /// and file settings set here.
    /// </summary>
    protected override Task BeforeFormOnLoadAsync()
    {
        // Options and its default-values dictionary may be null when a constructor got no
        // parameters, so both are created on demand before anything is written to them.
        Options ??= new BaseRecordFormOptions();
        Options.DefaultValues ??= new Dictionary<string, object>();
        // Dated defaults to the current moment passed through Trunc; AddOrUpdate overwrites any
        // Dated default a caller supplied.
        Options.DefaultValues.AddOrUpdate("Dated", DateTime.Now.Trunc());
        // Replaces any caller-supplied file settings: attachments are turned on and limited to the
        // three listed file types.
        Options.FilesParameters = new BaseRecordFormFilesParameters
        {
            HasFiles = true,
            AvailableFileTypeNames =
            [
                FileType.Фотография,
                FileType.СканПаспорта,
                FileType.Макет
            ]
        };

        // Layout is suspended while the tab is added and moved, so the tab control is laid out
        // once at ResumeLayout.
        TabCtrl.SuspendLayout();
        var resultsTabPage = new XtraTabPage
        {
            Text = "Результаты"
        };
        TabCtrl.TabPages.AddRange([resultsTabPage]);
        // Moves the new tab to index 1, so it sits right after the first tab rather than at the
        // end of the list.
        TabCtrl.TabPages.Move(1, resultsTabPage);
        resultsTabPage.Dock = DockStyle.Fill;
        TabCtrl.ResumeLayout();

        // The parameters control inherits the form's Editable flag; adding it to RecordAdds lets
        // SetFillParametersAction give it the fill delegate.
        _parametersControl = new DocClaimParametersControl(new BaseRecordFormParametersOptions
            { Editable = Options.Editable });
        _parametersControl.Dock = DockStyle.Fill;
        resultsTabPage.Controls.Add(_parametersControl);
        RecordAdds.Add(_parametersControl);

        return base.BeforeFormOnLoadAsync();
    }

    protected override void SetFillParametersAction()
    {
        // The lambda reads Record each time it is invoked, so the payload carries the document
        // date current at fill time, not at registration; with no record Dated is null.
        foreach (var recordAdd in RecordAdds)
            recordAdd.SetFillParametersAction(() => new ParameterFillListControlFillPayload
            {
                Dated = Record?.Dated
            });

        base.SetFillParametersAction();
    }

    #region Template

    /// <summary>
    /// Toolbar buttons and drop-down menus created in SetToolbar. SetDocumentEditable reads
    /// RefillPhotosBtn, so SetToolbar must have run first.
    /// </summary>
    protected BarLargeButtonItem OpenDocCheckListsBtn;
    protected BarLargeButtonItem RefillPhotosBtn;
    protected BarLargeButtonItem ViewTemplateBtn;
    protected PopupMenu ViewTemplateBtnPopUpMenu;
    protected BarLargeButtonItem DownloadTemplateBtn;
    protected PopupMenu DownloadTemplateBtnPopUpMenu;
    /// <summary>
    /// Options used to build each of the photo lookups; the checklist handlers update its
    /// CheckListId query parameter to match the record's checklist.
    /// </summary>
    protected BaseSearchLookUpEditOptions<FileModel> PhotosSearchLookUpEditOptions;
    private DocClaimParametersControl _parametersControl;

    /// <summary>
    /// Places the layout item bound to fieldName in a table cell, changing spans only when they are
    /// given. Example: ("CheckListComments", 1, 14, 2) puts it at column 1, row 14, spanning
    /// columns 1 and 2. The field must have an item in DataLayout.
    /// </summary>
    private void SetColRow(string fieldName, int col, int row, int? colSpan = null, int? rowSpan = null)
    {
        var item = DataLayout.GetItemByFieldName(fieldName);
        item.OptionsTableLayoutItem.ColumnIndex = col;
        item.OptionsTableLayoutItem.RowIndex = row;
        if (colSpan != null) item.OptionsTableLayoutItem.ColumnSpan = colSpan.Value;
        if (rowSpan != null) item.OptionsTableLayoutItem.RowSpan = rowSpan.Value;
    }

    /// <summary>
    /// Registers one non-editable search lookup per photo slot, all built from
    /// PhotosSearchLookUpEditOptions. The query keeps files linked through files_sources with
    /// source doc_checklists to the checklist id and whose x.[Type] is 18. When the record has no
    /// checklist, the parameter is null, and the SQL equality with NULL matches no file.
    /// </summary>
    protected virtual void SetPhotoControls()
    {
        PhotosSearchLookUpEditOptions = new BaseSearchLookUpEditOptions<FileModel>
        {
            CrudService = new FilesCrudService(),
            DisplayMember = nameof(FileModel.Filename),
            Editable = false,
            Hidden =
            [
                nameof(FileModel.MimeType),
                nameof(FileModel.Type)
            ],
            QueryConditions = @"
                    EXISTS
                         (SELECT NULL
                          FROM files_sources fs
                          WHERE fs.Source = 'doc_checklists' AND fs.FileId = x.Id AND fs.SourceId = @CheckListId)
                    AND x.[Type] = 18 ",
            QueryParameters = new Dictionary<string, object>
                { { "CheckListId", Record?.CheckListId } },
            LoadDataOnPopup = true
        };
        // Produces keys Photo1Id through Photo8Id, the same names that SetColRow, SetValue and
        // ClearPhotos use elsewhere in this form.
        for (var i = 1; i <= MaxPhotoCount; i++)
            Options.CustomControls.Add($"Photo{i}Id".Replace("1", i.ToString()), new BaseRecordFormControl
            {
                Control = new BaseSearchLookUpEdit<FileModel>(PhotosSearchLookUpEditOptions)
            });
    }

    /// <summary>
    /// Number of photo slots handled here. It bounds every Photo{i}Id loop and caps the fill counts
    /// through Math.Min, so changing it changes which property names are built.
    /// </summary>
    private const int MaxPhotoCount = 8;

    /// <summary>
    /// Custom editors are registered before calling base.SetDataLayout, and the table placement
    /// runs after it because it looks up items in the built DataLayout.
    /// </summary>
    protected override void SetDataLayout()
    {
        // Dictionary.Add throws on a duplicate key, so each name, including the photo keys from
        // SetPhotoControls, can be added only once per Options instance.
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();
        // The client, its document and its address get multi-line memo editors (BaseMemoEdit with
        // argument 5) instead of the default editors.
        Options.CustomControls.Add(nameof(DocClaimModel.ClientDocument), new BaseRecordFormControl
            { Control = new BaseMemoEdit(5) });
        Options.CustomControls.Add(nameof(DocClaimModel.ClientAddress), new BaseRecordFormControl
            { Control = new BaseMemoEdit(5) });
        Options.CustomControls.Add(nameof(DocClaimModel.Client), new BaseRecordFormControl
            { Control = new BaseMemoEdit(5) });
        SetPhotoControls();
        base.SetDataLayout();

        // BeginUpdate/EndUpdate and SuspendLayout/ResumeLayout bracket all repositioning, so the
        // layout is recalculated once at the end.
        DataLayout.SuspendLayout();
        DataLayout.BeginUpdate();

        //Tableize Постановка задачи
        var parentLayoutGroup1 = DataLayout.GetItemByFieldName(nameof(DocClaimModel.Dated)).Parent;
        // The group is found through the Dated item, so every field placed below is expected to
        // sit in that same group. Rows are sized to their content.
        parentLayoutGroup1.LayoutMode = LayoutMode.Table;
        foreach (RowDefinition rowDefinition in parentLayoutGroup1.OptionsTableLayoutGroup.RowDefinitions)
            rowDefinition.SizeType = SizeType.AutoSize;
        // A 34 percent column is added, then every column definition is set to 33 percent, giving
        // all columns the same share; the placements below use column indexes 0 to 2.
        parentLayoutGroup1.OptionsTableLayoutGroup.ColumnDefinitions.Add(
            new ColumnDefinition(parentLayoutGroup1, 34, SizeType.Percent));
        foreach (ColumnDefinition columnDefinition in parentLayoutGroup1.OptionsTableLayoutGroup.ColumnDefinitions)
        {
            columnDefinition.SizeType = SizeType.Percent;
            columnDefinition.Width = 33;
        }

        // Row 0 holds number, date and laboratory. Rows 1 and 2 hold the check flag, broker, type
        // and client data. Rows 3 to 12 hold vehicle lookups in column 0 and technical values in
        // column 1, with photo slots 1 to 8 in column 2 on rows 3 to 10. Row 13 is left empty. Row
        // 14 holds the status and the checklist comments across two columns.
        SetColRow(nameof(DocClaimModel.No), 0, 0);
        SetColRow(nameof(DocClaimModel.Dated), 1, 0);
        SetColRow(nameof(DocClaimModel.LaboratoryId), 2, 0);

        SetColRow(nameof(DocClaimModel.Checked), 0, 1);
        SetColRow(nameof(DocClaimModel.BrokerId), 1, 1);
        SetColRow(nameof(DocClaimModel.ClaimType), 2, 1);

        SetColRow(nameof(DocClaimModel.Client), 0, 2);
        SetColRow(nameof(DocClaimModel.ClientDocument), 1, 2);
        SetColRow(nameof(DocClaimModel.ClientAddress), 2, 2);

        SetColRow(nameof(DocClaimModel.Ogrn), 1, 3);
        SetColRow(nameof(DocClaimModel.Photo1Id), 2, 3);

        SetColRow(nameof(DocClaimModel.BrandId), 0, 4);
        SetColRow(nameof(DocClaimModel.ReleaseYear), 1, 4);
        SetColRow(nameof(DocClaimModel.Photo2Id), 2, 4);

        SetColRow(nameof(DocClaimModel.ModelId), 0, 5);
        SetColRow(nameof(DocClaimModel.Vin), 1, 5);
        SetColRow(nameof(DocClaimModel.Photo3Id), 2, 5);

        SetColRow(nameof(DocClaimModel.FrameId), 0, 6);
        SetColRow(nameof(DocClaimModel.EngineCapacity), 1, 6);
        SetColRow(nameof(DocClaimModel.Photo4Id), 2, 6);

        SetColRow(nameof(DocClaimModel.EngineId), 0, 7);
        SetColRow(nameof(DocClaimModel.Power), 1, 7);
        SetColRow(nameof(DocClaimModel.Photo5Id), 2, 7);

        SetColRow(nameof(DocClaimModel.CategoryId), 0, 8);
        SetColRow(nameof(DocClaimModel.MaxWeight), 1, 8);
        SetColRow(nameof(DocClaimModel.Photo6Id), 2, 8);

        SetColRow(nameof(DocClaimModel.CheckListId), 0, 9);
        SetColRow(nameof(DocClaimModel.EquipedWeight), 1, 9);
        SetColRow(nameof(DocClaimModel.Photo7Id), 2, 9);

        SetColRow(nameof(DocClaimModel.ConfigName), 0, 10);
        SetColRow(nameof(DocClaimModel.Photo8Id), 2, 10);

        SetColRow(nameof(DocClaimModel.GlonassId), 0, 11);

        SetColRow(nameof(DocClaimModel.GlonassModel), 0, 12);

        SetColRow(nameof(DocClaimModel.StatusId), 0, 14);
        SetColRow(nameof(DocClaimModel.CheckListComments), 1, 14, 2);
        // Checklist comments and configuration name are only written by the checklist handler in
        // AfterFormOnLoad, so their editors are made read-only and disabled; a control that is not
        // a BaseEdit is left untouched.
        if (DataLayout.GetControlByFieldName(nameof(DocClaimModel.CheckListComments)) is BaseEdit checkListCommentsEdit)
        {
            checkListCommentsEdit.Properties.ReadOnly = true;
            checkListCommentsEdit.Enabled = false;
            checkListCommentsEdit.ReadOnly = true;
        }

        if (DataLayout.GetControlByFieldName(nameof(DocClaimModel.ConfigName)) is BaseEdit configNameEdit)
        {
            configNameEdit.Properties.ReadOnly = true;
            configNameEdit.Enabled = false;
            configNameEdit.ReadOnly = true;
        }

        // Closes the update bracket opened above; ResumeLayout(false) skips an immediate layout
        // pass.
        DataLayout.EndUpdate();
        DataLayout.ResumeLayout(false);
    }

    /// <summary>
    /// Seeds lookup filters from the loaded record, attaches change handlers that keep dependent
    /// lookups in step, then calls the base. Each GetLookup call is expected to find its field.
    /// </summary>
    protected override async Task AfterFormOnLoad()
    {
        var brandCtrl = DataLayout.GetLookup<VehicleBrandModel>(nameof(DocClaimModel.BrandId));
        var modelCtrl = DataLayout.GetLookup<VehicleModelModel>(nameof(DocClaimModel.ModelId));
        var frameCtrl = DataLayout.GetLookup<VehicleFrameModel>(nameof(DocClaimModel.FrameId));
        var laboratoryCtrl = DataLayout.GetLookup<LaboratoryModel>(nameof(DocClaimModel.LaboratoryId));
        var checkListCtrl = DataLayout.GetLookup<DocChecklistModel>(nameof(DocClaimModel.CheckListId));
        // These four lookups fetch their lists when opened, so a filter changed before opening is
        // used at that point.
        brandCtrl.Options.LoadDataOnPopup = true;
        modelCtrl.Options.LoadDataOnPopup = true;
        frameCtrl.Options.LoadDataOnPopup = true;
        checkListCtrl.Options.LoadDataOnPopup = true;

        // ' 1=0 ' is always false, so the model and frame lists stay empty until a brand or model
        // is known.
        modelCtrl.Options.QueryConditions = " 1=0 ";
        frameCtrl.Options.QueryConditions = " 1=0 ";

        // Only checklists whose laboratory address belongs to the chosen laboratory are listed;
        // the parameter starts from the record, and a null LaboratoryId matches none.
        checkListCtrl.Options.QueryConditions = @" 
            EXISTS
                (SELECT NULL
                FROM laboratories_address la
                WHERE la.Id = x.LaboratoryAddressId AND la.LaboratoryId = @LaboratoryId) ";
        checkListCtrl.Options.QueryParameters ??= new Dictionary<string, object>();
        checkListCtrl.Options.QueryParameters.AddOrUpdate("LaboratoryId", Record?.LaboratoryId);

        // For a loaded record the filters are restored from its saved brand and model; a null or
        // non-positive id keeps the empty filter. Example: BrandId 7 sets ' BrandId = @BrandId '
        // with BrandId = 7.
        if (Record != null)
        {
            if (Record.BrandId is > 0)
            {
                modelCtrl.Options.QueryConditions = " BrandId = @BrandId ";
                modelCtrl.Options.QueryParameters.AddOrUpdate("BrandId", Record.BrandId);
            }

            if (Record.ModelId is > 0)
            {
                frameCtrl.Options.QueryConditions = $" ModelId = @ModelId ";
                frameCtrl.Options.QueryParameters.AddOrUpdate("ModelId", Record.ModelId);
            }

            // Points the photo lookups at the record's checklist; with no positive CheckListId the
            // value from SetPhotoControls remains.
            if (Record.CheckListId is > 0)
                PhotosSearchLookUpEditOptions.QueryParameters.AddOrUpdate("CheckListId", Record.CheckListId);
        }

        // A new brand refilters and reloads the models, then clears the frame lookup because
        // frames of the old model no longer fit. The selected model is not reset here.
        brandCtrl.EditValueChanged += async (sender, _) =>
        {
            if (sender is not BaseSearchLookUpEdit<VehicleBrandModel> brandCtrl) return;
            modelCtrl.Options.QueryConditions = $" BrandId = @BrandId ";
            modelCtrl.Options.QueryParameters.AddOrUpdate("BrandId", brandCtrl.EditValue);
            await modelCtrl.LoadDataAsync();
            frameCtrl.ClearData(true);
        };
        // A new model refilters and reloads the frames; the chosen frame itself is left as it is.
        modelCtrl.EditValueChanged += async (sender, _) =>
        {
            if (sender is not BaseSearchLookUpEdit<VehicleModelModel> modelCtrl) return;
            frameCtrl.Options.QueryConditions = $" ModelId = @ModelId ";
            frameCtrl.Options.QueryParameters.AddOrUpdate("ModelId", modelCtrl.EditValue);
            await frameCtrl.LoadDataAsync();
        };
        // A new laboratory clears the chosen checklist, reloads checklists for that laboratory
        // and, if the record has a positive LaboratoryId, assigns the next document number.
        laboratoryCtrl.EditValueChanged += async (sender, _) =>
        {
            if (sender is not BaseSearchLookUpEdit<LaboratoryModel> laboratoryCtrl) return;
            checkListCtrl.EditValue = null;
            checkListCtrl.Options.QueryParameters.AddOrUpdate("LaboratoryId", laboratoryCtrl.EditValue);
            await checkListCtrl.LoadDataAsync();
            if (Record is { LaboratoryId: > 0 })
            {
                // A fresh connection per change, disposed asynchronously when the handler ends;
                // Dapper opens the closed connection for the query.
                await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
                // Record is the Dapper parameter object, so @LaboratoryId comes from
                // Record.LaboratoryId. Numbering is per laboratory: a highest No of 41 gives 42,
                // and with no claims yet isnull gives 0, so the number is 1.
                Record.No = await db.ExecuteScalarAsync<int>($@"SELECT isnull(max(No), 0) + 1 FROM doc_claims where LaboratoryId = @LaboratoryId ", Record);
            }
        };

        // Copies checklist details into the record and refills the photos whenever the selected
        // checklist changes; it does nothing without a record or a SearchLookUpEdit sender.
        checkListCtrl.EditValueChanged += async (sender, _) =>
        {
            if (Record == null) return;
            var lookUpEdit = sender as SearchLookUpEdit;
            if (lookUpEdit == null) return;
            var view = lookUpEdit.Properties.View as GridView;
            // Clearing the checklist clears everything taken from it: comments, configuration
            // name, the photo filter and all eight photo slots.
            if (lookUpEdit.EditValue == null)
            {
                Record.CheckListComments = null;
                Record.ConfigName = null;
                PhotosSearchLookUpEditOptions.QueryParameters.AddOrUpdate("CheckListId", null);
                ClearPhotos();
            }
            else
            {
                // Details come from the focused row of the lookup's grid; if that row is not a
                // DocChecklistModel, the handler stops and nothing taken from the checklist
                // changes.
                if (view.GetRow(view.FocusedRowHandle) is not DocChecklistModel checkList) return;
                Record.CheckListComments = checkList.Comments;
                Record.ConfigName = checkList.ConfigName;
                PhotosSearchLookUpEditOptions.QueryParameters.AddOrUpdate("CheckListId", Record.CheckListId);
                // Passing needClear true empties the slots first, so the all-empty check in
                // SetPhotosFromChecklistAsync passes and the new checklist's photos replace the
                // old ones.
                await SetPhotosFromChecklistAsync(Record.CheckListId, true);
            }
        };

        await base.AfterFormOnLoad();
    }

    /// <summary>
    /// Fills photo slots from the checklist's photos only when all eight slots are empty, so with
    /// needClear false any existing choice is kept. Photos come in ascending Id order: 3 photos
    /// fill Photo1Id to Photo3Id and null the rest, while 11 photos fill all eight with the first
    /// eight by Id.
    /// </summary>
    private async Task SetPhotosFromChecklistAsync(int? recordCheckListId, bool needClear = false)
    {
        if (Record == null) return;
        if (needClear)
            ClearPhotos();
        // Clearing runs before this check, so with needClear true a null or non-positive checklist
        // id still leaves every slot empty.
        if (recordCheckListId == null || recordCheckListId <= 0) return;

        if (Record?.Photo1Id == null && Record?.Photo2Id  == null && Record?.Photo3Id  == null && Record?.Photo4Id  == null && Record?.Photo5Id == null && Record?.Photo6Id  == null && Record?.Photo7Id == null && Record?.Photo8Id  == null)
        {
            var crud = new FilesCrudService();
            // Same filter as the photo lookups, with the id passed as @recordCheckListId through
            // an anonymous object.
            var photos = await crud.GetListAsync(@"
                    EXISTS
                         (SELECT NULL
                          FROM files_sources fs
                          WHERE fs.Source = 'doc_checklists' AND fs.FileId = x.Id AND fs.SourceId = @recordCheckListId)
                    AND x.[Type] = 18 ", new
            {
                recordCheckListId
            }, orderBy: " x.Id asc ");
            // Caps the count at MaxPhotoCount so photos[i - 1] stays in range and extra photos are
            // ignored.
            var max = Math.Min(photos.Count, MaxPhotoCount);
            for (var i = 1; i <= MaxPhotoCount; i++)
            {
                if (i <= max)
                    Record.SetValue($"Photo{i}Id", photos[i - 1].Id);
                else
                    Record.SetValue($"Photo{i}Id", null);
            }
        }
    }

    /// <summary>
    /// Sets every photo slot to null by property name; it does nothing without a record.
    /// </summary>
    private void ClearPhotos()
    {
        if (Record == null) return;
        for (var i = 1; i <= MaxPhotoCount; i++)
            Record.SetValue($"Photo{i}Id", null);
    }

    /// <summary>
    /// Adds four buttons after the base toolbar exists. The insert positions interact: view
    /// inserted at 6 pushes refill to 7, and download at 7 pushes it to 8, so from index 5 the
    /// order is checklist, view, download, refill photos.
    /// </summary>
    protected override void SetToolbar()
    {
        base.SetToolbar();

        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        // Icon and caption placement follow the ShowSmallIcons setting, the same way for each
        // button added here.
        OpenDocCheckListsBtn = new BarLargeButtonItem(BarMng, "Чек-лист")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = nameof(OpenDocCheckListsBtn),
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.checklist_16 : Resources.checklist_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        OpenDocCheckListsBtn.ItemClick += OpenDocCheckListsBtnOnItemClick;
        // The true argument starts a new group before this link; the download link is inserted
        // without it.
        Toolbar.LinksPersistInfo.Insert(5, new LinkPersistInfo(OpenDocCheckListsBtn, true));

        RefillPhotosBtn = new BarLargeButtonItem(BarMng, "Обновить фото")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = nameof(RefillPhotosBtn),
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.photoauto_16 : Resources.photoauto_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom
        };
        RefillPhotosBtn.ItemClick += RefillPhotosBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(6, new LinkPersistInfo(RefillPhotosBtn, true));

        // The main part of the button and every menu item share ViewTemplateBtnOnItemClick; a
        // click on the main part carries no Tag, which the handler treats as the default report.
        ViewTemplateBtn = new BarLargeButtonItem(BarMng, "Просмотр")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = nameof(ViewTemplateBtn),
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons ? Resources.viewfile_16 : Resources.viewfile_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom,
            ButtonStyle = BarButtonStyle.DropDown,
            ActAsDropDown = false,
            DropDownControl = ViewTemplateBtnPopUpMenu = new PopupMenu(BarMng)
            {
                Name = nameof(ViewTemplateBtnPopUpMenu)
            }
        };
        ViewTemplateBtn.ItemClick += ViewTemplateBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(6, new LinkPersistInfo(ViewTemplateBtn, true));
        //Типовые шаблоны
        foreach (TemplateType t in Enum.GetValues<TemplateType>())
        {
            // One item per TemplateType value, captioned by its Display name or, if that is blank,
            // by the enum name; the value goes into Tag for the handler.
            var fName = t.GetAttribute<DisplayAttribute>()?.Name;
            fName = string.IsNullOrWhiteSpace(fName) ? t.ToString("G") : fName;
            var item = ViewTemplateBtnPopUpMenu.AddButton($"View{nameof(TemplateType)}{t:D}Btn",
                fName, tag: t);
            item.ItemClick += ViewTemplateBtnOnItemClick;
        }

        // Only FileType values whose names start with Шаблон get items; firstMenuItem is true just
        // for the first of them, and true is also passed for the final parameters item.
        var firstMenuItem = true;
        foreach (FileType t in Enum.GetValues<FileType>())
            if (t.ToString("G").StartsWith("Шаблон", StringComparison.InvariantCultureIgnoreCase))
            {
                var fName = t.GetAttribute<DisplayAttribute>()?.Name;
                fName = string.IsNullOrWhiteSpace(fName) ? t.ToString("G") : fName;
                var item = ViewTemplateBtnPopUpMenu.AddButton($"View{nameof(FileType)}{t:D}Btn", fName,
                    firstMenuItem,
                    tag: t);
                item.ItemClick += ViewTemplateBtnOnItemClick;
                firstMenuItem = false;
            }

        // The string tag selects ParametersValuesDocClaimReport; the handler checks only that the
        // tag is a string, not its text.
        var allItem = ViewTemplateBtnPopUpMenu.AddButton("ViewAllParametersBtn",
            "Реквизиты и значения",
            true, tag: "parameters");
        allItem.ItemClick += ViewTemplateBtnOnItemClick;

        // Uses icons from the DevExpress image cache instead of project resources; otherwise it is
        // built like the view button.
        DownloadTemplateBtn = new BarLargeButtonItem(BarMng, "Скачать")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = nameof(DownloadTemplateBtn),
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons
                    ? DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/download_16x16.png")
                    : DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/download_32x32.png")
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom,
            ButtonStyle = BarButtonStyle.DropDown,
            ActAsDropDown = false,
            DropDownControl = DownloadTemplateBtnPopUpMenu = new PopupMenu(BarMng)
            {
                Name = nameof(DownloadTemplateBtnPopUpMenu)
            }
        };
        DownloadTemplateBtn.ItemClick += DownloadTemplateBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(7, new LinkPersistInfo(DownloadTemplateBtn));

        //Типовые шаблоны
        foreach (TemplateType t in Enum.GetValues<TemplateType>())
        {
            // Same menu contents as the view menu, with each item wired to the download handler.
            var fName = t.GetAttribute<DisplayAttribute>()?.Name;
            fName = string.IsNullOrWhiteSpace(fName) ? t.ToString("G") : fName;
            var item =
                DownloadTemplateBtnPopUpMenu.AddButton($"Download{nameof(TemplateType)}{t:D}Btn",
                    fName,
                    tag: t);
            item.ItemClick += DownloadTemplateBtnOnItemClick;
        }

        firstMenuItem = true;
        foreach (FileType t in Enum.GetValues<FileType>())
            if (t.ToString("G").StartsWith("Шаблон", StringComparison.InvariantCultureIgnoreCase))
            {
                var fName = t.GetAttribute<DisplayAttribute>()?.Name;
                fName = string.IsNullOrWhiteSpace(fName) ? t.ToString("G") : fName;
                var item = DownloadTemplateBtnPopUpMenu.AddButton($"Download{nameof(FileType)}{t:D}Btn",
                    fName,
                    firstMenuItem,
                    tag: t);
                item.ItemClick += DownloadTemplateBtnOnItemClick;
                firstMenuItem = false;
            }

        var allItem2 = DownloadTemplateBtnPopUpMenu.AddButton("DownloadAllParametersBtn",
            "Реквизиты и значения",
            true, tag: "parameters");
        allItem2.ItemClick += DownloadTemplateBtnOnItemClick;

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    #endregion Template

    /// <summary>
    /// Needs a saved record, so an Id of null or 0 returns; the id is passed as a one-element
    /// collection.
    /// </summary>
    private async void OpenDocCheckListsBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        if (Record?.Id is null or 0) return;
        await UiExts.OpenDocCheckListsFormFromDocClaimAsync([Record.Id]).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds one report from the clicked item's Tag and opens it for the current record; it
    /// refuses while HasRecordChanged is true. Errors are logged and shown, and the loading panel
    /// is hidden in finally on every path.
    /// </summary>
    private async void ViewTemplateBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        if (Record == null) return;
        if (HasRecordChanged)
        {
            XtraMessageBox.Show("Сохраните запись", "Просмотр документов", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        var ioHandle = ShowLoadingPanel();
        try
        {
            var docClaimModels = new List<IDocClaimReport>();
            // A null Tag means the main button was clicked, which gives the default
            // DocClaimReport.
            if (e.Item.Tag == null)
            {
                docClaimModels.Add(new DocClaimReport());
            }
            else
            {
                switch (e.Item.Tag)
                {
                    case TemplateType tT:
                        docClaimModels.Add(new DocClaimReport(tT));
                        break;
                    case FileType fT:
                        docClaimModels.Add(new DocClaimReport(fT));
                        break;
                    case string:
                        docClaimModels.Add(new ParametersValuesDocClaimReport());
                        break;
                    default:
                        // An unknown Tag type throws here and is turned into an error message by
                        // the catch below.
                        throw new Exception("Необработанный тип " + e.Item.Tag.GetType().Name);
                }
            }

            await UiExts.OpenDocClaimsReportsAsync([Record], docClaimModels);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            HideLoadingPanel(ioHandle);
        }
    }

    /// <summary>
    /// Checks for unsaved changes and asks for a target folder, then runs ProcessForm on this
    /// single record with the chosen report. Cancelling the folder dialog returns before the
    /// loading panel is shown.
    /// </summary>
    private void DownloadTemplateBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        if (Record == null) return;
        if (HasRecordChanged)
        {
            XtraMessageBox.Show("Сохраните запись", "Скачивание документов", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return;
        }

        var folderBrowserDialog = new FolderBrowserDialog
        {
            Description = "Выберите папку для выгрузки",
            ShowNewFolderButton = true
        };
        if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;
        var ioHandle = ShowLoadingPanel();
        try
        {
            var docClaimModels = new List<IDocClaimReport>();
            // Attachments are downloaded only for the main button (null Tag); every menu choice
            // sets the flag to false.
            var downloadAttachmentFiles = true;
            if (e.Item.Tag == null)
            {
                docClaimModels.Add(new DocClaimReport());
            }
            else
            {
                switch (e.Item.Tag)
                {
                    case TemplateType tT:
                        docClaimModels.Add(new DocClaimReport(tT));
                        downloadAttachmentFiles = false;
                        break;
                    case FileType fT:
                        docClaimModels.Add(new DocClaimReport(fT));
                        downloadAttachmentFiles = false;
                        break;
                    case string:
                        docClaimModels.Add(new ParametersValuesDocClaimReport());
                        downloadAttachmentFiles = false;
                        break;
                    default:
                        throw new Exception("Необработанный тип " + e.Item.Tag.GetType().Name);
                }
            }

            // ProcessForm takes a record-to-action map; here it holds only this record, mapped to
            // Сформировать.
            var itemsWithModels = new List<DocClaimModel> { Record }.ToDictionary(k => k,
                _ => ToDoActionEnum.Сформировать);
            var subForm = new ProcessForm<DocClaimModel>(itemsWithModels, new ProcessFormParametersModel
            {
                Directory = folderBrowserDialog.SelectedPath,
                Reports = docClaimModels,
                DownloadAttachmentFiles = downloadAttachmentFiles
            }, false)
            {
                Text = "Скачивание документов"
            };
            subForm.ToDoAction += DocClaimListForm.ToDoAction;
            subForm.ShowDialog();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            HideLoadingPanel(ioHandle);
        }
    }

    /// <summary>
    /// Returns true to let the commit go ahead. No record, or a null or empty warning list, passes
    /// without a prompt. Otherwise the warnings are shown one per line, and only Yes lets the
    /// commit continue. It throws if Crud is not a DocClaimsService.
    /// </summary>
    protected override async Task<bool> CheckBeforeCommitAsync()
    {
        if (Record == null) return true;
        if (Crud is not DocClaimsService docClaimsService)
            throw new Exception("Не удалось преобразовать crud");
        var warnings = await docClaimsService.GetWarningsAsync(Record.Id);
        return warnings is not { Count: > 0 } ||
               XtraMessageBox.Show("Продолжить?\r\n" + string.Join("\r\n", warnings), "Проведение документа",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
    }

    /// <summary>
    /// Overwrites all eight photo slots from the checklist whatever they hold now, unlike
    /// SetPhotosFromChecklistAsync; it needs a checklist and an uncommitted document.
    /// </summary>
    private async void RefillPhotosBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        if (Record == null) return;
        var checkListId = Record.CheckListId;
        if (checkListId == null)
        {
            XtraMessageBox.Show("Укажите чек-лист", "Изображения", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        if (Record.IsCommitted())
        {
            XtraMessageBox.Show("Документ проведен. Откатите сначала документ.", "Изображения", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        var ioHandle = ShowLoadingPanel();
        try
        {
            var crud = new FilesCrudService();
            const string queryConditions = @"
                    EXISTS
                         (SELECT NULL
                          FROM files_sources fs
                          WHERE fs.Source = 'doc_checklists' AND fs.FileId = x.Id AND fs.SourceId = @CheckListId)
                    AND x.[Type] = 18 ";

            // Record is passed as the parameters argument; the query's @CheckListId matches the
            // name of its CheckListId property.
            var photos = await crud.GetListAsync(queryConditions, Record, orderBy: " x.Id asc ");
            // Same fill as SetPhotosFromChecklistAsync: the first up to eight photos by ascending
            // Id, and any remaining slots are set to null.
            var max = Math.Min(photos.Count, MaxPhotoCount);
            for (var i = 1; i <= MaxPhotoCount; i++)
            {
                if (i <= max)
                    Record.SetValue($"Photo{i}Id", photos[i - 1].Id);
                else
                    Record.SetValue($"Photo{i}Id", null);
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            HideLoadingPanel(ioHandle);
        }
    }

    /// <summary>
    /// Enables photo refill only for uncommitted documents, matching the check in the refill
    /// handler; Record and RefillPhotosBtn must both exist when this runs.
    /// </summary>
    protected override void SetDocumentEditable()
    {
        base.SetDocumentEditable();
        RefillPhotosBtn.Enabled = !Record.IsCommitted();
    }
}
