/*
 * Imports claim rows from an Excel workbook for a chosen laboratory and turns the rows the user
 * selects into claim documents. When the form is first shown, the user picks a laboratory and a
 * file. The spreadsheet's DocumentLoaded handler then detects the layout type, finds the header
 * and end rows and replays a stored mapping. It calls LoadData, which reads the mapped cells into
 * _data; SetDataFoundValuesAsync then matches brands, models, frames and checklists against the
 * database. The mapping lives in _mapping, keyed "column|row", and is edited through the
 * spreadsheet's context menu; switching back to the data tab rebuilds the rows from it. Import
 * writes the claims in one transaction, then stores the file, bulk inserts the rows and saves the
 * mapping, while the grid layout is restored on show and saved on closing.
 */
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Z.Dapper.Plus;
using Dapper;
using Dommel;
using Expert.Controls;
using Expert.LookUps;
using Expert.Models;
using Expert.RepositoryLookups;
using Expert.Services;
using Expert.Utils;
using DevExpress.Images;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Menu;
using DevExpress.XtraTab;
using ExpertModels;
using ExpertModels.Attributes;
using ExpertModels.Documents;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using MimeMapping;
using Microsoft.Data.SqlClient;

namespace Expert.Forms.Utils;

public partial class ClaimsImportForm : XtraForm
{
    /// <summary>
    /// Set to the stored file's id just before DialogResult becomes OK, so a caller should read it
    /// only after the dialog returns OK; otherwise it keeps its default.
    /// </summary>
    public int FileId { get; set; }
    
    /// <summary>
    /// Caption of the "skip" menu entry. It is not a key in _available, so choosing it removes
    /// whatever mapping sat at that position without adding a new one, and SetCellMapping never
    /// treats it as an earlier mapping to move.
    /// </summary>
    private const string SkipName = "ПРОПУСК";
    /// <summary>
    /// Static, so one lock is shared by every instance of the form; it guards only the snapshot of
    /// _data taken in SetDataFoundValuesAsync.
    /// </summary>
    private static readonly object LockObject = new ();

    /// <summary>
    /// Comes from the constructor or from the file dialog in OnShown; ImportToolbarBtn_ItemClick
    /// reads the file again from this path to store its bytes.
    /// </summary>
    private string _filename;
    /// <summary>
    /// Row index of the header row in КУТС mode; -1 means not found yet. Data rows start right
    /// after it, so with a header on row 3 LoadData reads from row 4.
    /// </summary>
    private int _dataBeginsRowIndex = -1;
    /// <summary>
    /// Last data row, inclusive, in КУТС mode; -1 means not set. It is filled by ParseDataTable or
    /// by the "Конец данных" menu item.
    /// </summary>
    private int _dataEndsRowIndex = -1;
    /// <summary>
    /// Maps the mapping caption from MappingNameAttribute to the ClaimExcelModel property name. Its
    /// keys are the entries of the context submenu, and SetCellMapping stores a mapping only for
    /// captions found here.
    /// </summary>
    private readonly Dictionary<string, string> _available = new ();
    /// <summary>
    /// Key is "column|row" and the value is (property name, caption). In КУТС mode the row part is
    /// 0, so a mapping on column F reads "5|0"; in Таблица mode it is the cell's own row, for
    /// example "5|12". A caption appears at most once, because SetCellMapping drops its earlier key
    /// before adding it again.
    /// </summary>
    private readonly Dictionary<string, Tuple<string, string>> _mapping = new ();
    /// <summary>
    /// Rows shown in the grid. LoadData rebuilds this list, SetDataFoundValuesAsync fills its
    /// *Found fields, and on import every row in it, not just the selected ones, is stamped and
    /// bulk inserted.
    /// </summary>
    private readonly BindingList<ClaimExcelModel> _data = new ();
    /// <summary>
    /// Replaced in SetupGrid; its Current record is what the lookup editors in SetRepositoryEditors
    /// write back to.
    /// </summary>
    private BindingSource _bindingSource = new ();
    
    private readonly BaseCrudService<ClaimExcelMappingModel> _claimsExcelMappingCrud = new ();
    private readonly BaseCrudService<ClaimExcelMappingItemModel> _claimsExcelMappingItemsCrud = new ();
    /// <summary>
    /// Picks a stored mapping. FormOnLoad puts it into the layout in place of dumpTxtEdt, and
    /// changing its value re-initialises the spreadsheet.
    /// </summary>
    private readonly ClaimExcelMappingsLookupEdit _claimExcelMappingsLookupEdit = new ();
    /// <summary>
    /// Created in SetControls so that it exists before FormOnLoad adds it to the layout and before
    /// OnShown filters it by laboratory; import refuses to run while its value is null.
    /// </summary>
    private BaseSearchLookUpEdit<ExpertModels.Laboratory.LaboratoryBrokerModel> _brokersLookupEdit;
    /// <summary>
    /// Null until OnShown loads it. Its Id filters brokers, checklists and claims, and it scopes
    /// claim numbering in CreateDocClaimsAsync.
    /// </summary>
    private ExpertModels.Laboratory.LaboratoryModel _laboratory;
    
    /// <summary>
    /// Stores the grid layout as text; RestoreLayoutAsync reads it and SaveLayout writes it.
    /// </summary>
    private readonly SysUserLayoutsService<ClaimExcelModel> _layoutService = new ();
    
    /// <summary>
    /// Turns every character that is not a digit or a dot into a dot, so ParseYear sees "05/2019"
    /// as "05.2019".
    /// </summary>
    private readonly Regex _releaseYearRegex = new (@"[^0-9.]");
    private readonly Regex _passportNoRegex = new (@"[^0-9\s]");
    /// <summary>
    /// Matches runs of whitespace; GetCarType deletes them so a VIN typed with spaces can still
    /// reach 17 characters.
    /// </summary>
    private readonly Regex _removeSpacesRegex = new (@"\s+");
    /// <summary>
    /// Strips everything but digits before ParseInt parses the rest, so "1 598 куб.см" becomes
    /// "1598".
    /// </summary>
    private readonly Regex _intRegex = new (@"[^0-9]");
    

    /// <summary>
    /// The setup order matters: SetControls creates the broker lookup that FormOnLoad places, and
    /// SetupGrid creates the column editors that OnShown filters by laboratory. Without a filename,
    /// OnShown asks for the file with a dialog.
    /// </summary>
    public ClaimsImportForm()
    {
        InitializeComponent();
        SetControls();
        SetAvailableMapping();
        SetupSpeadSheetCtrl();
        SetupGrid();

        TabsCtrl.SelectedPageChanged += TabsCtrlOnSelectedPageChanged;
    }


    /// <summary>
    /// Same setup as the parameterless constructor; the preset filename lets OnShown skip the file
    /// dialog and load the workbook directly.
    /// </summary>
    public ClaimsImportForm(string filename)
    {
        InitializeComponent();
        SetControls();
        SetAvailableMapping();
        SetupSpeadSheetCtrl();
        SetupGrid();
        
        TabsCtrl.SelectedPageChanged += TabsCtrlOnSelectedPageChanged;
        _filename = filename;
    }

    /// <summary>
    /// The broker lookup shows BrokerName and stores BrokerId, so its EditValue is the broker id
    /// that CreateDocClaimsAsync converts with Convert.ToInt32.
    /// </summary>
    private void SetControls()
    {
        _brokersLookupEdit = new BaseSearchLookUpEdit<ExpertModels.Laboratory.LaboratoryBrokerModel>(
            new BaseSearchLookUpEditOptions<ExpertModels.Laboratory.LaboratoryBrokerModel>()
            {
                CrudService = UiExts.GetCrudService<ExpertModels.Laboratory.LaboratoryBrokerModel>(),
                DisplayMember = "BrokerName",
                ValueMember = "BrokerId",
            });
    }


    /// <summary>
    /// Picks 16 or 32 pixel toolbar icons and the caption placement from local settings, fills both
    /// radio groups, swaps the placeholder editor for the mapping lookup and inserts the broker
    /// lookup into the data tab's layout.
    /// </summary>
    private void FormOnLoad(object? sender, EventArgs e)
    {
        CloseToolbarBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons 
            ? ImageResourceCache.Default.GetImage("images/actions/close_16x16.png")
            : ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
        CloseToolbarBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        ImportToolbarBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? ImageResourceCache.Default.GetImage("images/save/saveandclose_16x16.png")
            : ImageResourceCache.Default.GetImage("images/save/saveandclose_32x32.png");
        ImportToolbarBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        
        ClearMappingBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? ImageResourceCache.Default.GetImage("office2013/actions/clear_16x16.png")
            : ImageResourceCache.Default.GetImage("office2013/actions/clear_32x32.png");
        ClearMappingBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        
        ResetViewBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? Properties.Resources.default_16 : Properties.Resources.default_32;
        ResetViewBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        
        
        // Items come from the ClaimExcelMappingType enum; no index is set here, so the type is
        // chosen later by SetMappingTypeFromDocument, a stored mapping or the user.
        TypeRadioGrp.AutoSizeInLayoutControl = true;
        TypeRadioGrp.Properties.Columns = 2;
        TypeRadioGrp.Properties.AddEnum<ClaimExcelMappingType>();
        // Subscribed after the items are added, so filling the group does not run the handler and
        // clear the mapping lookup.
        TypeRadioGrp.SelectedIndexChanged += TypeRadioGrpOnSelectedIndexChanged;
        
        ClaimTypeRadioGrp.AutoSizeInLayoutControl = true;
        ClaimTypeRadioGrp.Properties.Columns = 4;
        // Captions come from ClaimTypeDisplayTextConverter. Selecting index 0 makes EditValue hold
        // a ClaimType, which CreateDocClaimsAsync casts without a check.
        ClaimTypeRadioGrp.Properties.AddEnum<ClaimType>(ClaimTypeDisplayTextConverter);
        ClaimTypeRadioGrp.SelectedIndex = 0;
        
        
        #region switch to DevexpressLayoutCtrl
        // The layout item designed around dumpTxtEdt now hosts the mapping lookup. The lookup is
        // added to the layout control before it is assigned as the item's control, and dumpTxtEdt
        // is removed afterwards. LoadDataOnPopup defers querying until the list is opened.
        ClaimLayoutCtrl.SuspendLayout();
        MappingLayoutControlItm.BeginInit();
        _claimExcelMappingsLookupEdit.Options.LoadDataOnPopup = true;
        _claimExcelMappingsLookupEdit.EditValueChanged += ClaimExcelMappingsLookupEditOnEditValueChanged;
        ClaimLayoutCtrl.Controls.Add(_claimExcelMappingsLookupEdit);
        MappingLayoutControlItm.Control = _claimExcelMappingsLookupEdit;
        ClaimLayoutCtrl.Controls.Remove(dumpTxtEdt);
        MappingLayoutControlItm.EndInit();
        ClaimLayoutCtrl.ResumeLayout();
        
        #endregion
        
        
        DataLayoutCtrl.SuspendLayout();
        // The broker editor is inserted to the left of emptySpaceItem6, inside the same row, and
        // given a width of 700; the spacer is then shrunk to 10 so the editor takes its room.
        var brokerItem = DataLayoutCtrl.AddItem(new DevExpress.XtraLayout.LayoutControlItem()
        {
            Control = _brokersLookupEdit,
            Text = @"Брокер",
        });
        brokerItem.Move(emptySpaceItem6, DevExpress.XtraLayout.Utils.InsertType.Left, DevExpress.XtraLayout.Utils.MoveType.Inside);
        brokerItem.Width = 700;
        brokerItem.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;

        emptySpaceItem6.Width = 10;
        DataLayoutCtrl.ResumeLayout();
    }

    /// <summary>
    /// Maps each of the four ClaimType values to a short caption for the radio group. Any other
    /// value throws, so a new ClaimType member needs a case here before the group can show it.
    /// </summary>
    private string ClaimTypeDisplayTextConverter(ClaimType input)
    {
        switch (input)
        {
            case ClaimType.ЗаявкаФизическогоЛица:
                return "от физ.лица";
            case ClaimType.ЗаявкаЮридическогоЛица:
                return "от юр.лица";
            case ClaimType.ЗаявкаФизическогоЛицаИспытания:
                return "от физ.лица (с испыт.)";
            case ClaimType.ЗаявкаЮридическогоЛицаИспытания:
                return "от юр.лица (с испыт.)";
            default:
                throw new ArgumentOutOfRangeException(nameof(input), input, null);
        }
    }

