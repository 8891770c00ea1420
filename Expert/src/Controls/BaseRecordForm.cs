/*
 * Serves as a generic editing window for one BaseModel record of type T. During construction it
 * generates the editors from the model's properties and attributes. Optional add-ons are an
 * attached-files tab and a parameters control implementing IRecordFormAddService, both kept in
 * RecordAdds. FormOnLoad builds the tabs and toolbar, then reads the stored record and add-ons or
 * applies default values, and only after that starts change tracking. Saving validates, writes the
 * record and every add-on in one SQL transaction, rereads them and commits. For BaseDocModel
 * types, commit and rollback set or clear HeaderId, which drives the toolbar, editability and
 * title.
 */
using Dapper;

using DevExpress.Utils;

using DevExpress.Xpo.DB.Exceptions;

using DevExpress.XtraBars;

using DevExpress.XtraDataLayout;

using DevExpress.XtraEditors;

using DevExpress.XtraEditors.Controls;

using DevExpress.XtraEditors.Repository;

using DevExpress.XtraLayout;

using DevExpress.XtraSplashScreen;

using DevExpress.XtraTab;

using Expert.Forms.Utils;

using Expert.Services;

using Expert.Services.Interfaces;

using ExpertModels;

using ExpertModels.Attributes;

using ExpertModels.Laboratory;



using NLog;

using System.ComponentModel;

using System.ComponentModel.DataAnnotations;

using System.ComponentModel.DataAnnotations.Schema;

using System.Data;

using System.Reflection;

using Expert.Utils;



namespace Expert.Controls;

public partial class BaseRecordForm<T> : ABaseRecordForm<T> where T : BaseModel

{

    /// <summary>
    /// Created only in SetFilesTab when the options enable files and stays null otherwise, which is
    /// why FormOnShown tests it for null and FormClosed checks HasFiles before using it.
    /// </summary>
    protected FileGridControl FilesCtrl;

    /// <summary>
    /// Attached to the "more" submenu once by the null-coalescing assignment in SetToolbar.
    /// SetToolbar and SetDocumentToolbar then enable it according to the document's HeaderId.
    /// </summary>
    protected BarSubItem MovementsMenu;

    /// <summary>
    /// Dirty flag raised by Record_PropertyChanged, including add-on list changes. It is cleared
    /// after a successful save, delete, commit or rollback. While it is set, closing asks whether
    /// to save and commit refuses to run.
    /// </summary>
    protected bool HasRecordChanged;

    /// <summary>
    /// Set only by the constructor that takes an id. It makes FormOnLoad read the record and its
    /// add-ons from the database instead of applying default values.
    /// </summary>
    protected bool ShallLoadRecord;

    /// <summary>
    /// Set to true at the end of a failed save and back to false after a successful save, delete,
    /// commit or rollback.
    /// </summary>
    private bool _isErrorOccured;

    /// <summary>
    /// Set only by the Yes answer of the closing prompt. A successful save consumes it and closes
    /// the form, and a failed save clears it so the form stays open.
    /// </summary>
    private bool _closeAfterSave;



    /// <summary>
    /// Each entry is saved with the record's Id inside the save transaction, reloaded after reads,
    /// filled for new records, and made editable or read-only together with the document.
    /// </summary>
    protected List<IRecordFormAddService> RecordAdds = new();

    /// <summary>
    /// ShallLoadRecord stays false here, so FormOnLoad takes the default-values branch.
    /// </summary>
    public BaseRecordForm(IBaseCrudService<T> crud, BaseRecordFormOptions parameters = null) : base(crud, parameters)

    {

        InitializeComponent();

        Init();

    }



    /// <summary>
    /// The record is identified only by id, so ShallLoadRecord is set and FormOnLoad fetches the
    /// stored row and its add-ons.
    /// </summary>
    public BaseRecordForm(IBaseCrudService<T> crud, int id, BaseRecordFormOptions parameters = null) : base(crud, id, parameters)

    {

        InitializeComponent();

        ShallLoadRecord = true;

        Init();

    }



    /// <summary>
    /// A ready record, such as the copy opened by CopyBtnOnItemClick, is not reread. When its Id is
    /// 0 or less, its add-ons are filled from Options.InitialRecord, and when the Id is positive
    /// they are loaded.
    /// </summary>
    public BaseRecordForm(IBaseCrudService<T> crud, T record, BaseRecordFormOptions parameters = null) : base(crud, record, parameters)

    {

        InitializeComponent();

        Init();

    }



    protected void Init()

    {

        StartPosition = FormStartPosition.CenterParent;

        // Runs during construction, before Load, so the generated editors bind to the Record
        // instance present now. ReadRecordAsync later copies stored values into that same instance
        // instead of replacing it, which keeps the bindings valid.
        SetDataLayout();

        // Moving the tab control to the front of the z-order makes it dock after the bar dock
        // controls, so its Fill dock takes only the space they leave.
        TabCtrl.BringToFront();

        // The remaining setup waits for Load, because it needs the options, the add-ons and a
        // sized, shown form.
        Load += FormOnLoad;

        Shown += FormOnShown;

        FormClosing += OnFormClosing;

        FormClosed += BaseRecordForm_FormClosed;

    }



    #region Help functions

    /// <summary>
    /// Only modal dialogs are resized, to 60% of the primary screen's working area. For example, a
    /// 1920×1040 working area gives 1152×624.
    /// </summary>
    protected virtual void SetDialogSize()

    {

        if (!Modal || Screen.PrimaryScreen == null) return;

        Width = Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Width * 0.6);

        Height = Convert.ToInt32(Screen.PrimaryScreen.WorkingArea.Height * 0.6);

        // Centers the dialog over its owner, or over the main form when there is none. For
        // example, a parent 1920 wide at Left 0 gives Left = (1920 − 1152) / 2 = 384. The manual
        // start position replaces the CenterParent set in Init.
        var parentForm = Owner ?? Program.MainForm;

        StartPosition = FormStartPosition.Manual;

        Left = parentForm.Left + (parentForm.Width - Width) / 2;