    /// <summary>
    /// Choosing another stored mapping re-runs InitSpreadsheetAsync, which rebuilds _mapping from
    /// that mapping and reloads the grid rows.
    /// </summary>
    private async void ClaimExcelMappingsLookupEditOnEditValueChanged(object? sender, EventArgs e)
    {
        await InitSpreadsheetAsync();
    }

    private async void TypeRadioGrpOnSelectedIndexChanged(object? sender, EventArgs e)
    {
        var type = GetMappingType();
        _claimExcelMappingsLookupEdit.EditValue = null;
        _claimExcelMappingsLookupEdit.Options.QueryConditions = "Type = @type";
        _claimExcelMappingsLookupEdit.Options.QueryParameters ??= new Dictionary<string, object>();
        if (_claimExcelMappingsLookupEdit.Options.QueryParameters.ContainsKey("type"))
        {
            _claimExcelMappingsLookupEdit.Options.QueryParameters.Remove("type");
        }
        _claimExcelMappingsLookupEdit.Options.QueryParameters.Add("type", type == null ? null : (int)type);
        
        await _claimExcelMappingsLookupEdit.LoadDataAsync();
        await InitSpreadsheetAsync();
    }

    /// <summary>
    /// Binds the grid to _data, lets PopulateColumns create one column per model property and
    /// arranges those columns into twelve bands. Raw values from the file sit next to their matched
    /// "Found" counterparts, and each record is drawn as four stacked lines.
    /// </summary>
    private void SetupGrid()
    {
        // Clearing DataSource first makes the grid drop any earlier binding before the new binding
        // source is attached.
        _bindingSource = new BindingSource() { DataSource = _data };
        GridCtrl.DataSource = null;
        GridCtrl.DataSource = _bindingSource;
        
        GridVw.OptionsBehavior.Editable = true;
        // Columns must exist before the band setup below, which looks them up by field name in
        // GridVw.Columns.
        GridVw.PopulateColumns();

        var bandNpp = new GridBand()
        {
            Caption = @"npp",
            OptionsBand = { ShowCaption = false },
            Name = @"npp"
        };
        GridVw.Bands.Add(bandNpp);
        
        var bandSrc = new GridBand()
        {
            Caption = @"Заявка",
            OptionsBand = { ShowCaption = false },
            Name = @"Claim"
        };
        GridVw.Bands.Add(bandSrc);
        
        var bandClient = new GridBand()
        {
            Caption = @"Клиент",
            OptionsBand = { ShowCaption = false },
            Name = @"Client"
        };
        GridVw.Bands.Add(bandClient);
        
        var bandVehicle = new GridBand()
        {
            Caption = @"Марка модель",
            OptionsBand = { ShowCaption = false },
            Name = @"BrandModel"
        };
        GridVw.Bands.Add(bandVehicle);
        
        var bandVehicleFound = new GridBand()
        {
            Caption = @"Марка модель",
            OptionsBand = { ShowCaption = false },
            Name = @"brandModelFound"
        };
        GridVw.Bands.Add(bandVehicleFound);
        
        var bandReleaseYear = new GridBand()
        {
            Caption = @"Год",
            OptionsBand = { ShowCaption = false },
            Name = @"year"
        };
        GridVw.Bands.Add(bandReleaseYear);
        
        var bandReleaseYearFound = new GridBand()
        {
            Caption = @"Год",
            OptionsBand = { ShowCaption = false },
            Name = @"yearFound"
        };
        GridVw.Bands.Add(bandReleaseYearFound);     
        
        var bandEngine = new GridBand()
        {
            Caption = @"Объем из файла",
            OptionsBand = { ShowCaption = false },
            Name = @"capacity"
        };
        GridVw.Bands.Add(bandEngine);
        
        var bandEngineFound = new GridBand()
        {
            Caption = @"Объем",
            OptionsBand = { ShowCaption = false },
            Name = @"capacityFound"
        };
        GridVw.Bands.Add(bandEngineFound);    
        
        
        var bandGlonassFound = new GridBand()
        {
            Caption = @"Глонасс из файла",
            OptionsBand = { ShowCaption = false },
            Name = @"glonassFound"
        };
        GridVw.Bands.Add(bandGlonassFound);
        
        var bandGlonassFoundFound = new GridBand()
        {
            Caption = @"Глонасс",
            OptionsBand = { ShowCaption = false },
            Name = @"glonassFoundFound"
        };
        GridVw.Bands.Add(bandGlonassFoundFound);   
        
        var bandClientPassport = new GridBand()
        {
            Caption = @"Паспорт",
            OptionsBand = { ShowCaption = false },
            Name = @"passport"
        };
        GridVw.Bands.Add(bandClientPassport);
        
        // Checkbox selection is what ImportToolbarBtn_ItemClick and CreateDocClaimsAsync read
        // through GetSelectedRowsData, and the Set all and Unset all buttons act on it.
        GridVw.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
        GridVw.OptionsSelection.MultiSelect = true;
        
        GridVw.OptionsView.ColumnAutoWidth = false;
        GridVw.Appearance.OddRow.BackColor = Color.White;
        GridVw.OptionsView.EnableAppearanceOddRow = true;
        GridVw.Appearance.EvenRow.BackColor = Color.AliceBlue;
        GridVw.OptionsView.EnableAppearanceEvenRow = true;
        GridVw.BestFitColumns();
        
        GridVw.Columns["Id"].Visible = false;
        GridVw.Columns["CreatedBy"].Visible = false;
        GridVw.Columns["Created"].Visible = false;
        GridVw.Columns["RowIndex"].Visible = false;
        GridVw.Columns["FileId"].Visible = false;
        GridVw.OptionsView.RowAutoHeight = true;

        UiExts.ToMemoEdit(GridVw.Columns[nameof(ClaimExcelModel.Client)]);
        UiExts.ToMemoEdit(GridVw.Columns[nameof(ClaimExcelModel.Address)]);
        UiExts.ToMemoEdit(GridVw.Columns[nameof(ClaimExcelModel.VehicleDescription)]);

        
        // Every column is locked first; SetRepositoryEditors runs afterwards and unlocks only the
        // lookup columns. Reversing the order would leave those columns read-only.
        foreach (GridColumn column in GridVw.Columns)
        {
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = false;
        }


        // Captions are taken from CustomizationSearchCaption, and header text wraps so long
        // captions fit the narrow banded columns.
        foreach (BandedGridColumn c in GridVw.Columns)
        {
            c.Visible = true;
            c.Caption = c.CustomizationSearchCaption;
            c.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        }
        
        bandNpp.Columns.Add(GridVw.Columns["Npp"]);
        GridVw.Columns["Npp"].RowCount = 4;
        
        bandNpp.Columns.Add(GridVw.Columns["DocClaimId"]);
        GridVw.Columns["DocClaimId"].RowCount = 4;

        bandSrc.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Client)]);
        bandSrc.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Ogrn)]);
        GridVw.Columns[nameof(ClaimExcelModel.Ogrn)].RowIndex = 1;
        
        bandSrc.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Address)]);
        GridVw.Columns[nameof(ClaimExcelModel.Address)].RowCount = 2;
        GridVw.Columns[nameof(ClaimExcelModel.Address)].RowIndex = 2;

        bandClient.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.ClientFound)]);
        bandClient.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.ClientDocumentFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.ClientDocumentFound)].RowIndex = 1;
        bandClient.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.OgrnFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.OgrnFound)].RowIndex = 2;
        bandClient.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.AddressFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.AddressFound)].RowIndex = 3;
        GridVw.Columns[nameof(ClaimExcelModel.AddressFound)].RowCount = 1;
       
        bandVehicle.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Brand)]);
        bandVehicle.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Model)]);
        GridVw.Columns[nameof(ClaimExcelModel.Model)].RowIndex = 1;
        bandVehicle.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Vin)]);
        GridVw.Columns[nameof(ClaimExcelModel.Vin)].ColVIndex = 0;
        GridVw.Columns[nameof(ClaimExcelModel.Vin)].RowIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.Vin)].RowCount = 2;
        
        bandVehicle.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.BodyType)]);
        GridVw.Columns[nameof(ClaimExcelModel.BodyType)].ColVIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.BodyType)].RowIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.BodyType)].RowCount = 2;
        
        bandVehicleFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.BrandIdFound)]);
        bandVehicleFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.ModelIdFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.ModelIdFound)].RowIndex = 1;
        bandVehicleFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.VinFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.VinFound)].ColVIndex = 0;
        GridVw.Columns[nameof(ClaimExcelModel.VinFound)].RowIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.VinFound)].RowCount = 2;
        
        bandVehicleFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.BodyKindIdFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.BodyKindIdFound)].ColVIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.BodyKindIdFound)].RowIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.BodyKindIdFound)].RowCount = 2;

        // The checklist id goes in a third column of the same two lines, next to the matched VIN
        // and body kind, so a missing checklist shows up beside the vehicle it belongs to.
        bandVehicleFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.DocChecklistId)]);
        GridVw.Columns[nameof(ClaimExcelModel.DocChecklistId)].ColVIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.DocChecklistId)].RowIndex = 2;
        GridVw.Columns[nameof(ClaimExcelModel.DocChecklistId)].RowCount = 2;
        
        bandReleaseYear.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.ReleaseYear)]);
        bandReleaseYear.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.VehicleDescription)]);
        GridVw.Columns[nameof(ClaimExcelModel.VehicleDescription)].RowIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.VehicleDescription)].RowCount = 2;
        bandReleaseYear.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Engine)]);
        GridVw.Columns[nameof(ClaimExcelModel.Engine)].RowIndex = 3;
        
        bandReleaseYearFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.ReleaseYearFound)]);
        bandReleaseYearFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.EngineIdFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.EngineIdFound)].RowIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.EngineIdFound)].RowCount = 3;
        
        bandEngine.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.EngineCapacity)]);
        bandEngine.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.PowerKw)]);
        GridVw.Columns[nameof(ClaimExcelModel.PowerKw)].RowIndex = 1;
        bandEngine.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Weight)]);
        GridVw.Columns[nameof(ClaimExcelModel.Weight)].RowIndex = 2;
        bandEngine.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.MaxWeight)]);
        GridVw.Columns[nameof(ClaimExcelModel.MaxWeight)].RowIndex = 3;
        
        bandEngineFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.EngineCapacityFound)]);
        bandEngineFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.PowerKwFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.PowerKwFound)].RowIndex = 1;
        bandEngineFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.WeightFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.WeightFound)].RowIndex = 2;
        bandEngineFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.MaxWeightFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.MaxWeightFound)].RowIndex = 3;
        
        bandGlonassFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.GlonassId)]);
        bandGlonassFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.GlonassModel)]);
        GridVw.Columns[nameof(ClaimExcelModel.GlonassModel)].RowIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.GlonassModel)].RowCount = 3;
        
        bandGlonassFoundFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.GlonassIdFound)]);
        bandGlonassFoundFound.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.GlonassModelFound)]);
        GridVw.Columns[nameof(ClaimExcelModel.GlonassModelFound)].RowIndex = 1;
        GridVw.Columns[nameof(ClaimExcelModel.GlonassModelFound)].RowCount = 3;
        
        
        bandClientPassport.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Passport)]);
        bandClientPassport.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.PassportIssued)]);
        GridVw.Columns[nameof(ClaimExcelModel.PassportIssued)].RowIndex = 1;
        bandClientPassport.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Inn)]);
        GridVw.Columns[nameof(ClaimExcelModel.Inn)].RowIndex = 2;
        bandClientPassport.Columns.Add(GridVw.Columns[nameof(ClaimExcelModel.Snils)]);
        GridVw.Columns[nameof(ClaimExcelModel.Snils)].RowIndex = 3;
        
        
        SetRepositoryEditors();
    }

    /// <summary>
    /// Gives the id columns lookup editors and keeps edits in sync with the bound row. It also
    /// paints key matched fields red when they are empty, so rows that CreateDocClaimsAsync would
    /// skip or fill poorly stand out.
    /// </summary>
    private void SetRepositoryEditors()
    {
        
        var editors = new Dictionary<string, Type?>()
        {
            {nameof(ClaimExcelModel.DocClaimId), typeof(DocClaimsRepositoryLookUpEdit)},
            {nameof(ClaimExcelModel.DocChecklistId), typeof(DocChecklistsRepositoryLookUpEdit)},
            {nameof(ClaimExcelModel.BrandIdFound), typeof(VehicleBrandsRepositoryLookUpEdit)},
            {nameof(ClaimExcelModel.ModelIdFound), typeof(VehicleModelsRepositoryLookUpEdit)},
            {nameof(ClaimExcelModel.EngineIdFound), typeof(VehicleEnginesRepositoryLookUpEdit)},
            {nameof(ClaimExcelModel.BodyKindIdFound), typeof(VehicleFramesRepositoryLookUpEdit)},
        };

        foreach(var nameEditor in editors)
        {
            var col = GridVw.Columns.ColumnByFieldName(nameEditor.Key);
            // A field missing from the grid is skipped rather than failing, so the dictionary may
            // list fields the model no longer has.
            if (col == null)
                continue;
            
            col.OptionsColumn.ReadOnly = false;
            col.OptionsColumn.AllowEdit = true;
            
            // A null editor type leaves the column editable with the grid's default editor.
            if (nameEditor.Value == null)
                continue;
            // Each listed type is built by reflection with the view as its single constructor
            // argument, so it needs a constructor that accepts it; a null result throws with the
            // field name.
            var editor = (RepositoryItem)(Activator.CreateInstance(nameEditor.Value, GridVw) 
                                          ?? throw new Exception("Не удалось создать RepositoryItem для " + nameEditor.Key));
            editor.Name = nameEditor.Key + "RepItem";
            // Writes the chosen value straight into the bound row's property named by the
            // dictionary key, using the binding source's current record. Only SearchLookUpEdit
            // senders are handled. The foreach variable is fresh per iteration, so each editor
            // writes to its own field.
            editor.EditValueChanged += (sender, _) =>
            {
                if (_bindingSource?.Current == null)
                    return;
                
                if (sender is SearchLookUpEdit sle)
                {
                    _bindingSource.Current.SetValue(nameEditor.Key, sle.EditValue);
                }
            };
            col.ColumnEdit = editor;
        }

        // hilites
        var checkFieldNames = new HashSet<string>
        {
            nameof(ClaimExcelModel.BrandIdFound),
            nameof(ClaimExcelModel.ModelIdFound),
            nameof(ClaimExcelModel.ClientFound),
            nameof(ClaimExcelModel.ClientDocumentFound),
            nameof(ClaimExcelModel.DocChecklistId),
        };
        // Checks only the fields in checkFieldNames. A null or blank value paints the cell red,
        // and anything else paints it white, so a cell turns white again as soon as a lookup is
        // filled.
        GridVw.RowCellStyle += (sender, args) =>
        {
            if (sender is not AdvBandedGridView view)
                return;
            if (checkFieldNames.Contains(args.Column.FieldName))
            {
                var v = view.GetRowCellValue(args.RowHandle, args.Column);
                if (v == null || string.IsNullOrWhiteSpace(Convert.ToString(v)))
                    args.Appearance.BackColor = Color.Red;
                else
                    args.Appearance.BackColor = Color.White;
            }
        };
    }

    /// <summary>
    /// The workbook is read-only, so mappings are set only through the custom context menu;
    /// DocumentLoaded starts the detection and loading chain.
    /// </summary>
    private void SetupSpeadSheetCtrl()
    {
        SpreadsheetCtrl.ReadOnly = true;
        
        SpreadsheetCtrl.PopupMenuShowing += SpreadsheetCtrlOnPopupMenuShowing;
        SpreadsheetCtrl.DocumentLoaded += SpreadsheetCtrlOnDocumentLoaded;
    }

    /// <summary>
    /// Runs once the dialog is visible. It restores the grid layout, asks for a laboratory and
    /// closes the form if none is chosen or found. It then scopes the broker, checklist and claim
    /// lookups to that laboratory and loads the workbook. Further work continues in
    /// SpreadsheetCtrlOnDocumentLoaded.
    /// </summary>
    private async void OnShown(object? sender, EventArgs e)
    {
        await RestoreLayoutAsync();
        var laboratoriesEdit = new BaseSearchLookUpEdit<ExpertModels.Laboratory.LaboratoryModel>(
            new BaseSearchLookUpEditOptions<ExpertModels.Laboratory.LaboratoryModel>()
            {
                CrudService = UiExts.GetCrudService<ExpertModels.Laboratory.LaboratoryModel>(),
                Hidden = new HashSet<string>()
                {
                    nameof(ExpertModels.Laboratory.LaboratoryModel.FullName),
                    nameof(ExpertModels.Laboratory.LaboratoryModel.CustomerId),
                    nameof(ExpertModels.Laboratory.LaboratoryModel.CustomerName),
                    nameof(ExpertModels.Laboratory.LaboratoryModel.Email),
                    nameof(ExpertModels.Laboratory.LaboratoryModel.LicenseNo),
                    nameof(ExpertModels.Laboratory.LaboratoryModel.Phone),
                }
            });
        var laboratoryArgs = new XtraInputBoxArgs()
        {
            Caption = "Выбор лаборатории",
            Prompt = "Лаборатория",
            DefaultButtonIndex = 0,
            Editor = laboratoriesEdit,
        };
        // The input box returns the editor's value. Cancel, or a value that is not an int, closes
        // the form.
        if (XtraInputBox.Show(laboratoryArgs) is not int laboratoryId)
        {
            Close();
            return;
        }

        // The id is re-read as a full model; if the record no longer exists the form closes.
        _laboratory = await UiExts.GetCrudService<ExpertModels.Laboratory.LaboratoryModel>().GetAsync(laboratoryId);
        if (_laboratory == null)
        {
            Close();
            return;
        }
        
        // Brokers are limited to the chosen laboratory. AddOrUpdate overwrites any earlier
        // LaboratoryId default, so reopening with another laboratory does not keep the old one.
        _brokersLookupEdit.Options.QueryConditions = " LaboratoryId = @Id ";
        _brokersLookupEdit.Options.QueryParameters = new Dictionary<string, object> { {"Id", _laboratory.Id} };
        _brokersLookupEdit.Options.RecordDefaultValues ??= new Dictionary<string, object>();
        _brokersLookupEdit.Options.RecordDefaultValues.AddOrUpdate("LaboratoryId", _laboratory.Id);

        // Limits the checklist editor to checklists whose address belongs to this laboratory. This
        // is the same rule SetDataFoundValuesAsync applies when it matches a checklist by VIN, so
        // automatic matches and manual choices agree. The alias x refers to the lookup's own
        // query.
        var claimChecklistsEdit = (GridVw.Columns.ColumnByFieldName(nameof(ClaimExcelModel.DocChecklistId))?.ColumnEdit) as DocChecklistsRepositoryLookUpEdit;
        if (claimChecklistsEdit != null)
        {
            claimChecklistsEdit.Options.QueryConditions =
                """
                  EXISTS
                       (SELECT NULL
                        FROM laboratories_address la
                        WHERE la.LaboratoryId = @Id AND la.Id = x.LaboratoryAddressId) 
                """;
            claimChecklistsEdit.Options.QueryParameters ??= new Dictionary<string, object>();
            claimChecklistsEdit.Options.QueryParameters.AddOrUpdate("Id", _laboratory.Id);
        }
        
        
        var claimsEdit = (GridVw.Columns.ColumnByFieldName(nameof(ClaimExcelModel.DocClaimId))?.ColumnEdit) as DocClaimsRepositoryLookUpEdit;
        if (claimsEdit != null)
        {
            // The claims lookup filters LaboratoryId by the laboratory id.
            claimsEdit.Options.QueryConditions = " LaboratoryId = @Id ";
            claimsEdit.Options.QueryParameters ??= new Dictionary<string, object>();
            claimsEdit.Options.QueryParameters.AddOrUpdate("Id", _laboratory.Id);
        }
        
        
        // With no preset filename the user picks one workbook; .xlsx and .xls files are offered.
        if (string.IsNullOrWhiteSpace(_filename))
        {
            var fd = new OpenFileDialog
            {
                Filter = "Excel(*.xlsx,*.xls)|*.xlsx;*.xls",
                Multiselect = false,
                CheckFileExists = true,
                RestoreDirectory = true,
            };
            if (fd.ShowDialog() != DialogResult.OK)
            {
                Close();
            }
            _filename = fd.FileName;
        }

        // A path that does not exist, or cannot be read, is reported and closes the form before
        // any loading starts.
        if (!string.IsNullOrWhiteSpace(_filename))
        {
            if (!File.Exists(_filename))
            {
                XtraMessageBox.Show($"Файл {_filename} не существует или нет доступа", "Ошибка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
                Close();
                return;
            }

            try
            {
                GridVw.ShowLoadingPanel();
                // The window title gains the laboratory name and the file name so the target of
                // the import stays visible.
                Text += " " + _laboratory.Name + ", " + Path.GetFileName(_filename);
                // On success the method returns here; loading raises DocumentLoaded, which
                // continues with SpreadsheetCtrlOnDocumentLoaded. The finally block hides the
                // loading panel on both paths.
                SpreadsheetCtrl.LoadDocument(_filename);
                return;
            }
            catch(Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "Ошибка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
                Close();
                return;
            }
            finally
            {
                GridVw.HideLoadingPanel();
            }
        }
        // Reached only when the filename is still blank after the dialog.
        Close();
    }

    private void CloseToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        Close();
    }


    /// <summary>
    /// Asks for a name for a new mapping, prefilled with the current time in the "U" format. It
    /// returns null when the box returns null; the caller then falls back to the current time.
    /// </summary>
    private string InputBox()
    {
        var tb = new TextEdit();
        XtraInputBoxArgs args = new XtraInputBoxArgs()
        {
            Caption = "Разметка",
            Prompt = "Наименование",
            DefaultButtonIndex = 0,
            Editor = tb,
            DefaultResponse = DateTime.Now.ToString("U"),
        };
        var res = XtraInputBox.Show(args);
        return res?.ToString();
    }

    /// <summary>
    /// Two mappings are equal when they have the same keys with the same values. Both null counts
    /// as equal, and one null as different. For example, {"1|0": "Vin"} equals {"1|0": "Vin"} but
    /// not {"2|0": "Vin"}.
    /// </summary>
    private bool CompareMapping(Dictionary<string, string>? f, Dictionary<string, string>? s)
    {
        if (f == null && s == null)
            return true;
        if (f == null && s != null)
            return false;
        if (f != null && s == null)
            return false;
        if (f.Count != s.Count)
            return false;
        
        foreach (var kv in f)
        {
            if (!s.TryGetValue(kv.Key, out var v))
                return false;
            if (v != kv.Value)
                return false;
        }
        
        foreach (var kv in s)
        {
            if (!f.TryGetValue(kv.Key, out var v))
                return false;
            if (v != kv.Value)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Turns a mapping key into (column, row): "3|12" gives (3, 12), "7" gives (7, 0), and " 3 | 4
    /// " is trimmed to (3, 4). Empty parts are dropped, so "|5" gives (5, 0). A blank key returns
    /// null, and a part that is not a number throws ArgumentException with that part in the
    /// message.
    /// </summary>
    private Tuple<int, int> ParseColRowStr(string str)
    {
        if (string.IsNullOrWhiteSpace(str))
            return null;

        var row = "0";
        string col;
        
        if (str.Contains('|'))
        {
            var splitted = str.Split('|', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
            col = splitted[0];
            row = splitted.Length > 1 ? splitted[1] : "0";
        }
        else
        {
            col = str;
        }
        
        if(!int.TryParse(col, out var colNum))
            throw new ArgumentException($"{col} не число");
        if(!int.TryParse(row, out var rowNum))
            throw new ArgumentException($"{row} не число");
        
        return new Tuple<int, int> (colNum, rowNum);
    }

    /// <summary>
    /// Checks the selection, checklists, broker and mapping type. It then creates the claim
    /// documents first; if that fails the import stops there. Next it stores the workbook, stamps
    /// and bulk inserts every row of _data and saves the mapping. Failures in these last two steps
    /// are logged and shown, but the form still closes.
    /// </summary>
    private async void ImportToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var srcRows = GridVw.GetSelectedRowsData<ClaimExcelModel>() ?? new List<ClaimExcelModel>();

        if (!srcRows.Any())
        {
            XtraMessageBox.Show("Выберите хотя бы одну строку", "Загрузка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
            return;
        }
        // Collects the matched VINs of selected rows without a checklist; CreateDocClaimsAsync
        // skips those rows, so the user is asked to confirm before they are left out.
        var emptyChecklists = srcRows.Where(w => w.DocChecklistId == null).Select(s => s.VinFound).ToList();
        if (emptyChecklists.Any() && XtraMessageBox.Show("Документы не будут созданы - чек-листы не указаны. Продолжить?\r\n" + 
                                                         string.Join("\r\n", emptyChecklists), 
                "Загрузка", buttons: MessageBoxButtons.YesNo, icon: MessageBoxIcon.Error) != DialogResult.Yes)
            return;
        
        if (_brokersLookupEdit.EditValue == null)
        {
            XtraMessageBox.Show("Укажите брокера", "Загрузка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
            return;
        }
        
        var mappingType = GetMappingType();
        if (mappingType == null)
        {
            XtraMessageBox.Show($"Неизвестный тип файла - выполните разметку", "Разметка файла", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
            return;
        }
        
        // Taken before any await so the header key matches the workbook as it is now; it becomes
        // HeaderKey if a new mapping is saved.
        var fileHeaderKey = GetFileHeaderKey(mappingType);
        var fileHeadersCount = GetFileHeadersCount();
        
        // In КУТС mode the count of mapped entries is compared with the count of consecutive
        // non-blank header cells from column A. For example, 12 headers with 10 mapped columns
        // asks for confirmation.
        if (mappingType == ClaimExcelMappingType.КУТС && _mapping.Count != fileHeadersCount && 
            XtraMessageBox.Show($"Не все колонки данных размечены. Продолжить загрузку?", "Разметка файла",
                buttons: MessageBoxButtons.OKCancel) != DialogResult.OK)
        {
            return;
        }

        try
        {
            GridVw.ShowLoadingPanel();
            await CreateDocClaimsAsync();
        }
        catch (Exception exception)
        {
            XtraMessageBox.Show(exception.Message, "Ошибка загрузки данных", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
            return;
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
        // Dapper opens and closes this connection for each call, so it is used without OpenAsync
        // for the server name, the time and the mapping item delete.
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        var filesCrud = new FilesCrudService();
        var mappingCrud = new BaseCrudService<ClaimExcelMappingModel>();
        var mappingItemsCrud = new BaseCrudService<ClaimExcelMappingItemModel>();
        FileModel? file = null;

        try
        {
            file = new FileModel()
            {
                Data = await File.ReadAllBytesAsync(_filename),
                Filename = Path.GetFileName(_filename),
                MimeType = MimeUtility.GetMimeMapping(_filename),
                Type = FileType.Заявка,
            };
            file.Id = await filesCrud.InsertAsync(file);

            // Creator and time come from the database server, not the local clock; they are
            // applied to every row of _data, selected or not.
            var createdBy = await db.ExecuteScalarAsync<string>("select suser_sname()");
            var created = await db.ExecuteScalarAsync<DateTime>("select getdate()");
            foreach (var add in _data)
            {
                add.Created = created;
                add.CreatedBy = createdBy;
                add.FileId = file.Id;
            }
            GridVw.ShowLoadingPanel();
            // The grid is unbound while Dapper Plus inserts the rows. Identity maps Id so the
            // generated keys are written back into the models, and the grid is rebound and
            // refreshed afterwards.
            GridCtrl.DataSource = null;
            await using var db2 = new SqlConnection(Program.LocalSettings.ConnectionString);
            DapperPlusManager.Entity<ClaimExcelModel>()
                .Identity(i => i.Id);
            await db2.BulkActionAsync(x =>
            {
                x.BulkInsert(_data);
            });
            GridCtrl.DataSource = _bindingSource;
            GridCtrl.RefreshDataSource();
            GridVw.RefreshData();
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message, "Ошибка загрузки данных", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }


        // A stored mapping that differs from the current one is overwritten only if the user
        // agrees; otherwise a new mapping is created under a name from InputBox. Its items are
        // then deleted and re-inserted from _mapping, so the stored items match the screen.
        try
        {
            ClaimExcelMappingModel? dbMapping = null;
            if (_claimExcelMappingsLookupEdit.EditValue != null)
                dbMapping = await mappingCrud.GetAsync((int)_claimExcelMappingsLookupEdit.EditValue);
            
            if(dbMapping != null)
            {
                // Stored items are keyed the same way as _mapping ("column|row"), so
                // CompareMapping compares positions and property names directly.
                var fromDb = (await mappingItemsCrud.GetListAsync("ClaimExcelMappingId = @Id", dbMapping)).ToDictionary(k => $"{k.ColumnIndex}|{k.RowIndex}", v => v.PropertyName);
                var fromUi = _mapping.ToDictionary(k => k.Key, v => v.Value.Item1);
                if(!CompareMapping(fromDb, fromUi) && XtraMessageBox.Show($"Разметка изменилась. Сохранить как '{dbMapping.Name}'?", "Разметка файла",
                       buttons: MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    dbMapping = null;
                }
            }
            
            if (dbMapping == null)
            {
                var name = InputBox();
                dbMapping = new ClaimExcelMappingModel()
                {
                    HeaderKey = fileHeaderKey,
                    Name = string.IsNullOrWhiteSpace(name) ? DateTime.Now.ToString("U") : name,
                    Type = (ClaimExcelMappingType)mappingType
                };
                dbMapping.Id = await mappingCrud.InsertAsync(dbMapping);
            }

            await db.ExecuteAsync(
                """
                DELETE FROM claims_excel_mappings_items
                    WHERE ClaimExcelMappingId = @Id
                """, dbMapping);
            
            
            foreach (var mapping in _mapping)
            {
                var colRow = ParseColRowStr(mapping.Key);
                var item = new ClaimExcelMappingItemModel()
                {
                    ColumnIndex = colRow.Item1,
                    RowIndex = colRow.Item2,
                    HeaderName = mapping.Value.Item2,
                    PropertyName = mapping.Value.Item1,
                    ClaimExcelMappingId = dbMapping.Id
                };
                item.Id = await mappingItemsCrud.InsertAsync(item);
            }
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show(exception.Message, "Ошибка записи соответствия", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
        }
        
        // OK and FileId are set only when the file row was stored, even if saving the mapping
        // failed.
        if (file != null && file.Id > 0)
        {
            FileId = file.Id;
            DialogResult = DialogResult.OK;
        }
        Close();
    }

    /// <summary>
    /// Leaving the spreadsheet tab for the data tab rebuilds the rows from the current mapping.
    /// This clears _data, so values picked in the grid's lookups are replaced by fresh matches.
    /// </summary>
    private async void TabsCtrlOnSelectedPageChanged(object sender, TabPageChangedEventArgs e)
    {
        if (e.PrevPage.Name == "ExcelTab" && e.Page.Name == "DataTab")
        {
            await LoadData();
        }
    }

    /// <summary>
    /// Resets the sheet's colours, finds the header and end rows, then rebuilds _mapping from a
    /// stored mapping. The stored mapping is the chosen one, or else the first whose HeaderKey
    /// matches this file. Header rows must be found before GetFileHeaderKey reads them, and
    /// _mapping must be cleared before SetCellMapping replays the stored items.
    /// </summary>
    private async Task InitSpreadsheetAsync()
    {
        ClearAllHighlight();
        var mappingType = GetMappingType();
        ParseDataTable();
        _mapping.Clear();
        
        var fileHeaderKey = GetFileHeaderKey(mappingType);
        ClaimExcelMappingModel? claimExcelMapping;
        if (_claimExcelMappingsLookupEdit.EditValue != null)
        {
            claimExcelMapping = await _claimsExcelMappingCrud.GetAsync((int)_claimExcelMappingsLookupEdit.EditValue);
        }
        else
        {
            // For КУТС the key is the header texts joined by '|'; for Таблица it is "0", so any
            // stored Таблица mapping can be picked here.
            claimExcelMapping = (await _claimsExcelMappingCrud.GetListAsync("HeaderKey = @headerKey", new { headerKey = fileHeaderKey })).FirstOrDefault();
        }

        if (claimExcelMapping != null)
        {
            // The stored mapping's type overrides the type detected from the document, and the
            // lookup is set to show which mapping was applied.
            SetMappingType(claimExcelMapping.Type);
            _claimExcelMappingsLookupEdit.EditValue = claimExcelMapping.Id;
            var mappingItem = await _claimsExcelMappingItemsCrud.GetListAsync("ClaimExcelMappingId = @Id", claimExcelMapping);
            // Each stored item is replayed through SetCellMapping, which colours the cell and adds
            // the entry; items whose caption is no longer in _available are coloured but not
            // added.
            foreach (var mapping in mappingItem)
            {
                SetCellMapping(mapping.ColumnIndex, mapping.RowIndex, mapping.HeaderName);
            }
        }

        // Moves the selection and view back to A1 so the user starts from the top of the sheet.
        SpreadsheetCtrl.ActiveWorksheet.SelectedCell = SpreadsheetCtrl.ActiveWorksheet.Cells[0, 0];
        SpreadsheetCtrl.ActiveWorksheet.ScrollTo(SpreadsheetCtrl.ActiveWorksheet.SelectedCell);
        await LoadData();
    }

    /// <summary>
    /// Runs after SpreadsheetCtrl.LoadDocument in OnShown. The handler is detached after the first
    /// run, so later loads of the control do not restart detection.
    /// </summary>
    private async void SpreadsheetCtrlOnDocumentLoaded(object sender, EventArgs e)
    {
        SetMappingTypeFromDocument();
        await InitSpreadsheetAsync();
        
        SpreadsheetCtrl.DocumentLoaded -= SpreadsheetCtrlOnDocumentLoaded;
    }

    /// <summary>
    /// Only properties whose MappingNameAttribute has a non-blank name are offered, and bookkeeping
    /// fields are excluded. Dictionary.Add throws if two properties share a mapping name.
    /// </summary>
    private void SetAvailableMapping()
    {
        var removeColumns = new[]
        {
            nameof(ClaimExcelModel.CreatedBy), 
            nameof(ClaimExcelModel.Created), 
            nameof(ClaimExcelModel.Id),
            nameof(ClaimExcelModel.OptimisticLockField),
            nameof(ClaimExcelModel.FileId),
            nameof(ClaimExcelModel.RowIndex)
        };

        _available.Clear();
        
        foreach (var p in typeof(ClaimExcelModel).GetProperties().Where(w => !removeColumns.Contains(w.Name) && "Loading" != w.Name))
        {
            var name = p.GetCustomAttribute<MappingNameAttribute>()?.Name;
            if (!string.IsNullOrWhiteSpace(name))
            {
                var key = string.IsNullOrWhiteSpace(name) ? p.Name : name;
                _available.Add(key, p.Name);
            }
            
        }
    }

    /// <summary>
    /// Replaces the spreadsheet's own menu, and only for cells. КУТС adds items to mark the header
    /// and end rows. Both types get a submenu holding the skip entry plus one entry per caption in
    /// _available, all handled by SetDataColumn.
    /// </summary>
    private void SpreadsheetCtrlOnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
        e.Menu.Items.Clear();
        if (e.MenuType != SpreadsheetMenuType.Cell)
            return;

        var type = GetMappingType();
        if (type == null)
            return;

        if (type == ClaimExcelMappingType.КУТС)
        {
            var dataBeginsRow = new SpreadsheetMenuItem("Заголовок данных", SetDataBeginsRow); 
            e.Menu.Items.Add(dataBeginsRow);
        
            var dataEndsRow = new SpreadsheetMenuItem("Конец данных", SetDataEndsRow); 
            e.Menu.Items.Add(dataEndsRow);
        }
        
        
        var dataColMenu = new DevExpress.Utils.Menu.DXSubMenuItem(type == ClaimExcelMappingType.КУТС ? "Колонка данных" : "Ячейка данных"); 
        e.Menu.Items.Add(dataColMenu);
        
        var skip = new SpreadsheetMenuItem(SkipName);
        skip.Click += SetDataColumn;
        dataColMenu.Items.Add(skip);
        
        foreach (var col in _available)
        {
            var menuItem = new SpreadsheetMenuItem(col.Key); 
            menuItem.Click += SetDataColumn;
            dataColMenu.Items.Add(menuItem);
        }
    }

    /// <summary>
    /// Uses the top row of the first selected range, and un-highlights the previous header row
    /// before moving the mark. Rows are reloaded only when the data tab is shown again.
    /// </summary>
    private void SetDataBeginsRow(object sender, EventArgs e)
    {
        var range = SpreadsheetCtrl.ActiveWorksheet.GetSelectedRanges().FirstOrDefault();
        if (range == null)
            return;
      
        ClearHighlight(_dataBeginsRowIndex);
        _dataBeginsRowIndex = range.TopRowIndex;
        HighlightRow(_dataBeginsRowIndex, Color.GreenYellow);
    }
    
    /// <summary>
    /// Same as SetDataBeginsRow but for the last data row, which LoadData reads inclusively.
    /// </summary>
    private void SetDataEndsRow(object sender, EventArgs e)
    {
        var range = SpreadsheetCtrl.ActiveWorksheet.GetSelectedRanges().FirstOrDefault();
        if (range == null)
            return;

        ClearHighlight(_dataEndsRowIndex);
        _dataEndsRowIndex = range.TopRowIndex;
        HighlightRow(_dataEndsRowIndex, Color.OrangeRed);
    }

    private void HighlightRow(int rowIndex, Color color)
    {
        SpreadsheetCtrl.ActiveWorksheet.Rows[rowIndex].Fill.BackgroundColor = color;
    }

    /// <summary>
    /// A negative index means the row was never set, so there is nothing to clear.
    /// </summary>
    private void ClearHighlight(int rowIndex)
    {
        if (rowIndex < 0)
            return;
        SpreadsheetCtrl.ActiveWorksheet.Rows[rowIndex].Fill.BackgroundColor = Color.Transparent;
    }
    /// <summary>
    /// Resets the fill and font colour of every row up to the last used one, which also hides any
    /// colours the workbook had there.
    /// </summary>
    private void ClearAllHighlight()
    {
        for (int i = 0; i <= SpreadsheetCtrl.ActiveWorksheet.Rows.LastUsedIndex; i++)
        {
            var r = SpreadsheetCtrl.ActiveWorksheet.Rows[i];
            r.Fill.BackgroundColor = Color.Transparent;
            r.Font.Color = Color.Black;
        }
        
    }

    /// <summary>
    /// In КУТС mode the row part is forced to 0 so the key names a whole column; in Таблица mode
    /// the clicked row is kept. Right-clicking C5 gives "2|0" in КУТС and "2|4" in Таблица.
    /// </summary>
    private void SetDataColumn(object sender, EventArgs e)
    {
        var range = SpreadsheetCtrl.ActiveWorksheet.GetSelectedRanges().FirstOrDefault();
        if (range == null)
            return;
        
        if (sender is not SpreadsheetMenuItem mi) 
            return;
        
        var type = GetMappingType();
        if (type == null)
            return;
        
        var rowIndex = type == ClaimExcelMappingType.КУТС ? 0 : range.TopRowIndex;
        
        SetCellMapping(range.LeftColumnIndex, rowIndex, mi.Caption);
    }

    /// <summary>
    /// Negative indices are clamped to 0 only for the cell lookup. An unmerged cell gives a
    /// one-cell range. A cell inside a merged block gives the whole block, found by the original
    /// indices, or null if no merged range contains them.
    /// </summary>
    private CellRange? GetCellRange(int colIndex, int rowIndex)
    {
        var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[rowIndex < 0 ? 0 : rowIndex, colIndex < 0 ? 0 : colIndex];
        if (cell.IsMerged == false)
        {
            return SpreadsheetCtrl.ActiveWorksheet.Range.FromLTRB(cell.LeftColumnIndex, cell.TopRowIndex, cell.RightColumnIndex, cell.BottomRowIndex);
        }

        return SpreadsheetCtrl.ActiveWorksheet.Cells.GetMergedRanges().FirstOrDefault(m => 
            colIndex >= m.LeftColumnIndex && colIndex <= m.RightColumnIndex && 
            rowIndex >= m.TopRowIndex && rowIndex <= m.BottomRowIndex);
    }
    
    /// <summary>
    /// Records that a caption belongs to a position and colours that place. In КУТС mode the cell
    /// colour goes on the first data row, _dataBeginsRowIndex + 1: with the header on row 3,
    /// mapping column 5 paints cell (4, 5). In Таблица mode the whole merged range is coloured.
    /// Mapping the same caption again moves it, clearing the old cell's colour and entry.
    /// </summary>
    private void SetCellMapping(int colIndex, int rowIndex, string name)
    {
        var type = GetMappingType();
        if (type == null)
            return;
        
        // Finds where this caption was mapped before; for the skip caption nothing is found, since
        // it is never stored.
        var oldMappingKey = _mapping.Where(map => map.Value.Item2 == name).Select(map => map.Key).FirstOrDefault();
        if (type == ClaimExcelMappingType.КУТС)
        {
            var toColor = _dataBeginsRowIndex + 1;
            if (!string.IsNullOrWhiteSpace(oldMappingKey) && name != SkipName)
            {
                var colRow = ParseColRowStr(oldMappingKey);
                SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colRow.Item1].FillColor = Color.Transparent;
                SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colRow.Item1].Font.Color = Color.Black;
                SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colRow.Item1].AutoFitRows();
                _mapping.Remove(oldMappingKey);
            }
            SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colIndex].FillColor = Color.Green;
            SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colIndex].Font.Color = Color.White;
            SpreadsheetCtrl.ActiveWorksheet.Cells[toColor, colIndex].AutoFitRows();
        }
        else if (type == ClaimExcelMappingType.Таблица)
        {
            if (!string.IsNullOrWhiteSpace(oldMappingKey) && name != SkipName)
            {
                var colRow = ParseColRowStr(oldMappingKey);
                var cellRange = GetCellRange(colRow.Item1, colRow.Item2);
                if (cellRange != null)
                {
                    cellRange.FillColor = Color.Transparent;
                    cellRange.Font.Color = Color.Black;
                }
                _mapping.Remove(oldMappingKey);
            }
            
            var range = GetCellRange(colIndex, rowIndex);
            if(range == null)
                return;
            range.FillColor = Color.Green;
            range.Font.Color = Color.White;
        }

        #region Очистка мапы
        // A position holds at most one caption: the old entry here is removed first, and a caption
        // missing from _available (such as the skip entry) leaves the position unmapped.
        var mappingKey = $"{colIndex}|{rowIndex}";
        if(_mapping.ContainsKey(mappingKey))
            _mapping.Remove(mappingKey);
        if (!_available.ContainsKey(name))
            return;
        _mapping.Add(mappingKey, new Tuple<string, string>(_available[name], name));
        #endregion
    }

    /// <summary>
    /// The header is the first row whose column A has data, so a workbook with a title in A1 gets
    /// row 0 as its header.
    /// </summary>
    private int FindTableDataHeader()
    {
        // в первой колонке есть данные
        for (var index = 0; index <= SpreadsheetCtrl.ActiveWorksheet.Rows.LastUsedIndex; index++)
        {
            var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[index, 0];
            if (cell == null)
                continue;
            
            if (cell.HasData)
                return index;
        }

        return -1;
    }
    
    /// <summary>
    /// Scans upward from the last used row and stops at the header row, returning the
    /// lowest-positioned row with data in column A below the header, or -1 when there is none.
    /// </summary>
    private int FindEndDataRowIndex()
    {
        for (var index = SpreadsheetCtrl.ActiveWorksheet.Rows.LastUsedIndex; index >= 0; index--)
        {
            if (index <= _dataBeginsRowIndex)
                break;
            
            var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[index, 0];
            if (cell == null)
                continue;
            
            if (cell.HasData) 
                return index;
        }

        return -1;
    }

    /// <summary>
    /// A merged cell whose text equals the given phrase, ignoring case, marks the sheet as Таблица;
    /// any other sheet is treated as КУТС.
    /// </summary>
    private void SetMappingTypeFromDocument()
    {
        var type = SpreadsheetCtrl.ActiveWorksheet.Cells.GetMergedRanges().FirstOrDefault(f => f.Value is { IsText: true } && f.Value.TextValue.ToLowerInvariant() == "Карточка транспортного средства".ToLowerInvariant()) != null
            ? ClaimExcelMappingType.Таблица
            : ClaimExcelMappingType.КУТС;
        
        SetMappingType(type);
    }

    /// <summary>
    /// Null when no radio item is selected, which callers treat as "no mapping possible".
    /// </summary>
    private ClaimExcelMappingType? GetMappingType()
    {
        if (TypeRadioGrp.SelectedIndex < 0)
            return null;
        return (ClaimExcelMappingType)TypeRadioGrp.Properties.Items[TypeRadioGrp.SelectedIndex].Value;
    }
    
    /// <summary>
    /// A null type clears the selection; otherwise the index of the matching enum value is
    /// selected.
    /// </summary>
    private void SetMappingType(ClaimExcelMappingType? t)
    {
        if (t == null)
        {
            TypeRadioGrp.SelectedIndex = -1;
            return;
        }
        TypeRadioGrp.SelectedIndex = TypeRadioGrp.Properties.Items.GetItemIndexByValue(t.Value);
    }

    /// <summary>
    /// Only КУТС sheets have header and end rows; Таблица leaves both indices as they were. When no
    /// header is found, the rows are neither set further nor highlighted.
    /// </summary>
    private void ParseDataTable()
    {
        var type = GetMappingType();
        if (type == null || type == ClaimExcelMappingType.Таблица)
            return;
        
        _dataBeginsRowIndex = FindTableDataHeader();
        _dataEndsRowIndex = FindEndDataRowIndex();
        
        if (_dataBeginsRowIndex < 0)
            return;

        if (_dataEndsRowIndex < 0 && _dataEndsRowIndex <= _dataBeginsRowIndex)
            _dataEndsRowIndex = SpreadsheetCtrl.ActiveWorksheet.Rows.LastUsedIndex;
        
        HighlightRow(_dataBeginsRowIndex, Color.GreenYellow);
        HighlightRow(_dataEndsRowIndex, Color.OrangeRed);
    }

    /// <summary>
    /// Заполняет таблицу с данными из Excel
    /// </summary>
    private async Task LoadData()
    {
        // With nothing mapped, the existing rows are kept as they are.
        if(!_mapping.Any())
            return;
        
        var type = GetMappingType();
        if (type == null)
            return;

        try
        {
            GridVw.ShowLoadingPanel();
            _data.Clear();
            
            if (type == ClaimExcelMappingType.КУТС)
            {
                // Without a header row the method returns from inside the try with _data already
                // emptied, and the found values are not computed.
                if (_dataBeginsRowIndex < 0)
                    return;

                // One record per sheet row, header excluded and end row included: header 3 and end
                // 10 give rows 4 to 10. Values are the cells' displayed text, so numbers and dates
                // arrive as strings formatted as on screen.
                for (var rowIndex = _dataBeginsRowIndex + 1; rowIndex <= _dataEndsRowIndex; rowIndex++)
                {
                    var add = new ClaimExcelModel
                    {
                        RowIndex = rowIndex
                    };
                    foreach (var map in _mapping)
                    {
                        var colRow = ParseColRowStr(map.Key);
                        var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[rowIndex, colRow.Item1];
                        if (cell != null)
                        {
                            var value = cell.DisplayText;
                            add.SetValue(map.Value.Item1, value);   
                        }
                    }
                    _data.Add(add);    
                }
            }
            else if (type == ClaimExcelMappingType.Таблица)
            {
                // Таблица builds a single record from all mapped cells, reading merged ranges as
                // one value; RowIndex ends up as the row of the last mapped cell read.
                var add = new ClaimExcelModel();
                foreach (var map in _mapping)
                {
                    var colRow = ParseColRowStr(map.Key);
                    var range = GetCellRange(colRow.Item1, colRow.Item2);
                    if (range != null)
                    {
                        var value = UiExts.GetRangeDisplayText(SpreadsheetCtrl, range); 
                        add.SetValue(map.Value.Item1, value);
                        add.RowIndex = colRow.Item2;
                    }
                }
                _data.Add(add);
            }
        }
        catch (Exception ex)
        {
            XtraMessageBox.Show(ex.Message, "Ошибка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
        await SetDataFoundValuesAsync();
        GridVw.BestFitColumns(true);
    }

    /// <summary>
    /// For КУТС the key is the header cells from column A, joined by '|', up to the first blank
    /// cell. Headers "A", "B", "C" and then a gap give "A|B|C", and columns after the gap are
    /// ignored. Таблица gives "0", and a null type gives null.
    /// </summary>
    private string GetFileHeaderKey(ClaimExcelMappingType? type)
    {
        if (type == null)
            return null;
        
        if (type == ClaimExcelMappingType.КУТС)
        {
            if(_dataBeginsRowIndex < 0)
                return null;
            
            var headers = new List<string>();
            for (var col = 0; col <= SpreadsheetCtrl.ActiveWorksheet.Columns.LastUsedIndex; col++)
            {
                var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[_dataBeginsRowIndex, col];
                if (cell == null)
                    break;
                
                // The cell value is turned into text through object.ToString and normalised; a
                // blank value ends the header.
                var cellValue = ((object)cell.Value).ToString().NormalizeString();
                if (string.IsNullOrWhiteSpace(cellValue))
                    break;
                
                headers.Add(cellValue);
            }
            return string.Join('|', headers);
        }

        return "0";
    }

    /// <summary>
    /// Counts the same header cells that GetFileHeaderKey joins, stopping at the first blank; 0
    /// when no header row is set.
    /// </summary>
    private int GetFileHeadersCount()
    {
        if(_dataBeginsRowIndex < 0)
            return 0;
        
        var headers = new List<string>();
        for (var col = 0; col <= SpreadsheetCtrl.ActiveWorksheet.Columns.LastUsedIndex; col++)
        {
            var cell = SpreadsheetCtrl.ActiveWorksheet.Cells[_dataBeginsRowIndex, col];
            if (cell == null)
                break;
            
            var cellValue = ((object)cell.Value).ToString().NormalizeString();
            if (string.IsNullOrWhiteSpace(cellValue))
                break;
                    
            headers.Add(cellValue);
        }
        return headers.Count;
    }

    /// <summary>
    /// Finds the caption shown in the tooltip. In Таблица mode the mapped cell must lie inside the
    /// range; in КУТС mode a matching column is enough, so every row of a mapped column shows the
    /// caption.
    /// </summary>
    private string GetMappingNameByRange(CellRange range)
    {
        var type = GetMappingType();
        if (range == null || _mapping == null || type == null)
            return string.Empty;
        
        foreach (var kv in _mapping)
        {
            var parsed = ParseColRowStr(kv.Key);
            if (parsed == null)
                continue;
            
            if (type == ClaimExcelMappingType.Таблица)
            {
                if (parsed.Item1 >= range.LeftColumnIndex
                    && parsed.Item1 <= range.RightColumnIndex
                    && parsed.Item2 >= range.TopRowIndex
                    && parsed.Item2 <= range.BottomRowIndex)
                {
                    return kv.Value.Item2;
                }
            }
            else if (parsed.Item1 >= range.LeftColumnIndex && parsed.Item1 <= range.RightColumnIndex)
            {
                return kv.Value.Item2;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Shows "caption : text" while hovering a mapped cell or merged block; unmapped cells leave
    /// the default tooltip untouched.
    /// </summary>
    private void SpreedsheetTipCtrl_GetActiveObjectInfo(object? sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        if(!ReferenceEquals(e.SelectedControl, SpreadsheetCtrl))
            return;
        DevExpress.Utils.ToolTipControlInfo tIpInfo = null;
        var cell = SpreadsheetCtrl.GetCellFromPoint(e.ControlMousePosition);
        if (cell != null)
        {
            var range = GetCellRange(cell.LeftColumnIndex, cell.TopRowIndex);
            if (range != null)
            {
                var name = GetMappingNameByRange(range);
                if (!string.IsNullOrWhiteSpace(name))
                {
                    var text = UiExts.GetRangeDisplayText(SpreadsheetCtrl, range);
                    tIpInfo = new DevExpress.Utils.ToolTipControlInfo( $"Cell:{cell.RowIndex}{cell.ColumnIndex}",  name + " : " + text);
                }
            }
        }

        if (tIpInfo != null)
            e.Info = tIpInfo;
    }

    /// <summary>
    /// Clears the mapping and all row colours inside one update so the sheet repaints once; header
    /// and end row indices and the grid rows are kept.
    /// </summary>
    private void ClearMappingBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        SpreadsheetCtrl.BeginUpdate();
        _mapping.Clear();
        ClearAllHighlight();
        SpreadsheetCtrl.EndUpdate();
    }

    private void SetAllBtn_Click(object sender, EventArgs e)
    {
        GridVw.SelectAll();
    }

    private void UnsetAllBtn_Click(object sender, EventArgs e)
    {
        GridVw.ClearSelection();
    }

    /// <summary>
    /// Derives a body string from the row. A filled BodyType with a 17-character VIN gives the
    /// trimmed BodyType. Otherwise whitespace is removed from the VIN, and a 17-character result
    /// gives its first 11 characters: "XTA2109901 2345678" gives "XTA21099012". A VIN with a hyphen
    /// gives the part before it, such as "ABC-123" giving "ABC". Anything else returns null.
    /// </summary>
    public string GetCarType(ClaimExcelModel payload)
    {
        if (!String.IsNullOrWhiteSpace(payload.BodyType) && 
            !String.IsNullOrWhiteSpace(payload.Vin) &&
            payload.Vin.Length == 17)
        {
            return payload.BodyType.Trim();
        }
        
        if (string.IsNullOrWhiteSpace(payload.Vin))
            return null;

        var vin = payload.Vin.Trim();
        vin = _removeSpacesRegex.Replace(vin, "");
        
        if (vin.Length == 17)
        {
            return vin.Substring(0, 11);
        }

        if (vin.Contains('-'))
        {
            return vin.Split('-', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()[0];
        }

        return null;
    }

    /// <summary>
    /// Line breaks and runs of two or more spaces become single spaces first. After "ДВС " the text
    /// up to the next space or comma is returned, so "ДВС K4M, 1.6" gives "K4M". Failing that, the
    /// part before the first hyphen is used, and failing that, the whole text, each passed through
    /// Transliterate.
    /// </summary>
    public string GetEngine(string payload)
    {
        if (string.IsNullOrWhiteSpace(payload))
            return string.Empty;

        payload = Regex.Replace(payload, @"[\r\n]+|\s{2,}", " ");

        if (payload.Contains("ДВС ", StringComparison.InvariantCultureIgnoreCase))
        {
            var start = payload.IndexOf("ДВС ",  StringComparison.InvariantCultureIgnoreCase);
            var indexEnd = payload.IndexOf(" ", start + "ДВС ".Length, StringComparison.InvariantCultureIgnoreCase);
            var indexСom = payload.IndexOf(",", start + "ДВС ".Length, StringComparison.InvariantCultureIgnoreCase);
            if (indexEnd < 0)
                indexEnd = payload.Length;
            if (indexСom < 0)
                indexСom = payload.Length;
            var end = Math.Min(indexEnd, indexСom);
            return payload.Substring(start + "ДВС ".Length, end - start - "ДВС ".Length).Transliterate(true, false).Trim();
        }
        
        if (payload.Contains("-", StringComparison.InvariantCultureIgnoreCase))
        {
            return payload.Split("-", StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()[0].Transliterate(false, false); 
        }
        return payload.Transliterate(false, false).Trim();
    }

    /// <summary>
    /// A blank value gives an empty string. A value that fails OGRN validation throws, noting when
    /// it is a valid INN; SetDataFoundValuesAsync catches this per row and reports it with the
    /// row's Npp.
    /// </summary>
    private string GetOgrn(string payload)
    {
        if (string.IsNullOrWhiteSpace(payload))
            return string.Empty;

        
        if (!payload.ValidateOgrn())
        {
            var isInn = payload.ValidateInn();
            throw new Exception($"Значение {payload} не является ОГРН" + (isInn ? ", это ИНН" : ""));
        }
        return payload;
    }

    /// <summary>
    /// The first comma-separated part of Client becomes the name, and the rest is joined back as
    /// passport text. "Name, series 12 34, no 567890" gives the name "Name" and the passport "
    /// series 12 34, no 567890". A filled Passport column replaces that text, and the other fields
    /// are copied unchanged.
    /// </summary>
    private ClaimsImportClientModel GetClientInfo2(ClaimExcelModel payload)
    {
        var clientInfo = new ClaimsImportClientModel();

        if (payload == null)
            return clientInfo;
        
        if (!string.IsNullOrWhiteSpace(payload.Client))
        {
            var splitted = payload.Client.Trim().Split(',');
            
            if (splitted.Length == 1)
            {
                clientInfo.Name = splitted[0];
            }
            else
            {
                clientInfo.Name = splitted[0];
                clientInfo.Passport = string.Join(',', splitted.Skip(1));
            }
        }
        if (!string.IsNullOrWhiteSpace(payload.Passport))
        {
            clientInfo.Passport = payload.Passport;
        }

        clientInfo.Address = payload.Address;
        clientInfo.Ogrn = payload.Ogrn;
        clientInfo.Inn = payload.Inn;
        clientInfo.Snils = payload.Snils;


        return clientInfo;
    }
    
    /// <summary>
    /// Fills the *Found fields of a snapshot of _data taken under LockObject. Each row has its own
    /// try, so one bad row is reported without stopping the rest. The brand is matched by name, the
    /// model within the brand, the frame within the model, and the checklist by VIN within the
    /// laboratory. Errors are logged and shown together at the end.
    /// </summary>
    private async Task SetDataFoundValuesAsync()
    {
        try
        {
            GridVw.ShowLoadingPanel();
            List<ClaimExcelModel> data;
            lock (LockObject)
            {
                data = _data.ToList();
            }
            var errors = new List<string>();
            foreach (var claim in data)
            {
                try
                {
                    #region client parse
                    var clientInfo = GetClientInfo2(claim);
                    claim.ClientFound = clientInfo.Name;
                    claim.AddressFound = clientInfo.Address;
                    claim.OgrnFound = GetOgrn(clientInfo.Ogrn);
                    claim.ClientDocumentFound = clientInfo.Passport;
                    #endregion
                    
                    #region vehicle parse
                    claim.ReleaseYearFound = GetReleaseYear(claim);
                    claim.VinFound = claim.Vin.Transliterate(true, true);
                    claim.EngineCapacityFound = ParseInt(claim.EngineCapacity);
                    claim.MaxWeightFound = ParseInt(claim.MaxWeight);
                    claim.WeightFound = ParseInt(claim.Weight); 
                    claim.PowerKwFound = ParseDecimal(claim.PowerKw);
                    claim.GlonassIdFound = claim.GlonassId; 
                    claim.GlonassModelFound = claim.GlonassModel;

                    VehicleFrameModel frame = null;
                    await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

                    // Both sides go through trim and upper, so "kia " in the file matches "KIA" in
                    // the table.
                    var brand = await db.QueryFirstOrDefaultAsync<VehicleBrandModel>("select * from vehicle_brands " 
                                                                                + "where trim(upper([Name])) = trim(upper(@brandStr))", 
                        new { brandStr = claim.Brand.Transliterate(true, false).Trim() });
                    
                    claim.BrandIdFound = brand?.Id;
                    
                    // With no brand found, @Id is null and a model of that name from any brand
                    // matches; the query takes the first one returned.
                    var model = await db.QueryFirstOrDefaultAsync<VehicleModelModel>(
                        """
                            select * from vehicle_models 
                            where trim(upper([Name])) = trim(upper(@modelStr))
                            and (@Id is null OR (@Id is not null AND BrandId = @Id))
                        """, 
                        new { modelStr = claim.Model.Transliterate(true, false).Trim(), brand?.Id });
                    
                    claim.ModelIdFound = model?.Id;
                    
                    // A filled BodyType is used as given; otherwise the body string is derived
                    // from the VIN by GetCarType.
                    var bodyStr = string.IsNullOrWhiteSpace(claim.BodyType) ? GetCarType(claim).Transliterate(true, false) : claim.BodyType.Transliterate(true, false).Trim();
                    frame = await db.QueryFirstOrDefaultAsync<VehicleFrameModel>(
                        """
                            select * from vehicle_frames 
                            where trim(upper([Name])) = trim(upper(@bodyKind))
                            and (@Id is null OR (@Id is not null AND ModelId = @Id))
                        """, 
                        new { bodyKind = bodyStr, model?.Id });
                    
                    claim.BodyKindIdFound = frame?.Id;



                    // The checklist must carry exactly the matched VIN and belong to an address of
                    // the chosen laboratory, the same rule the checklist column editor uses.
                    var chk = await db.QueryFirstOrDefaultAsync<DocChecklistModel>(
                        """
                        select * from doc_checklists a where Vin = @VinFound
                              AND EXISTS
                                     (SELECT NULL
                                      FROM laboratories_address la
                                      WHERE la.LaboratoryId = @Id AND la.Id = a.LaboratoryAddressId)
                        """, new { claim.VinFound, _laboratory.Id});
                    claim.DocChecklistId = chk?.Id;
                    // The engine is taken from the matched frame, so no frame means no engine.
                    claim.EngineIdFound = frame?.EngineId;
                    
                    #endregion
                }
                catch (Exception ex)
                {
                    errors.Add((string.IsNullOrWhiteSpace(claim.Npp) ? "" : claim.Npp + ": ")  + ex.Message);
                }
            }

            if (errors.Any())
            {
                var errorsMessage = string.Join("\r\n", errors);
                Program.Log.Error(errorsMessage);
                XtraMessageBox.Show(errorsMessage, "Ошибки разбора", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
        GridVw.BestFitColumns(true);
    }

    private string RemoveDates(string input)
    {
        return Regex.Replace(input, @"\b\d{2}\.\d{2}\.\d{4}\b", "");
    }
    
    /// <summary>
    /// Spaces and non-breaking spaces are removed and other separators become dots. "2019" stays,
    /// "19" becomes "2019", and "01.05.2019" or "05/2019" give "2019". Only inputs with two or
    /// three parts are searched for a four-digit part, so "2019г", which becomes "2019.", yields
    /// null.
    /// </summary>
    private string ParseYear(string s)
    {
        if (string.IsNullOrWhiteSpace(s))
            return null;
        s = s.Trim().Replace(" ", "").Replace($"{Convert.ToChar(160)}", "");
        s = _releaseYearRegex.Replace(s, ".");
        
        if (!s.Contains('.') && s.Length == 4 && int.TryParse(s, out _))
        {
            return s;
        }
        if (!s.Contains('.') && s.Length == 2 && int.TryParse(s, out _))
        {
            return "20" + s;
        } 
        if(s.Contains('.'))
        {
            var splitted = s.Split('.', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
            switch (splitted.Length)
            {
                case 2:
                case 3:
                    return splitted.FirstOrDefault(tt => tt.Length == 4 && int.TryParse(tt, out _));
            }
        }
        return null;
    }

    /// <summary>
    /// Null for a blank value or for anything ParseYear cannot turn into digits.
    /// </summary>
    public int? GetReleaseYear(ClaimExcelModel payload)
    {
        if (string.IsNullOrWhiteSpace(payload.ReleaseYear))
            return null;
        if (int.TryParse(ParseYear(payload.ReleaseYear), out var result))
            return result;

        return null;
    }

    /// <summary>
    /// Keeps the digits only, so "1.6" gives 16 and "-5" gives 5; digits beyond the range of int
    /// make TryParse fail and return null.
    /// </summary>
    private int? ParseInt(string s)
    {
        if (string.IsNullOrWhiteSpace(s))
            return null;
        
        if (int.TryParse(_intRegex.Replace(s, ""), out var result))
            return result;

        return null;
    }
    
    /// <summary>
    /// A comma becomes a dot and the invariant culture parses the result, so "77,2" gives 77.2. A
    /// value with both separators, like "1,234.5", becomes "1.234.5" and returns null.
    /// </summary>
    public static decimal? ParseDecimal(string s)
    {
        if (string.IsNullOrWhiteSpace(s))
            return null;
        
        if (Decimal.TryParse(s.Replace(',', '.').Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out var result))
            return result;

        return null;
    }

    // моя говнопапря для поиска фиоков
    private string FindClientPart(string client, string searchFor, IEnumerable<string> stopNames, int nameIndex, out int lastIndex, bool ignoreSearchForLength = false)
    {
        var index = client.IndexOf(searchFor, nameIndex, StringComparison.InvariantCultureIgnoreCase);
        if (index < 0)
        {
            lastIndex = -1;
            return null;
        }

        foreach (var s in stopNames.Except(new List<string>() { searchFor }))
        {
            var indexEnd = client.IndexOf(s, index, StringComparison.InvariantCultureIgnoreCase);
            if (indexEnd > 0)
            {
                lastIndex = indexEnd;
                return client.Substring(index + (ignoreSearchForLength ? 0 : searchFor.Length), indexEnd - (index + (ignoreSearchForLength ? 0 : searchFor.Length))).Trim();
            }
        }
        lastIndex = -1;

        return client.Substring(index + (ignoreSearchForLength ? 0 : searchFor.Length), client.Length - (index + (ignoreSearchForLength ? 0 : searchFor.Length)));
    }

    private List<string> GetStopNames()
    {
        var wordsAdd = new List<string>() { ",", "\u00A0", " ", "\r", "\n" };
        var words = new List<string>() { "ОГРН", "ИНН", "СНИЛС", "ПАСПОРТ", "АДРЕС" };
        var stopNames = wordsAdd
            .SelectMany(prefix => wordsAdd, (prefix, sufix) => new { prefix, sufix })
            .SelectMany(a => words, (a, word) => a.prefix + word + a.sufix)
            .ToList();
        stopNames.AddRange(new List<string>() { ",", "\r", "\n",});
        return stopNames;
    }

    private List<string> GetStopNamesPassportIssued()
    {
        var wordsAdd = new List<string>() { " ", "\u00A0" };
        var words = new List<string>() { "ВЫДАН" };
        var stopNames = wordsAdd
            .SelectMany(prefix => wordsAdd, (prefix, sufix) => new { prefix, sufix })
            .SelectMany(a => words, (a, word) => a.prefix + word + a.sufix)
            .ToList();
        return stopNames;
    }
    
    private ClaimsImportClientModel GetClientInfoCommas(ClaimExcelModel payload)
    {
        var splitted = payload.Client.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
        var clientInfo = new ClaimsImportClientModel();
        
        if (!string.IsNullOrWhiteSpace(payload.Passport))
        {
            clientInfo.Passport = payload.Passport;
        }
        if (!string.IsNullOrWhiteSpace(payload.PassportIssued))
        {
            clientInfo.PassportIssued = payload.PassportIssued;
        }
        
        if (!string.IsNullOrWhiteSpace(payload.Inn))
        {
            clientInfo.Inn = payload.Inn.Trim();
        }

        if (!string.IsNullOrWhiteSpace(payload.Snils))
        {
            clientInfo.Snils = payload.Snils.Trim();
        }

        if (!string.IsNullOrWhiteSpace(payload.Ogrn))
        {
            clientInfo.Ogrn = payload.Ogrn.Trim();
        }

        if (!string.IsNullOrWhiteSpace(payload.Address))
        {
            clientInfo.Address = payload.Address.Trim();
        }
        
        clientInfo.Name = splitted[0];
        
        var documentNumberSeries = "";
        var documentNumber = "";
        int passportIndex = -1;
        for (var index = 1; index < splitted.Length; index++)
        {
            var part = splitted[index];
            if (part.StartsWith("ПАСПОРТ", StringComparison.InvariantCultureIgnoreCase))
            {
                passportIndex = index;
            }
            
            if (string.IsNullOrWhiteSpace(clientInfo.Snils) && part.StartsWith("СНИЛС", StringComparison.InvariantCultureIgnoreCase))
                clientInfo.Snils = part.Replace("СНИЛС", "", StringComparison.InvariantCultureIgnoreCase).Replace(":", "").Trim();
            if (string.IsNullOrWhiteSpace(clientInfo.Inn) && part.StartsWith("ИНН", StringComparison.InvariantCultureIgnoreCase))
                clientInfo.Inn = part.Replace("ИНН", "", StringComparison.InvariantCultureIgnoreCase).Replace(":", "").Trim();
            if (string.IsNullOrWhiteSpace(clientInfo.Ogrn) && part.StartsWith("ОГРН", StringComparison.InvariantCultureIgnoreCase))
                clientInfo.Ogrn = part.Replace("ОГРН", "", StringComparison.InvariantCultureIgnoreCase).Replace(":", "").Trim();
            
            if (string.IsNullOrWhiteSpace(clientInfo.PassportIssued) && part.StartsWith("ВЫДАН", StringComparison.InvariantCultureIgnoreCase))
                clientInfo.PassportIssued = part.Replace("ВЫДАН", "", StringComparison.InvariantCultureIgnoreCase).Replace(":", "").Trim();

            if (part.StartsWith("ПАСПОРТ", StringComparison.InvariantCultureIgnoreCase) || part.StartsWith("СЕРИЯ", StringComparison.InvariantCultureIgnoreCase) || part.StartsWith("НОМЕР", StringComparison.InvariantCultureIgnoreCase) || part.StartsWith("№", StringComparison.InvariantCultureIgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(documentNumberSeries))
                {
                    var regex = @"\b\d{4}\b";
                    var match = Regex.Match(part, regex);
                    if (match.Success)
                    {
                        documentNumberSeries = match.Value;
                    }
                    else
                    {
                        regex = @"\b\d{2} \d{2}\b";
                        match = Regex.Match(part, regex);
                        if (match.Success)
                        {
                            documentNumberSeries = match.Value;
                        }
                    }
                }
                
                if (string.IsNullOrWhiteSpace(documentNumber))
                {
                    var regex = @"\b\d{6}\b";
                    var match = Regex.Match(part, regex);
                    if (match.Success)
                    {
                        documentNumber = match.Value;
                    }
                }
            }
        }

        if (!string.IsNullOrWhiteSpace(documentNumberSeries) && !string.IsNullOrWhiteSpace(documentNumber))
        {
            clientInfo.PassportNo = documentNumberSeries + " " + documentNumber;
        }

        var othersStopNames = new List<string>() { "СНИЛС", "ИНН", "АДРЕС" };
        if(passportIndex > 0)
        {
            clientInfo.Passport = "";
            var parts = string.Join(',', splitted.Skip(passportIndex));
            foreach (var stopName in othersStopNames)
            {
                var pIndex = parts.IndexOf(stopName, StringComparison.InvariantCultureIgnoreCase);
                if (pIndex > 0)
                {
                    var passport = parts.Substring(0, pIndex).Trim(',', ' ');
                    if (string.IsNullOrWhiteSpace(clientInfo.Passport))
                        clientInfo.Passport = passport;
                    else if (passport.Length < clientInfo.Passport.Length)
                    {
                        clientInfo.Passport = passport;
                    }
                }
            }
        }
        
        if (!string.IsNullOrWhiteSpace(clientInfo.Passport))
        {
            var issuedByIndex = clientInfo.Passport.IndexOf("ВЫДАН", StringComparison.InvariantCultureIgnoreCase);
            if(issuedByIndex > 0)
                clientInfo.PassportIssuedBy = clientInfo.Passport.Substring(issuedByIndex + "ВЫДАН".Length).Replace(clientInfo.PassportIssued ?? "~", "").Trim(' ', ',', ':');
        }

        return clientInfo;
        
    }
    
    private ClaimsImportClientModel GetClientInfo(ClaimExcelModel payload, bool useCommaFirst = false)
    {
        if (useCommaFirst)
        {
            return GetClientInfoCommas(payload);
        }
        
        var clientInfo = new ClaimsImportClientModel();

        if (!string.IsNullOrWhiteSpace(payload.Passport))
        {
            clientInfo.Passport = payload.Passport;
        }
        if (!string.IsNullOrWhiteSpace(payload.PassportIssued))
        {
            clientInfo.PassportIssued = payload.PassportIssued;
        }
        if (!string.IsNullOrWhiteSpace(payload.Address))
        {
            clientInfo.Address = payload.Address.Trim();
        }
        if (!string.IsNullOrWhiteSpace(payload.Ogrn))
        {
            clientInfo.Ogrn = payload.Ogrn.Trim();
        }

        var client = string.IsNullOrWhiteSpace(payload.Client) ? "" : payload.Client.Trim();
        var stopNames = GetStopNames();
        var firstIndex = -1;
        foreach (var stopName in stopNames)
        {
            firstIndex = client.IndexOf(stopName, StringComparison.InvariantCultureIgnoreCase);
            if (firstIndex > 3)
            {
                clientInfo.Name = client.Substring(0, firstIndex).Trim();
                break;
            }
        }

        if (firstIndex < 4)
        {
            clientInfo.Name = client;
            return clientInfo;
        }
        
        clientInfo.Inn = string.IsNullOrWhiteSpace(payload.Inn) ? FindClientPart(client, "ИНН", stopNames, firstIndex, out _) : payload.Inn.Trim();
        clientInfo.Ogrn = string.IsNullOrWhiteSpace(payload.Ogrn) ? FindClientPart(client, "ОГРН", stopNames, firstIndex, out _) : payload.Ogrn.Trim();
        clientInfo.Snils = string.IsNullOrWhiteSpace(payload.Snils) ? FindClientPart(client, "СНИЛС", stopNames, firstIndex, out _) : payload.Snils.Trim();
        clientInfo.Passport = FindClientPart(client, "ПАСПОРТ", stopNames, firstIndex, out var passportIndexEnd, true);
        
        if (passportIndexEnd > firstIndex)
        {
            foreach (var stopName in stopNames)
            {
                var issuedIndex = client.IndexOf(stopName, passportIndexEnd + 1, StringComparison.InvariantCultureIgnoreCase);
                if (issuedIndex > 0)
                {
                    clientInfo.PassportIssued = client.Substring(passportIndexEnd + 1, issuedIndex - (passportIndexEnd)).Trim();
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(clientInfo.PassportIssued))
            {
                clientInfo.PassportIssued = client.Substring(passportIndexEnd + 1).Trim();
            }
        }

        var toTrim = new[] {',', '\r', '\n', '\u00A0', '\t', ' '};
        clientInfo.Name = clientInfo.Name?.Trim(toTrim);
        clientInfo.Inn = clientInfo.Inn?.Trim(toTrim);
        clientInfo.Snils = clientInfo.Snils?.Trim(toTrim);
        clientInfo.Ogrn = clientInfo.Ogrn?.Trim(toTrim);
        if (!string.IsNullOrWhiteSpace(clientInfo.Ogrn) && clientInfo.Ogrn.Contains(" "))
        {
            var splittedOgrn = clientInfo.Ogrn.Split(" ", StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
            clientInfo.Ogrn = splittedOgrn[0];
        }
        
        clientInfo.Passport = clientInfo.Passport?.Trim(toTrim);
        if (string.IsNullOrWhiteSpace(clientInfo.PassportIssued) && !string.IsNullOrWhiteSpace(clientInfo.Passport))
        {
            var issuedStopNames = GetStopNamesPassportIssued().ToList();
            foreach (var stopName in issuedStopNames)
            {
                var issuedIndex = clientInfo.Passport.IndexOf(stopName, StringComparison.InvariantCultureIgnoreCase);
                if (issuedIndex >= 0)
                {
                    clientInfo.PassportIssued = clientInfo.Passport.Substring(issuedIndex);
                    clientInfo.Passport = clientInfo.Passport.Replace(clientInfo.PassportIssued, "", StringComparison.InvariantCultureIgnoreCase);
                    break;
                }
            }
        }

        if (!string.IsNullOrWhiteSpace(clientInfo.Passport))
        {
            clientInfo.PassportNo = _passportNoRegex.Replace(clientInfo.Passport, "").Trim();
            clientInfo.PassportNo = _removeSpacesRegex.Replace(clientInfo.PassportNo, " ");
        }
        
        clientInfo.PassportNo = clientInfo.PassportNo?.Trim(toTrim);
        clientInfo.PassportIssued = clientInfo.PassportIssued?.Trim(toTrim);
        if (!string.IsNullOrWhiteSpace(clientInfo.PassportIssued))
        {
            var issueByText = clientInfo.PassportIssued.Replace("ВЫДАН", "", StringComparison.InvariantCultureIgnoreCase).Trim();
            clientInfo.PassportIssuedBy = RemoveDates(issueByText).Trim();
            if (!string.IsNullOrWhiteSpace(clientInfo.PassportIssuedBy))
            {
                clientInfo.PassportIssued = clientInfo.PassportIssued.Replace(clientInfo.PassportIssuedBy, "", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        return clientInfo;
    }

    
    /// <summary>
    /// Creates or updates one claim document per selected row that has a checklist, in a single
    /// transaction. New claims are numbered after the laboratory's current maximum: a maximum of 41
    /// and three new rows give 42, 43 and 44. Rows with a DocClaimId reuse that claim and keep its
    /// number. Any failure logs the error, rolls back and rethrows to ImportToolbarBtn_ItemClick.
    /// </summary>
    private async Task CreateDocClaimsAsync()
    {
        if (_brokersLookupEdit.EditValue == null)
        {
            throw new Exception("Брокер не указан");
        }
        var brokerId = Convert.ToInt32(_brokersLookupEdit.EditValue);
        
        var data = GridVw.GetSelectedRowsData<ClaimExcelModel>() ?? new List<ClaimExcelModel>();
        
        var claimsCrud = new DocClaimsService();
        var framesCrud = new VehicleFramesService();
        
        var claimType = (ClaimType)ClaimTypeRadioGrp.EditValue;
        
        var dated = DateTime.Now.Trunc();
        
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await db.OpenAsync();
        await using var trn = await db.BeginTransactionAsync();

        int lastClaimNo;
        try
        {
            // UPDLOCK with HOLDLOCK keeps the rows read for this laboratory locked until commit,
            // so a parallel import waits instead of reading the same maximum.
            lastClaimNo = await db.ExecuteScalarAsync<int>(
                "SELECT isnull(max(No), 0) FROM doc_claims WITH (UPDLOCK, HOLDLOCK) where LaboratoryId = @Id ", _laboratory, transaction: trn);
            
            foreach (var row in data)
            {
                if (row.DocChecklistId == null)
                    continue;
                
                var claim = row.DocClaimId == null ? new DocClaimModel() {No = ++lastClaimNo} : await claimsCrud.GetAsync(row.DocClaimId.Value, trn);
                claim.Dated = dated;
                claim.LaboratoryId = _laboratory.Id;
                claim.ClaimType = claimType;
                claim.Checked = false;
                claim.BrokerId = brokerId;

                // Names of individuals go through RuInitcap, while names of legal entities are
                // kept as found.
                claim.Client = claimType == ClaimType.ЗаявкаЮридическогоЛица || claimType == ClaimType.ЗаявкаЮридическогоЛицаИспытания ? row.ClientFound : row.ClientFound.RuInitcap();
                claim.ClientDocument = row.ClientDocumentFound;
                claim.ClientAddress = row.AddressFound;
                claim.Ogrn = row.OgrnFound;
                
                claim.BrandId = row.BrandIdFound;
                claim.ModelId = row.ModelIdFound;
                claim.FrameId = row.BodyKindIdFound;
                claim.EngineId = row.EngineIdFound;
                claim.Vin = row.VinFound;
                claim.ReleaseYear = row.ReleaseYearFound;
                claim.EngineCapacity = row.EngineCapacityFound;
                claim.Power = row.PowerKwFound;
                claim.EquipedWeight = row.WeightFound;
                claim.MaxWeight = row.MaxWeightFound;
                claim.GlonassId = row.GlonassIdFound;
                claim.GlonassModel = row.GlonassModelFound;
                claim.CheckListId = row.DocChecklistId;

                // The category is copied from the matched frame.
                if (claim.FrameId != null)
                {
                    var frame = await framesCrud.GetAsync(claim.FrameId.Value, trn);
                    claim.CategoryId = frame.CategoryId;
                }
                
                
                if (claim.CheckListId != null)
                {
                    var filesCrud = new FilesCrudService();
                    // The checklist's files are read through files_sources for a fixed file type,
                    // ordered by Id.
                    var checkFiles = await filesCrud.GetListAsync(
                        """
                        EXISTS
                             (SELECT NULL
                              FROM files_sources fs
                              WHERE fs.Source = 'doc_checklists' AND fs.FileId = x.Id AND fs.SourceId = @CheckListId)
                        AND x.[Type] = 18 
                        """, claim, null, " x.Id asc ", true);
                    // At most eight files are linked, to Photo1Id through Photo8Id in Id order:
                    // eleven files fill all eight, and three fill Photo1Id to Photo3Id. An
                    // existing claim keeps its earlier values in the slots not filled here.
                    for (var i = 1; i <= Math.Min(checkFiles.Count, 8); i++)
                    {
                        var f = checkFiles[i - 1];
                        claim.SetValue($"Photo{i}Id", f.Id);
                    }
                }
                
                

                if (row.DocClaimId == null)
                {
                    // Dommel returns the new key as an object, so it is converted before being
                    // stored on the model.
                    claim.Id = Convert.ToInt32(await db.InsertAsync(claim, trn));
                }
                else
                {
                    await db.UpdateAsync(claim, trn);
                }
            }

            await trn.CommitAsync();
        }
        catch (Exception e)
        {
            Program.Log.Error(e);
            await trn.RollbackAsync();
            throw;
        }
        
    }

    /// <summary>
    /// Called on closing; a failure is only logged so it cannot stop the form from closing.
    /// </summary>
    private void SaveLayout()
    {
        try
        {
            using var stream = new MemoryStream();
            GridVw.SaveLayoutToStream(stream);
            stream.Position = 0;
            using var reader = new StreamReader(stream);
            _layoutService.Set(reader.ReadToEnd());
        }
        catch (Exception e)
        {
            Program.Log.Error(e, "Вид формы загрузки заявок не сохранён");
        }
    }

    /// <summary>
    /// An empty stored layout keeps the layout built in SetupGrid.
    /// </summary>
    private async Task RestoreLayoutAsync()
    {
        var text = await _layoutService.GetAsync();
        if (!string.IsNullOrWhiteSpace(text))
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
            GridVw.RestoreLayoutFromStream(stream);
        }
    }

    /// <summary>
    /// After confirmation it clears sorting, grouping and every filter, then loads the default
    /// layout from the resources; that layout is what SaveLayout stores on the next close.
    /// </summary>
    private void ResetViewBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (DialogResult.OK !=
            XtraMessageBox.Show("Вернуть настройки таблицы в первоначальный вид?", "Настройка вида таблицы",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            return;
        
        GridVw.ClearSorting();
        GridVw.ClearGrouping();
        GridVw.ClearInHeaderSearchText();
        GridVw.ClearColumnsFilter();
        GridVw.ClearFindFilter();

        var data = Properties.Resources.ClaimsImportFormGridDefault;
                
        if (!string.IsNullOrWhiteSpace(data))
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            GridVw.RestoreLayoutFromStream(stream);
        }
    }

    private void ClaimsImportForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        SaveLayout();
    }
}