        Top = parentForm.Top + (parentForm.Height - Height) / 2;

    }



    /// <summary>
    /// Guarded by the same HasFiles option that decides whether FilesCtrl is created, so the viewer
    /// cleanup runs only when the control exists.
    /// </summary>
    protected virtual void BaseRecordForm_FormClosed(object sender, FormClosedEventArgs e)

    {

        if (Options.FilesParameters.HasFiles) FilesCtrl.CloseAllFilesViewers();

    }



    /// <summary>
    /// Covers this form with an overlay while a long operation runs. The returned handle must be
    /// passed to HideLoadingPanel, which the commit and rollback handlers do in their finally
    /// blocks.
    /// </summary>
    protected IOverlaySplashScreenHandle ShowLoadingPanel()

    {

        var sh = SplashScreenManager.ShowOverlayForm(this);

        return sh;

    }



    protected void HideLoadingPanel(IOverlaySplashScreenHandle handle)

    {

        SplashScreenManager.CloseOverlayForm(handle);

    }



    /// <summary>
    /// Shows the attached-files tab only when the options enable it, and then builds a
    /// FileGridControl linked to this record through rows in files_sources.
    /// </summary>
    private void SetFilesTab()

    {

        TabFilesPage.PageVisible = Options.FilesParameters.HasFiles;



        if (Options.FilesParameters.HasFiles)

        {

            // The model's [Table] name becomes the Source key of the link rows, so a model without
            // that attribute cannot have files and fails here.
            var tableName = Record.GetType().GetCustomAttribute<TableAttribute>()?.Name;

            if (string.IsNullOrWhiteSpace(tableName))

            {

                throw new Exception($"{Record.GetType().Name} has no Table attribute");

            }

            // The filter keeps files that have a files_sources row for this table and the record's
            // SourceId. The SourceId > 0 test means an unsaved record matches nothing.
            FilesCtrl = new FileGridControl(@$"EXISTS (SELECT NULL FROM files_sources fs
                            WHERE fs.FileId = x.Id AND fs.Source = '{tableName}' AND fs.SourceId = @Id AND fs.SourceId > 0) ",

                Record, Options.FilesParameters.AvailableFileTypeNames, Options.FilesParameters.DefaultFileType);

            FilesCtrl.Dock = DockStyle.Fill;



            var filesSourcesCrud = UiExts.GetCrudService<FileSourceModel>();

            // Runs inside the files control's transaction. It refuses when the record has no
            // positive Id yet and otherwise inserts one link row per new file.
            FilesCtrl.OnNewFilesAsync += async (newFiles, transaction) =>

                                         {

                                             if (Record is null || Record.Id <= 0)

                                             {

                                                 throw new Exception("Перед добавлением файлов сохраните запись");

                                             }



                                             foreach (var file in newFiles)

                                             {

                                                 await filesSourcesCrud.InsertAsync(new FileSourceModel

                                                                                    {

                                                                                            Source = tableName,

                                                                                            SourceId = Record.Id,

                                                                                            FileId = file.Id

                                                                                    }, transaction);

                                             }

                                         };



            // Removes every link row for the deleted file, not only the row pointing at this
            // record.
            FilesCtrl.OnBeforeFileDelete += async (deletedFileId, transaction) =>

                                            {

                                                await transaction.Connection.ExecuteAsync("delete from files_sources where FileId = @deletedFileId", new { deletedFileId }, transaction);

                                            };

            // The files control treats itself as usable only once the record is saved, matching
            // the check in OnNewFilesAsync.
            FilesCtrl.IsReady = () => Record != null && Record.Id > 0;



            TabFilesPage.Controls.Add(FilesCtrl);

        }

    }



    /// <summary>
    /// When the options ask for parameters, the generated fields are shrunk to fit at the top and
    /// the rest of the data tab goes to an add-on control created from a type named in the options.
    /// </summary>
    protected virtual void SetParametersTab()

    {

        if (Options.ParametersOptions.HasParameters)

        {

            ParametersTabCtrl.Visible = ParametersTabCtrl.Enabled = true;



            ParametersTabPage.Text = string.IsNullOrWhiteSpace(Options.ParametersOptions.TabTitle)

                                             ? ParametersTabPage.Text

                                             : Options.ParametersOptions.TabTitle;



            var lastItem = DataLayout.Items.LastOrDefault();

            // The layout height is the bottom of the last item plus a 20-pixel margin and the
            // configured extra. For example, Y 300 with a maximum height of 24 and HeightAdd 0
            // gives 344.
            DataLayout.Height = lastItem.Y + lastItem.MaxSize.Height + 20 + Options.ParametersOptions.HeightAdd;

            // Docking the layout to Top and the parameters tabs to Fill, with the tabs brought to
            // the front, stacks the fields above the parameters.
            DataLayout.Dock = DockStyle.Top;

            ParametersTabCtrl.Dock = DockStyle.Fill;

            ParametersTabCtrl.BringToFront();



            // The control type must have a public constructor that takes the parameters options
            // object.
            var control = (Control)Activator.CreateInstance(Options.ParametersOptions.ParametersListControlType, Options.ParametersOptions);

            if (control is null) throw new Exception($"Не удалось создать контрол {Options.ParametersOptions.ParametersListControlType.Name}");



            // Only an IRecordFormAddService can take part in the save, load, fill and editable
            // loops, so any other type is rejected.
            if (control is not IRecordFormAddService recordAdd) throw new Exception($"{Options.ParametersOptions.ParametersListControlType.Name} не реализует IRecordFormAddService");



            recordAdd.LogicalName = Options.ParametersOptions.LogicalName;



            control.Dock = DockStyle.Fill;

            // FormOnLoad calls this before reading the record, so the first ReadRecordsAddAsync or
            // FillAsync already includes this control.
            RecordAdds.Add(recordAdd);

            ParametersTabPage.Controls.Add(control);

        }

    }



    /// <summary>
    /// Default has no row to report and returns null; derived forms may override it.
    /// </summary>
    protected virtual async Task<int?> GetExcelViewerRowIndex()

    {

        await Task.CompletedTask;



        return null;

    }



    /// <summary>
    /// The file list is refreshed after the form appears, and only when a record exists and the
    /// files tab was built.
    /// </summary>
    protected virtual async void FormOnShown(object sender, EventArgs e)

    {

        if (Record != null && FilesCtrl != null)

        {

            await FilesCtrl.RefreshAsync();

        }

    }



    /// <summary>
    /// Commit and rollback appear only for BaseDocModel types. For other models both buttons are
    /// disabled and hidden.
    /// </summary>
    protected virtual void SetToolbar()

    {

        CommitBtn.Enabled = typeof(T).IsSubclassOf(typeof(BaseDocModel));

        CommitBtn.Visibility = typeof(T).IsSubclassOf(typeof(BaseDocModel)) ? BarItemVisibility.Always : BarItemVisibility.Never;



        RollbackBtn.Enabled = typeof(T).IsSubclassOf(typeof(BaseDocModel));

        RollbackBtn.Visibility = typeof(T).IsSubclassOf(typeof(BaseDocModel)) ? BarItemVisibility.Always : BarItemVisibility.Never;



        // The ??= attaches the movements menu only on the first call. The supplied delegate reads
        // HeaderId by reflection each time it runs, so it always follows the current Record.
        MovementsMenu ??= RegisterMovementsMenu.Attach(BarMng,

                                                       MoreMenu,

                                                       modelType: typeof(T),

                                                       currentHeaderId: () => Record?.GetType()

                                                                                        .GetProperty("HeaderId")

                                                                                       ?.GetValue(Record) as int?);

        RegisterMovementsMenu.SetEnabled(MovementsMenu, Record?.GetValue("HeaderId") as int?);

    }



    /// <summary>
    /// Saves the record and its add-ons in one SQL transaction, then rereads both inside that
    /// transaction before committing. Any failure rolls back, shows a message and restores the
    /// original Id.
    /// </summary>
    protected virtual async void SaveBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        await using var connection = new Microsoft.Data.SqlClient.SqlConnection(Program.LocalSettings.ConnectionString);

        await connection.OpenAsync();

        var transaction = await connection.BeginTransactionAsync();

        // Remembered so that a failed insert can undo the Id assigned by SaveRecordAsync.
        var initialId = Record?.Id ?? 0;

        try

        {

            // A ValidationException from here lands in the "input errors" handler before anything
            // is written.
            ValidateRecord();



            // For a new record this assigns Record.Id, which the add-on saves below need as their
            // foreign key.
            await SaveRecordAsync(transaction);



            foreach (var recordAdd in RecordAdds)

            {

                await recordAdd.SaveAsync(Record!.Id, transaction);

            }



            // Reading through the same transaction returns the uncommitted rows just written,
            // including values filled by the database.
            await ReadRecordAsync(transaction);

            await ReadRecordsAddAsync(transaction);



            _isErrorOccured = false;

            HasRecordChanged = false;

            // Rebuilding the title drops the " *" marker added by Record_PropertyChanged.
            SetTitle();



            await transaction.CommitAsync();

            // Set only by the closing prompt. The flag is cleared before Close so the next closing
            // pass does not save again.
            if (_closeAfterSave)

            {

                _closeAfterSave = false;

                Close();

            }



            // Skips the failure tail after the try block, which runs only after a caught
            // exception.
            return;

        }

        catch (ValidationException validationException)

        {

            await transaction.RollbackAsync();

            XtraMessageBox.Show(validationException.Message, "Ошибки ввода", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        catch (Microsoft.Data.SqlClient.SqlException sqlException)

        {

            await transaction.RollbackAsync();

            // SQL Server error 2601 is a duplicate key in a unique index, so a model-specific
            // description of the violated index is shown instead of the raw text.
            if (sqlException.Number == 2601)

            {

                XtraMessageBox.Show(await sqlException.Message.GetSqlUniqueIndexExceptionDescription<T>(),

                                    "Неуникальные значения",

                                    MessageBoxButtons.OK,

                                    MessageBoxIcon.Error);

            }

            else

            {

                XtraMessageBox.Show(sqlException.Message,

                                    "Ошибка БД",

                                    MessageBoxButtons.OK,

                                    MessageBoxIcon.Error);

            }

        }

        catch (Exception exception)

        {

            // Unexpected errors are also logged with their stack trace, which the validation and
            // SQL handlers do not do.
            await transaction.RollbackAsync();

            XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

            Program.Log.Error(exception.Message + "\r\n" + exception.StackTrace);

        }

        finally

        {

            await connection.CloseAsync();

        }



        // Runs only after a rollback. For example, a new record inserted as Id 42 whose add-on
        // save then throws gets its Id reset to 0, so the next save inserts again instead of
        // updating a row that was rolled back.
        _isErrorOccured = true;

        _closeAfterSave = false;

        if (Record != null) Record.Id = initialId;

    }



    /// <summary>
    /// Returns whether the close must be cancelled. Without unsaved changes it returns false at
    /// once.
    /// </summary>
    protected virtual async Task<bool> OnFormClosingAsync()

    {

        if (HasRecordChanged)

        {

            var result = XtraMessageBox.Show("Сохранить запись?", "Запись изменена", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            switch (result)

            {

                case DialogResult.Cancel:

                    // Cancel keeps the form open with the edits in place.
                    return true;

                case DialogResult.Yes:

                    // The form stays open while saving and closes itself once the save succeeds.
                    _closeAfterSave = true;

                    // The handler is async void and is not awaited, so the close attempt is
                    // cancelled below. The save itself runs on and closes the form through
                    // _closeAfterSave.
                    SaveBtnOnItemClick(this, null);

                    return true;

                case DialogResult.No:

                    // A No answer throws away the edits by copying the stored values back into
                    // Record and reloading the add-ons. An unsaved record (Id below 1) is skipped
                    // by both reads.
                    await ReadRecordAsync();

                    await ReadRecordsAddAsync();

                    break;

            }

        }

        return false;

    }

    /// <summary>
    /// When there are no changes, or the answer is Cancel or Yes, the task completes before any
    /// await, so e.Cancel is assigned while the closing event is still being raised.
    /// </summary>
    private async void OnFormClosing(object sender, FormClosingEventArgs e)

    {

        e.Cancel = await OnFormClosingAsync();

    }



    /// <summary>
    /// Close raises FormClosing, so unsaved changes still go through the save prompt.
    /// </summary>
    protected virtual void CloseBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        Close();

    }



    /// <summary>
    /// Only a saved record can be deleted, and only after the user confirms. On success the form
    /// raises OnRecordDeleted and closes.
    /// </summary>
    protected virtual async void DeleteBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        if (Record is null || Record.Id <= 0) return;



        var result = XtraMessageBox.Show("Удалить запись?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        if (result != DialogResult.Yes) return;



        try

        {

            // Cleared before deleting so the Close below does not ask to save a record that no
            // longer exists.
            HasRecordChanged = false;

            _isErrorOccured = false;

            await Crud.DeleteAsync(Record.Id, null);

            OnRecordDeleted(new RecordIdEventArgs { RecordId = Record.Id });



            // Record is cleared only after the deleted event has received its id. HasRecordChanged
            // is already false, so the closing prompt is skipped.
            Record = null;

            Close();

        }

        catch (Microsoft.Data.SqlClient.SqlException sqlException)

        {

            Program.Log.Error(sqlException);

            // SQL Server error 547 is a constraint conflict, here other rows still referencing
            // this one. The user may open a list of those links.
            if (sqlException.Number == 547)

            {

                var dialogResult = XtraMessageBox.Show("Существуют записи ссылающиеся на данную запись. Открыть список связей?",

                                                       "Связанные записи",

                                                       MessageBoxButtons.OKCancel,

                                                       MessageBoxIcon.Error);

                if (dialogResult == DialogResult.OK)

                {

                    // Record is still set here because the exception is thrown before it is
                    // cleared.
                    var linksForm = new RecordsLinksListForm(typeof(T), Record.Id);

                    linksForm.ShowDialog();

                }

            }

            else

            {

                XtraMessageBox.Show(sqlException.Message, "Ошибка в БД при удалении записи", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

        }

        catch (Exception exception)

        {

            Program.Log.Error(exception);

            XtraMessageBox.Show(exception.Message, "Ошибка удаления записи", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

    }



    protected virtual void ShowHistoryRecordBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        // An Id of 0 still opens the history, and only negative ids are refused.
        if (Record is null || Record.Id < 0) return;

        var form = new LogsListForm(typeof(T), Record.Id);

        // The key combines form, model and id, for example "LogsListForm_X_15", so the main form
        // can identify this window.
        var formName = $"{nameof(LogsListForm)}_{typeof(T).Name}_{Record.Id}";

        if (Modal)

        {

            form.ShowDialog(this);

        }

        else

        {

            Program.MainForm.OpenForm(form, formName);

        }

    }



    /// <summary>
    /// Builds one column of editors bound to Record. A list of per-field parameters is assembled
    /// first and then passed to RetrieveFields, and the labels and editors it generates are
    /// adjusted afterwards.
    /// </summary>
    protected virtual void SetDataLayout()

    {

        DataLayout.BeginUpdate();

        DataLayout.DataSource = Record;



        // These base fields never get generated editors on any model.
        var retrieveFieldParameters = new List<RetrieveFieldParameters>

                                      {

                                              new() { FieldName = "Id", GenerateField = false },

                                              new() { FieldName = "Created", GenerateField = false },

                                              new() { FieldName = "CreatedBy", GenerateField = false },

                                              new() { FieldName = "Comments", GenerateField = false },

                                              new() { FieldName = "HeaderId", GenerateField = false },

                                              new() { FieldName = "GlIcon", GenerateField = false }

                                      };

        var customListParameters = new List<RetrieveFieldParameters>();



        // Properties marked invisible get an entry whose GenerateField is false, so no editor is
        // generated for them.
        foreach (var propertyInfo in typeof(T).GetProperties())

        {

            var invisibleAttribute = propertyInfo.GetCustomAttribute<PropertyInvisibleAttribute>();

            if (invisibleAttribute is not null && invisibleAttribute.PropertyInvisible)

            {

                var invisible = invisibleAttribute.PropertyInvisible;

                customListParameters.Add(new RetrieveFieldParameters

                                         {

                                                 FieldName = propertyInfo.Name,

                                                 GenerateField = !invisible

                                         });

            }

        }



        // A property with a [Source] type gets a search lookup editor for that type. The lookup's
        // options object is made generic over the source type at run time, so its properties are
        // set by name.
        foreach (var property in typeof(T).GetProperties().Where(w => w.GetCustomAttribute<SourceAttribute>() != null))

        {

            var source = property.GetCustomAttribute<SourceAttribute>();

            if (source?.Type == null) continue;



            var instance = Activator.CreateInstance(typeof(BaseSearchLookUpEditOptions<>).MakeGenericType(source.Type));

            instance.SetValue("Editable", Options.Editable);

            instance.SetValue("DisplayMember", source.DisplayMember);

            instance.SetValue("ValueMember", source.ValueMember);



            Type searchLookType = null;

            // An optional [SearchLookUpName] picks a specific lookup editor type, found by its
            // name.
            var baseSearchLookUpName = property.GetCustomAttribute<SearchLookUpNameAttribute>()?.Name;

            if (!string.IsNullOrWhiteSpace(baseSearchLookUpName))

            {

                searchLookType = UiExts.FindTypeByName(baseSearchLookUpName);

            }



            var baseSearchLookUpEdit = UiExts.GetBaseSearchLookUpEdit(source.Type, searchLookType, instance);

            customListParameters.Add(new RetrieveFieldParameters

                                     {

                                             FieldName = property.Name,

                                             ControlForField = baseSearchLookUpEdit

                                     });

            // The binding writes each change straight into Record, which raises the change
            // tracking set up after load.
            baseSearchLookUpEdit.DataBindings.Clear();

            baseSearchLookUpEdit.DataBindings.Add("EditValue", Record, property.Name, true, DataSourceUpdateMode.OnPropertyChanged);

        }



        // The file and folder pickers, custom controls and memo loops each first remove any
        // earlier entry for the same field. The last of these loops therefore decides the editor,
        // with memo winning over custom controls and pickers.
        foreach (var uploadProperty in typeof(T).GetProperties().Where(w => w.GetCustomAttribute<ChooseFileAttribute>() != null

                                                 || w.GetCustomAttribute<ChooseDirectoryAttribute>() != null))

        {

            var retrieveChoseProperty = customListParameters.FirstOrDefault(f => f.FieldName == uploadProperty.Name);

            if (retrieveChoseProperty is not null)

            {

                customListParameters.Remove(retrieveChoseProperty);

            }



            var isFile = uploadProperty.GetCustomAttribute<ChooseFileAttribute>() != null;

            var btnEdit = new ButtonEdit() { Name = $"{uploadProperty.Name}ButtonEdit" };

            // The text is read-only, so the path changes only through the picker dialog opened by
            // the editor button.
            btnEdit.ReadOnly = true;

            var editorButton = btnEdit.Properties.Buttons.FirstOrDefault();

            if (editorButton != null)

            {

                editorButton.ToolTip = isFile ? "Выберите файл из каталога" : "Выберите каталог";

            }

            customListParameters.Add(new RetrieveFieldParameters

                                     {

                                             FieldName = uploadProperty.Name,

                                             ControlForField = btnEdit

                                     });

            if (isFile)

            {

                // Without a filter on the attribute, the dialog offers all files.
                var filter = uploadProperty.GetCustomAttribute<ChooseFileAttribute>()?.Filter;

                btnEdit.ButtonClick += (_, _) =>

                                       {

                                           if (Record == null) return;



                                           var openFileDialog = new OpenFileDialog

                                                                {

                                                                        Filter = string.IsNullOrWhiteSpace(filter)

                                                                                         ? @"Any(*.*)|*.*"

                                                                                         : filter,

                                                                        Multiselect = false,

                                                                        CheckFileExists = true,

                                                                        RestoreDirectory = true

                                                                };

                                           if (openFileDialog.ShowDialog() != DialogResult.OK) return;



                                           // Writes the chosen path into the bound property of
                                           // Record.
                                           Record.SetValue(uploadProperty.Name, openFileDialog.FileName);

                                       };

            }

            else // папка

            {

                btnEdit.ButtonClick += (_, _) =>

                                       {

                                           if (Record == null) return;



                                           var folderBrowserDialog = new FolderBrowserDialog { ShowNewFolderButton = true };

                                           if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;

                                           Record.SetValue(uploadProperty.Name, folderBrowserDialog.SelectedPath);

                                       };

            }



            btnEdit.DataBindings.Clear();

            btnEdit.DataBindings.Add("EditValue", Record, uploadProperty.Name, true, DataSourceUpdateMode.OnPropertyChanged);

        }



        // Each custom control is keyed by the record property name. Value.PropertyName names the
        // control property that is bound to it.
        foreach (var customControl in Options.CustomControls)

        {

            var retrievedProperty = customListParameters.FirstOrDefault(f => f.FieldName == customControl.Key);

            if (retrievedProperty is not null)

            {

                customListParameters.Remove(retrievedProperty);

            }



            customListParameters.Add(new RetrieveFieldParameters

                                     {

                                             FieldName = customControl.Key,

                                             ControlForField = customControl.Value.Control

                                     });

            customControl.Value.Control.DataBindings.Clear();

            customControl.Value.Control.DataBindings.Add(customControl.Value.PropertyName, Record, customControl.Key,

                                                         true, DataSourceUpdateMode.OnPropertyChanged);

        }



        // Only properties whose UseMemo value is true get a memo. A positive Lines count uses
        // BaseMemoEdit with that many lines, for example 5, and otherwise a plain MemoEdit.
        foreach (var memoProperty in typeof(T).GetProperties().Where(w => w.GetCustomAttribute<UseMemoAttribute>() != null && w.GetCustomAttribute<UseMemoAttribute>().Value).ToList())

        {

            var retrieveProperty = customListParameters.FirstOrDefault(f => f.FieldName == memoProperty.Name);

            if (retrieveProperty is not null)

            {

                customListParameters.Remove(retrieveProperty);

            }

            var lines = memoProperty.GetCustomAttribute<UseMemoAttribute>().Lines;

            var memo = lines > 0 ? new BaseMemoEdit(lines) : new MemoEdit();



            customListParameters.Add(new RetrieveFieldParameters

                                     {

                                             FieldName = memoProperty.Name,

                                             ControlForField = memo

                                     });

            memo.DataBindings.Clear();

            memo.DataBindings.Add("EditValue", Record, memoProperty.Name, true, DataSourceUpdateMode.OnPropertyChanged);

        }



        // The fixed exclusions come first, followed by every custom entry.
        retrieveFieldParameters.AddRange(customListParameters);

        DataLayout.RetrieveFields(new RetrieveFieldsParameters

                                  {

                                          ColumnCount = 1,

                                          DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged,

                                          CustomListParameters = retrieveFieldParameters

                                  });



        foreach (var propertyInfo in typeof(T).GetProperties().ToList())

        {

            var itemCtrl = DataLayout.GetItemByFieldName(propertyInfo.Name);

            if (itemCtrl != null)

            {

                // Removes any "#" from the generated label and trims it, so a caption like "No #"
                // becomes "No".
                itemCtrl.Text = itemCtrl.Text.Replace("#", "").Trim();

                // The attribute's short name is used only for items placed in an ordinary group
                // outside tabbed groups.
                if (itemCtrl.Parent != null && !itemCtrl.Parent.IsInTabbedGroup && itemCtrl.Parent.IsGroup)

                {

                    var displayName = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.ShortName;

                    if (!string.IsNullOrWhiteSpace(displayName))

                    {

                        itemCtrl.Text = displayName;

                    }

                }

            }



            var propertyControl = DataLayout.GetControlByFieldName(propertyInfo.Name);

            if (propertyControl != null)

            {

                if (propertyControl is BaseEdit edit)

                {

                    // With the mouse wheel disabled, scrolling the form over an editor cannot
                    // change its value.
                    edit.Properties.AllowMouseWheel = false;

                    edit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;

                }



                if (propertyControl is DateEdit dateEdit)

                {

                    // Date editors accept an empty value shown as blank text. The date is picked
                    // from a drop-down opened by a single click, and typing is disabled.
                    dateEdit.Properties.AllowNullInput = DefaultBoolean.True;

                    dateEdit.Properties.NullText = string.Empty;

                    dateEdit.Properties.NullDate = null;

                    dateEdit.Properties.ShowDropDown = ShowDropDown.SingleClick;

                    dateEdit.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

                }

            }

        }



        // Properties listed as read-only keep their editor but cannot be changed. Entries that are
        // not BaseEdit controls are ignored.
        foreach (var propertyName in Options.ReadOnlyProperties)

        {

            var control = DataLayout.GetControlByFieldName(propertyName) as BaseEdit;

            if (control != null) control.ReadOnly = true;

        }



        // A non-editable form makes the fields and footer read-only and disables every action that
        // writes.
        if (!Options.Editable)

        {

            DataLayout.OptionsView.IsReadOnly = DefaultBoolean.True;

            Footer.FooterLayoutCtrl.OptionsView.IsReadOnly = DefaultBoolean.True;

            SaveBtn.Enabled = false;

            DeleteBtn.Enabled = false;

            CommitBtn.Enabled = false;

            RollbackBtn.Enabled = false;

            CopyBtn.Enabled = false;

        }



        // Models marked with RegisterAttribute cannot be copied, so the copy button is hidden.
        if (typeof(T).GetCustomAttribute<RegisterAttribute>() != null)

        {

            CopyBtn.Enabled = false;

            CopyBtn.Visibility = BarItemVisibility.Never;

        }



        DataLayout.EndUpdate();

        DataLayout.BringToFront();

    }



    /// <summary>
    /// Asks the service for a copy of the current record and opens it in a new form of the same
    /// type. InitialRecord carries the source id so FillAsync can copy the add-on data from it.
    /// </summary>
    private async void CopyBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        if (Record == null) return;

        var copy = await Crud.GetCopyAsync(Record.Id, null);

        var type = GetType();

        var form = type.GetRecordForm<T>(Crud, copy,

                                         new BaseRecordFormOptions { Editable = Options.Editable, InitialRecord = Record.Id });

        if (Modal)

        {

            form?.ShowDialog();

        }

        else

        {

            // A new Guid in the key makes every copy open as a separate window.
            Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{Guid.NewGuid()}");

        }

    }



    /// <summary>
    /// Rereads the stored row into the current Record instance. An unsaved record (Id below 1) is
    /// skipped.
    /// </summary>
    protected async Task ReadRecordAsync(IDbTransaction transaction = null)

    {

        if (Record == null || Record.Id < 1) return;

        try

        {

            var newRecord = await Crud.GetAsync(Record.Id, transaction);

            if (newRecord == null)

            {

                // A missing row is treated as an error, which the catch below reports and handles
                // by closing the form.
                throw new LockingException();

            }



            // The bound Record object is kept rather than replaced, so the layout bindings keep
            // pointing at it.
            newRecord.CopyClass(Record);

        }

        catch (Exception exception)

        {

            Program.Log.Error(exception);

            XtraMessageBox.Show(exception.Message, "Ошибка чтения записи", MessageBoxButtons.OK, MessageBoxIcon.Error);

            // Any read failure closes the form, so the user cannot keep editing stale data.
            Close();

        }

    }



    /// <summary>
    /// Loads each add-on for the record id in list order. The first failure stops the loop, shows
    /// the error and closes the form.
    /// </summary>
    protected async Task ReadRecordsAddAsync(IDbTransaction transaction = null)

    {

        if (Record == null || Record.Id < 1) return;

        try

        {

            foreach (var recordAdd in RecordAdds)

            {

                await recordAdd.LoadAsync(Record.Id, transaction);

            }

        }

        catch (Exception exception)

        {

            Program.Log.Error(exception);

            XtraMessageBox.Show(exception.Message, "Ошибка чтения дополнительных свойств", MessageBoxButtons.OK, MessageBoxIcon.Error);

            Close();

        }

    }



    /// <summary> Устанавливает значения заданные в параметрах </summary>

    protected virtual void SetDefaultRecordValuesFromOptions()

    {

        // Applies only to new records. FormOnLoad calls this after SetDefaultRecordValues, so a
        // value from the options overrides a named default for the same property.
        if (Record is not null && Record.Id <= 0)

        {

            foreach (var defaultValue in Options.DefaultValues)

            {

                Record.SetValue(defaultValue.Key, defaultValue.Value);

            }

        }

    }



    /// <summary>
    /// Fills properties marked with DefaultValueName on a new record. Each name is looked up first
    /// in a local dictionary of computed values, then among the UsersDefaultValueModel properties
    /// of the current user's first default row, and an unknown name throws.
    /// </summary>
    protected virtual async Task SetDefaultRecordValues()

    {

        if (Record is not null && Record.Id <= 0)

        {

            var defaultDictionary = new Dictionary<string, object>();

            defaultDictionary.Add("Now", DateTime.Now.Trunc());

            defaultDictionary.Add("UserId", Program.CurrentUser.Id);

            defaultDictionary.Add("BossBasis", "устава");

            // Loads the current user's stored default rows, of which only the first is used below.
            var userDefaultValue = await UiExts.GetCrudService<UsersDefaultValueModel>()

                                                .GetListAsync("UserId = @Id", Program.CurrentUser);



            var properties = typeof(T).GetProperties();

            var defaultNameValueProperties = properties.Where(w => !string.IsNullOrWhiteSpace(w.GetCustomAttribute<DefaultValueNameAttribute>()?.Name))

                                                       .ToList();

            if (defaultNameValueProperties.Any())

            {

                var defaultRecord = userDefaultValue.FirstOrDefault();

                if (defaultRecord?.LaboratoryAddressId != null)

                {

                    var labAddress = await UiExts.GetCrudService<LaboratoryAddressModel>().GetAsync(defaultRecord.LaboratoryAddressId.Value);

                    defaultDictionary.Add("LaboratoryId", labAddress.LaboratoryId);

                    await using var connection = new Microsoft.Data.SqlClient.SqlConnection(Program.LocalSettings.ConnectionString);

                    // The next claim number is one more than the largest No for that laboratory.
                    // For example, 57 gives 58, and a laboratory with no claims gives 0 through
                    // isnull and so 1.
                    int nextNumber = await connection.ExecuteScalarAsync<int>(

                                  @"SELECT isnull(max(No), 0) FROM doc_claims where LaboratoryId = @LaboratoryId ",

                                  labAddress);

                    defaultDictionary.Add("DocClaimNo", nextNumber + 1);

                }

                else

                {

                    // Without a default laboratory address, both names still resolve, to null, so
                    // they do not throw as unknown names.
                    defaultDictionary.Add("LaboratoryId", null);

                    defaultDictionary.Add("DocClaimNo", null);

                }



                foreach (var property in defaultNameValueProperties)

                {

                    var name = property.GetCustomAttribute<DefaultValueNameAttribute>()?.Name;

                    if (!string.IsNullOrWhiteSpace(name))

                    {

                        var uProperty = typeof(UsersDefaultValueModel).GetProperty(name);

                        // The dictionary is checked first, so a name that exists both there and on
                        // UsersDefaultValueModel takes the computed value.
                        if (defaultDictionary.ContainsKey(name))

                        {

                            SetDefaultValue(property, defaultDictionary[name]);

                        }

                        else if (uProperty != null)

                        {

                            // With no stored default row, the property keeps its current value.
                            if (defaultRecord != null) SetDefaultValue(property, defaultRecord.GetValue(name));

                        }

                        else

                        {

                            throw new ArgumentException($"Указанное для {typeof(T).Name}.{property.Name} имя значения по умолчанию {name} не найдено!");

                        }

                    }

                }

            }

        }

    }



    /// <summary>
    /// Skips null for non-nullable value types. For example, a null LaboratoryId leaves an int
    /// property at 0, while an int? property is set to null.
    /// </summary>
    private void SetDefaultValue(PropertyInfo property, object? value)

    {

        if (property == null) return;

        if (value == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null) return;



        Record.SetValue(property.Name, value);

    }



    /// <summary>
    /// Empty hook that FormOnLoad calls after the tabs, toolbar and size are set and before the
    /// record is loaded.
    /// </summary>
    protected virtual void SetFillParametersAction()

    {

    }



    /// <summary>
    /// The order matters. The tabs create the add-ons before any load touches RecordAdds, the
    /// record is loaded or defaulted, and change tracking starts only at the end.
    /// </summary>
    private async void FormOnLoad(object sender, EventArgs e)

    {

        await BeforeFormOnLoadAsync();

        SetFilesTab();

        SetParametersTab();

        SetToolbar();

        SetDialogSize();

        SetFillParametersAction();



        if (ShallLoadRecord)

        {

            await ReadRecordAsync();

            await ReadRecordsAddAsync();

        }

        else

        {

            await SetDefaultRecordValues();

            SetDefaultRecordValuesFromOptions();

            if (Record is { Id: > 0 })

            {

                // A record passed in with a positive Id is not reread, but its add-ons are loaded.
                await ReadRecordsAddAsync();

            }

            else

            {

                foreach (var recordAdd in RecordAdds)

                {

                    // New records let each add-on fill itself from the record given in
                    // Options.InitialRecord, for example the source of a copy.
                    await recordAdd.FillAsync(Options.InitialRecord);

                }

            }

        }

        // Subscribing after the loads and defaults means those writes do not mark the record as
        // changed.
        SetChangedEvent();

        SetDocumentToolbar();

        SetDocumentEditable();

        SetTitle();

        await AfterFormOnLoad();

    }



    protected virtual async Task BeforeFormOnLoadAsync()

    {

        await Task.CompletedTask;

    }



    protected virtual async Task AfterFormOnLoad()

    {

        await Task.CompletedTask;

    }



    protected virtual void SetChangedEvent()

    {

        if (Record == null) return;

        Record.PropertyChanged += Record_PropertyChanged;

        foreach (var recordAdd in RecordAdds)

        {

            // Add-on list changes go through the same handler, with null event arguments.
            recordAdd.ListChanged += (sender, _) => Record_PropertyChanged(sender, null);

        }

    }



    /// <summary>
    /// Builds the title "&lt;business name&gt;: &lt;title value&gt; #&lt;id&gt;", or "новая запись"
    /// for a new record. Posted documents get " проведен" appended.
    /// </summary>
    protected virtual void SetTitle()

    {

        var businessName = UiExts.GetBusinessName(typeof(T));

        // The title property defaults to "Name" when the options give none, and it is read only
        // for saved records.
        var titleProperty = string.IsNullOrWhiteSpace(Options.Title) ? "Name" : Options.Title;

        var name = "";

        if (typeof(T).IsPropertyExists(titleProperty) && Record.Id > 0)

        {

            name = Convert.ToString(Record.GetValue(titleProperty));

        }

        if (!string.IsNullOrWhiteSpace(name) && name.Length > 50)

        {

            // A 60-character value is cut to its first 50 characters plus "...".
            name = name.Substring(0, 50) + "...";

        }



        Text = businessName + ": " + (Record.Id > 0 ? $"{name} #{Record.Id}".Trim() : "новая запись");



        if (typeof(T).IsSubclassOf(typeof(BaseDocModel)))

        {

            var headerId = (int?)Record.GetValue("HeaderId");

            // HeaderId above 0 marks a posted document, and null or 0 leaves the title unmarked.
            if (headerId is > 0)

            {

                Text += " проведен";

            }

        }

    }



    /// <summary>
    /// Marks the form dirty. Saved records also get a single " *" on the title, which SetTitle
    /// removes after the next save.
    /// </summary>
    public void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)

    {

        HasRecordChanged = true;

        if (Record.Id > 0 && !Text.Contains("*"))

        {

            Text += " *";

        }

    }



    /// <summary>
    /// Collects two kinds of errors, required lookup fields left at 0 or below and DataAnnotations
    /// failures over all properties. Both are joined into one ValidationException for the save
    /// handler to show.
    /// </summary>
    protected virtual void ValidateRecord()

    {

        var errors = new List<string>();

        if (Record != null)

        {

            var properties = typeof(T).GetProperties();

            // Only required properties with a [Source] lookup are checked here. An int value of 0
            // or less counts as empty, while null values match no case and are left to the
            // annotations.
            foreach (var propertyInfo in properties.Where(w => w.GetCustomAttribute<SourceAttribute>()?.Type != null &&

                                                               w.GetCustomAttribute<RequiredAttribute>() != null).ToList())

            {

                var value = Record.GetValue(propertyInfo.Name);

                switch (value)

                {

                    case int intValue:

                        if (intValue <= 0)

                        {

                            var diplayName = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.Name;

                            if (string.IsNullOrWhiteSpace(diplayName)) diplayName = propertyInfo.Name;



                            errors.Add("Поле " + diplayName + " является обязательным");

                        }

                        break;

                }

            }

        }



        var results = new List<ValidationResult>();

        // The last argument validates all properties, not only [Required] ones.
        if (!Validator.TryValidateObject(Record, new ValidationContext(Record), results, true) || errors.Any())

        {

            throw new ValidationException((string.Join("\r\n", results) + "\r\n" + string.Join("\r\n", errors)).Trim());

        }

    }



    protected virtual async Task SaveRecordAsync(IDbTransaction transaction)

    {

        // On a non-editable form nothing is written, yet the save handler still saves the add-ons
        // and rereads.
        if (!Options.Editable) return;



        if (Record.Id > 0)

        {

            await Crud.UpdateAsync(Record, transaction);

        }

        else

        {

            // The Id returned by the insert is what the add-on saves and ReadRecordAsync use
            // afterwards.
            Record.Id = await Crud.InsertAsync(Record, transaction);

        }

        // Raised inside the open transaction, before the caller commits it.
        OnRecordSaved(new RecordIdEventArgs { RecordId = Record.Id });

    }



    /// <summary>
    /// Escape goes through the close button path, so the save prompt still applies. KeyPreview lets
    /// the form receive the key before the focused editor.
    /// </summary>
    protected virtual void FormOnKeyDown(object sender, KeyEventArgs e)

    {

        if (e.KeyCode == Keys.Escape)

        {

            CloseBtnOnItemClick(this, null);

        }

    }



    /// <summary>
    /// Hook for derived forms, which return false to stop the commit quietly.
    /// </summary>
    protected virtual async Task<bool> CheckBeforeCommitAsync()

    {

        return await Task.FromResult(true);

    }



    /// <summary>
    /// Posts a document through the CRUD service's CommitAsync, called by reflection. The int
    /// result is stored as HeaderId, which makes the document read-only.
    /// </summary>
    protected virtual async void CommitBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

        if (Record == null) return;

        // Only a saved document without pending edits may be posted.
        if (Record.Id <= 0 || HasRecordChanged)

        {

            XtraMessageBox.Show("Сначала сохраните документ.", "Проведение", MessageBoxButtons.OK, MessageBoxIcon.Error);

            return;

        }



        // Calling by name assumes an IBaseDocCrudService implementation, so the service's
        // interfaces are checked first.
        if (!Crud.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IBaseDocCrudService<>)))

        {

            XtraMessageBox.Show($"{Crud.GetType().Name} не реализует {typeof(IBaseDocCrudService<>).Name}");

            return;

        }



        // Every return inside the try still hides the overlay through the finally block.
        var handle = ShowLoadingPanel();

        try

        {

            if (!await CheckBeforeCommitAsync()) return;



            var method = Crud.GetType().GetMethod("CommitAsync");

            if (method == null) return;



            var parameters = new object[1];

            parameters[0] = Record.Id;



            var invokeResult = method.Invoke(Crud, parameters) as Task;

            if (invokeResult == null) return;

            await invokeResult;

            // The awaited task's Result is read by reflection because its generic type is not
            // known here. It is cast to the new header id.
            var headerId = (int)invokeResult.GetValue("Result");

            Record.SetValue("HeaderId", headerId);

            _isErrorOccured = false;

            HasRecordChanged = false;

            SetDocumentToolbar();

            SetDocumentEditable();

            SetTitle();



            // Derived forms and listeners learn the record id and the new header id.
            OnDocumentCommited(new DocumentIdEventArgs { RecordId = Record.Id, HeaderId = headerId });

        }

        catch (Exception exception)

        {

            Program.Log.Error(exception);

            XtraMessageBox.Show(exception.Message, "Ошибка проведения документа", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        finally

        {

            HideLoadingPanel(handle);

        }

    }



    /// <summary>
    /// Reverses posting through RollbackAsync, called by reflection. HeaderId is cleared only when
    /// the service reports true.
    /// </summary>
    protected virtual async void RollbackBtnOnItemClick(object sender, ItemClickEventArgs e)

    {

        if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

        if (Record is not { Id: > 0 }) return;



        if (!Crud.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IBaseDocCrudService<>)))

        {

            XtraMessageBox.Show($"{Crud.GetType().Name} не реализует {typeof(IBaseDocCrudService<>).Name}");

            return;

        }



        var handle = ShowLoadingPanel();

        try

        {

            var method = Crud.GetType().GetMethod("RollbackAsync");

            if (method == null) return;

            var parameters = new object[1];

            parameters[0] = Record.Id;

            var invokeResult = method.Invoke(Crud, parameters) as Task;

            if (invokeResult == null) return;

            await invokeResult;

            // A false result leaves HeaderId as it was, but the flags, toolbar and title are still
            // refreshed.
            var rollbackResult = (bool)invokeResult.GetValue("Result");

            if (rollbackResult)

            {

                Record.SetValue("HeaderId", null);

            }

            _isErrorOccured = false;

            HasRecordChanged = false;

            SetDocumentToolbar();

            SetDocumentEditable();

            SetTitle();



            // HeaderId is null after a successful rollback, or the unchanged value otherwise.
            OnDocumentRollbacked(new DocumentIdEventArgs { RecordId = Record.Id, HeaderId = (int?)Record.GetValue("HeaderId") });

        }

        catch (Exception exception)

        {

            Program.Log.Error(exception);

            XtraMessageBox.Show(exception.Message, "Ошибка отката документа", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        finally

        {

            HideLoadingPanel(handle);

        }

    }



    /// <summary>
    /// A posted document (HeaderId above 0) disables save, delete and commit. For example, a null
    /// HeaderId makes !(null &gt; 0) true, so those buttons follow Options.Editable.
    /// </summary>
    protected virtual void SetDocumentToolbar()

    {

        if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

        if (Record == null) return;

        var headerId = (int?)Record.GetValue("HeaderId");

        SaveBtn.Enabled = Options.Editable && !(headerId > 0);

        DeleteBtn.Enabled = Options.Editable && !(headerId > 0);

        CommitBtn.Enabled = Options.Editable && !(headerId > 0);

        // Rollback depends only on posting, not on Options.Editable.
        RollbackBtn.Enabled = headerId > 0;

        RegisterMovementsMenu.SetEnabled(MovementsMenu, headerId);

    }



    /// <summary>
    /// Applies the posting state to the fields, the footer and every add-on. Models that are not
    /// documents keep the read-only state set in SetDataLayout.
    /// </summary>
    protected virtual void SetDocumentEditable()

    {

        if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

        if (Record == null) return;

        var headerId = (int?)Record.GetValue("HeaderId");



        // Editing is allowed only while the document is not posted, meaning HeaderId is null or 0
        // or less, and only when the form is editable.
        DataLayout.OptionsView.IsReadOnly = Options.Editable && headerId is null or <= 0 ? DefaultBoolean.False : DefaultBoolean.True;

        Footer.FooterLayoutCtrl.OptionsView.IsReadOnly = Options.Editable && headerId is null or <= 0 ? DefaultBoolean.False : DefaultBoolean.True;



        // Add-ons use the same rule as the layout, editable only on an editable form whose
        // document is not posted.
        foreach (var recordAdd in RecordAdds)

        {

            recordAdd.SetEditable(Options.Editable && !(headerId > 0));

        }

    }

    #endregion

}
