/*
 * Shows stored files in a DevExpress grid with thumbnails, and gives a toolbar to add, view, open
 * externally, save, delete, rotate and retype them. Rows live in BindingList, which RefreshAsync
 * refills from FilesCrudService using the constructor's conditions and parameters. The Load
 * handler binds the grid to that list and adds the unbound thumbnail column. Adding from the
 * dialog, the clipboard or a drag-drop always goes through AddFilesAsync. It inserts each file
 * inside one SQL transaction, writes a .jpg thumbnail (and a .pdf for Office files) next to the
 * path from GetStorageFilePath, and raises OnNewFilesAsync before it commits. Deletes also run in
 * a transaction and raise OnBeforeFileDelete for each file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Forms.Utils.Viewers;
using Expert.Properties;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using Microsoft.Data.SqlClient;
using File = System.IO.File;

using MimeUtility = MimeMapping.MimeUtility;

namespace Expert.Controls;

public partial class FileGridControl : XtraUserControl
{
    /// <summary>
    /// The one list the grid shows through BindingSource. RefreshAsync clears and refills it, and
    /// AddFilesAsync appends new rows to it directly.
    /// </summary>
    public readonly BindingList<FileModel> BindingList = new();

    /// <summary>
    /// Longest side, in pixels, of generated thumbnails. A 1024x768 image gets the scale 256/1024 =
    /// 0.25 and becomes 256x192.
    /// </summary>
    private const int ThumbnailSize = 256;
    /// <summary>
    /// Used both as the grid row height and as the thumbnail column width, so 256-pixel thumbnails
    /// are shrunk to fit 128.
    /// </summary>
    private const int RowImageHeight = 128;

    /// <summary>
    /// SQL filter and its parameters, passed unchanged to GetListAsync on every refresh. The
    /// parameterless constructor leaves both null.
    /// </summary>
    private readonly string? _conditions;
    private readonly object? _parameters;
    /// <summary>
    /// Type given to every newly added file, and the preselected answer in the edit dialog.
    /// </summary>
    private readonly FileType _defaultFileType;

    /// <summary>
    /// Key of the main form's document group that holds viewers opened from here. OpenForm sets it
    /// so later viewers join the same group and CloseAllFilesViewers can close them together.
    /// </summary>
    private string? _docGroupGuid;

    /// <summary>
    /// Assigned in the Load handler. DeleteBtn_ItemClick removes rows through it.
    /// </summary>
    protected BindingSource BindingSource = null!;

    /// <summary>
    /// Types offered in the edit dialog. Whether Photo is among them decides if the Z toggle is
    /// available.
    /// </summary>
    private readonly HashSet<FileType> _availableFileTypesNames;

    private readonly FilesCrudService _crud = new();

    private PopupMenu? _addBtnPopUpMenu;

    /// <summary>
    /// Optional check supplied by the host. When it is set and returns false, CheckIsReady blocks
    /// adding files and asks the user to save the record first.
    /// </summary>
    public Func<bool>? IsReady;

    public FileGridControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A null type set becomes an empty set, which hides and disables the photo toggle.
    /// </summary>
    public FileGridControl(string? conditions, object? parameters, HashSet<FileType>? availableFileTypesNames = null,
        FileType defaultFileType = FileType.Прочее)
    {
        InitializeComponent();

        _conditions = conditions;
        _parameters = parameters;
        _defaultFileType = defaultFileType;
        _availableFileTypesNames = availableFileTypesNames ?? [];

        // GridVw_KeyDown checks Enabled as well, so the Z shortcut is off whenever the button is.
        ThisIsPhotoBtn.Visibility = _availableFileTypesNames.Contains(FileType.Фотография)
            ? BarItemVisibility.Always
            : BarItemVisibility.Never;
        
        ThisIsPhotoBtn.Enabled = _availableFileTypesNames.Contains(FileType.Фотография);
    }

    /// <summary>
    /// Field name "Thumbnail" must match the check in GridVw_CustomUnboundColumnData, which
    /// supplies this column's values. VisibleIndex 0 puts the column first.
    /// </summary>
    private GridColumn AddUnboundColumn(GridView view)
    {
        var column = new GridColumn();
        column.FieldName = "Thumbnail";
        column.Caption = "Миниатюра";
        // An Object column lets the data handler hand back a Bitmap.
        column.UnboundType = UnboundColumnType.Object;
        column.OptionsColumn.AllowEdit = false;
        column.Visible = true;
        column.VisibleIndex = 0;
        view.Columns.Add(column);
        return column;
    }

    private void AssignPictureEdittoImageColumn(GridColumn column)
    {
        var riPictureEdit = new RepositoryItemPictureEdit();
        // Squeeze shrinks a large image to fit the cell with its proportions kept.
        riPictureEdit.SizeMode = PictureSizeMode.Squeeze;
        GridCtrl.RepositoryItems.Add(riPictureEdit);
        column.ColumnEdit = riPictureEdit;
    }

    /// <summary>
    /// Runs once when the control loads: it sets icons, builds the add menu, hooks the runtime
    /// handlers, binds the grid and enables drag-drop.
    /// </summary>
    private void FileGridControl_Load(object sender, EventArgs e)
    {
        OpenBtn.ImageOptions.Image = Resources.viewfile_16;
        OpenBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;

        OpenExtBtn.ImageOptions.Image = Resources.open_external_16;
        OpenExtBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;

        AddBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/additem_16x16.png");
        AddBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;
        // With ActAsDropDown off, clicking the main part of the button raises ItemClick and opens
        // the file dialog. Only the arrow opens the popup.
        AddBtn.ButtonStyle = BarButtonStyle.DropDown;
        AddBtn.ActAsDropDown = false;
        _addBtnPopUpMenu = new PopupMenu(barManager1)
        {
            Name = "AddBtnPopUpMenu"
        };
        AddBtn.DropDownControl = _addBtnPopUpMenu;

        var fromClipboardMnu = _addBtnPopUpMenu.AddButton("AddClipboardBtn", "Из буфера обмена");
        fromClipboardMnu.ImageOptions.Image = Resources.paste_clipboard_16;
        fromClipboardMnu.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        // The popup item reuses the clipboard handler that the designer also wires to
        // AddClipboardBtn.
        fromClipboardMnu.ItemClick += AddClipboardBtn_ItemClick;

        // The OCR button is hidden and no click handler is attached to it.
        OcrBtn.Visibility = BarItemVisibility.Never;

        EditBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/edit/edit_16x16.png");
        EditBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;

        DeleteBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png");
        DeleteBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;

        RefreshBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/refresh_16x16.png");
        RefreshBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;

        RotateLeftBtn.ImageOptions.Image = Resources.rotate_left_16;
        RotateLeftBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;
        RotateLeftBtn.ItemClick += RotateBtnOnItemClick;

        RotateRightBtn.ImageOptions.Image = Resources.rotate_right_16;
        RotateRightBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;
        RotateRightBtn.ItemClick += RotateBtnOnItemClick;

        ThisIsPhotoBtn.ImageOptions.Image = Resources.photoauto_16;
        ThisIsPhotoBtn.ImageOptions.LargeImage = Resources.photoauto_16;
        ThisIsPhotoBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;
        ThisIsPhotoBtn.ItemClick += ThisIsPhotoBtnOnItemClick;

        SaveBtn.CaptionAlignment = BarItemCaptionAlignment.Bottom;
        SaveBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/save/save_16x16.png");
        SaveBtn.ItemClick += SaveBtnOnItemClick;

        GridCtrl.DataSource = null;
        GridVw.HorzScrollVisibility = ScrollVisibility.Always;
        GridVw.OptionsView.ShowGroupPanel = false;
        GridVw.OptionsView.ColumnAutoWidth = false;
        GridVw.OptionsBehavior.Editable = false;
        GridVw.OptionsSelection.MultiSelect = true;
        GridVw.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;

        // Setting DataSource creates columns from FileModel's properties. The "Type" lookup below
        // depends on this running first.
        BindingSource = new BindingSource { DataSource = BindingList };

        GridCtrl.DataSource = BindingSource;

        // The unbound column is added after binding, so it sits alongside the generated columns at
        // index 0.
        var column = AddUnboundColumn(GridVw);
        AssignPictureEdittoImageColumn(column);
        GridVw.RowHeight = RowImageHeight;
        column.Width = RowImageHeight;
        column.OptionsColumn.FixedWidth = true;

        var riMemoEdit = new RepositoryItemMemoEdit();
        GridCtrl.RepositoryItems.Add(riMemoEdit);
        // Throws if FileModel has no Type property, since the column would then not exist.
        GridVw.Columns["Type"].ColumnEdit = riMemoEdit;
        GridVw.OptionsBehavior.Editable = false;
        GridVw.OptionsSelection.EnableAppearanceFocusedCell = false;
        GridVw.FocusRectStyle = DrawFocusRectStyle.CellFocus;
        // This later true replaces the false set above, and it is the setting that takes effect.
        GridVw.OptionsView.ColumnAutoWidth = true;

        GridVw.DoubleClick += GridVwOnDoubleClick;
        GridVw.CustomColumnDisplayText += GridVwOnCustomColumnDisplayText;
        GridVw.RowStyle += GridVwOnRowStyle;

        GridVw.BestFitColumns();

        GridCtrl.AllowDrop = true;
        // Accepts only file-list drags, as a copy. GridCtrlOnDragDrop handles the drop itself.
        GridCtrl.DragEnter += (_, args) =>
        {
            if (args.Data == null) return;
            args.Effect = args.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        };

        GridCtrl.DragDrop += GridCtrlOnDragDrop;
    }

    /// <summary>
    /// Colours Photo rows light green and every other typed row white. Negative handles, such as
    /// group or new-item rows, are skipped.
    /// </summary>
    private void GridVwOnRowStyle(object sender, RowStyleEventArgs e)
    {
        if (sender is not GridView grid || e.RowHandle < 0)
            return;

        if (grid.GetRowCellValue(e.RowHandle, "Type") is not FileType fileType)
            return;

        e.Appearance.BackColor = fileType == FileType.Фотография ? Color.LightGreen : Color.White;
    }

    /// <summary>
    /// Shows the Display attribute name of a FileType instead of the enum identifier. If there is
    /// no attribute or the name is blank, the grid's default text is kept.
    /// </summary>
    private void GridVwOnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName != "Type")
            return;

        if (e.Value is not FileType value)
            return;

        var typeName = value.GetAttribute<DisplayAttribute>()?.Name;
        
        if (String.IsNullOrWhiteSpace(typeName))
            return;

        e.DisplayText = typeName;
    }

    /// <summary>
    /// Returns true when IsReady is not set, so hosts that never assign it can always add files.
    /// </summary>
    private bool CheckIsReady()
    {
        if (IsReady != null && !IsReady())
        {
            XtraMessageBox.Show("Перед добавлением файлов сохраните запись", "Файлы", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Copies the stored file, or its .jpg thumbnail when thumb is true, into the temp folder and
    /// rotates that copy by 90 degrees one way or the other. The stored file is left untouched. It
    /// returns false with a null newFilename when the source is missing or any step throws (which
    /// is logged). oldFilename is set before the try, so it is filled even on failure.
    /// </summary>
    private bool Rotate(FileModel row, bool thumb, out string? oldFilename, out string? newFilename, bool clockwise = true)
    {
        var filename = FilesCrudService.GetStorageFilePath(row.Id);
        if (thumb)
            filename += ".jpg";

        oldFilename = filename;
        try
        {
            // Random prefix plus the stored display name, for example "k3f9x2ab.qwe.scan.png", so
            // the copy keeps the original extension at its end.
            var newName = Path.GetRandomFileName() + "." + row.Filename;
            if (thumb)
                newName += ".jpg";

            newName = Path.Combine(Path.GetTempPath(), newName);
            if (!File.Exists(filename))
            {
                newFilename = null;
                return false;
            }

            File.Copy(filename, newName, true);

            newName.RotateImage(clockwise ? 90 : -90);

            newFilename = newName;
            return true;
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
        }

        newFilename = null;
        return false;
    }

    /// <summary>
    /// Works only on selected PNG and JPEG rows. The file and its thumbnail are both rotated into
    /// temp copies first. The copies are written back over the stored files only when the main file
    /// rotated, so a thumbnail is never turned without its file.
    /// </summary>
    private async void RotateBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;

        // Repeated entries are removed so that no file is rotated twice.
        selectedRows = selectedRows.Distinct().Where(w => w.MimeType is "image/png" or "image/jpeg").ToList();

        // RotateRightBtn turns the image +90 degrees. Any other item, here RotateLeftBtn, turns it
        // -90.
        var clockwise = e.Item.Name == nameof(RotateRightBtn);

        GridVw.ShowLoadingPanel();

        try
        {
            foreach (var row in selectedRows)
            {
                var fileRotated = Rotate(row, false, out var fileOld, out var fileNew, clockwise);
                var thumbRotated = Rotate(row, true, out var thumbOld, out var thumbNew, clockwise);

                if (!fileRotated) continue;

                File.Copy(fileNew!, fileOld!, true);

                if (thumbRotated)
                    File.Copy(thumbNew!, thumbOld!, true);
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
            // Reloading in finally, even after an error, makes the grid ask for thumbnails again
            // and show the rotated ones.
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Opens viewers for the selection, but only when the double-click lands on a data row.
    /// </summary>
    private void GridVwOnDoubleClick(object? sender, EventArgs e)
    {
        if (e is not DXMouseEventArgs args)
            return;

        if (sender is not GridView gridView)
            return;

        // проверяем, что попали именно в «data row», а не в групп-строку
        var hitInfo = gridView.CalcHitInfo(args.Location);
        if (!hitInfo.InDataRow)
            return;

        // Passes null event args, which OpenBtn_ItemClick never reads.
        OpenBtn_ItemClick(this, null);
    }

    /// <summary>
    /// Reloads every row. If recordIdToMove is found, that row is focused; otherwise the first row
    /// is focused. Errors are logged and shown.
    /// </summary>
    public async Task RefreshAsync(int? recordIdToMove = null)
    {
        GridVw.ShowLoadingPanel();
        try
        {
            // The list is cleared before the await. If loading fails, the grid stays empty.
            BindingList.Clear();
            var files = await _crud.GetListAsync(_conditions!, _parameters);
            // Begin/EndDataUpdate wrap the bulk AddRange so the view refreshes only once.
            GridVw.BeginDataUpdate();
            BindingList.AddRange(files);
            GridVw.EndDataUpdate();

            if (recordIdToMove.HasValue)
            {
                var pos = GridVw.LocateByValue("Id", recordIdToMove);
                // int.MinValue is what LocateByValue returns when no row has that Id. The code
                // then falls back to the first row.
                if (pos != int.MinValue)
                {
                    GridVw.FocusedRowHandle = pos;
                    return;
                }

                GridVw.MoveFirst();
                return;
            }

            GridVw.MoveFirst();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Returns the FileModel behind each checked row handle, skipping rows of any other kind. It
    /// returns an empty list, never null, when nothing is selected.
    /// </summary>
    public List<FileModel> GetSelectedRowsData()
    {
        var files = new List<FileModel>();
        var selectedRowsHandles = GridVw.GetSelectedRows();
        if (selectedRowsHandles == null || selectedRowsHandles.Length == 0)
            return files;

        foreach (var rowHandle in selectedRowsHandles)
        {
            var row = GridVw.GetRow(rowHandle);
            if (row is FileModel file)
                files.Add(file);
        }

        return files;
    }

    /// <summary>
    /// Asks for confirmation, with singular or plural wording. It then deletes each row inside one
    /// transaction, calling OnBeforeFileDelete before each DeleteAsync and removing the row from
    /// the grid. Any exception rolls the transaction back and is shown to the user.
    /// </summary>
    private async void DeleteBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRowsData == null || selectedRowsData.Count == 0)
            return;
        selectedRowsData = selectedRowsData.Distinct().ToList();

        var text = "Удалить выделенные записи?";
        if (selectedRowsData.Count == 1)
            text = "Удалить запись?";

        if (XtraMessageBox.Show(text, "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;

        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
        await connection.OpenAsync();
        await using var trn = await connection.BeginTransactionAsync();
        try
        {
            GridVw.ShowLoadingPanel();
            foreach (FileModel row in selectedRowsData)
            {
                // Subscribers receive the open transaction, so their changes commit or roll back
                // together with the delete.
                OnBeforeFileDelete?.Invoke(row.Id, trn);

                await _crud.DeleteAsync(row.Id, trn);
                BindingSource.Remove(row);
            }

            await trn.CommitAsync();
            // The stored bodies go only once the deletes are committed; a rollback keeps them.
            foreach (FileModel row in selectedRowsData)
                File.Delete(FilesCrudService.GetStorageFilePath(row.Id));
        }
        catch (SqlException se)
        {
            await trn.RollbackAsync();
            Program.Log.Error(se);
            // Error number 547 gets a dedicated related-records message. Any other SqlException
            // shows its own text.
            switch (se.Number)
            {
                case 547:
                    XtraMessageBox.Show("Существуют записи ссылающиеся на другие записи. Открыть список связей?", "Связанные записи",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;

                default:
                    XtraMessageBox.Show(se.Message, "Ошибка БД", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }
        catch (Exception exc)
        {
            await trn.RollbackAsync();
            Program.Log.Error(exc);
            XtraMessageBox.Show(exc.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Both delegate types pass the transaction of the ongoing add or delete, letting handlers
    /// write in the same unit of work.
    /// </summary>
    public delegate Task NewFilesAddedAsync(List<FileModel> files, IDbTransaction transaction);

    public delegate void BeforeFileDelete(int fileId, IDbTransaction transaction);

    public event NewFilesAddedAsync? OnNewFilesAsync;

    public event BeforeFileDelete? OnBeforeFileDelete;

    /// <summary>
    /// Does nothing when there are no subscribers. Otherwise it starts every handler at once and
    /// awaits them together through WhenAll, so one failing handler faults the whole call.
    /// </summary>
    public async Task RaiseOnNewFilesAsync(List<FileModel> newFiles, IDbTransaction? trn)
    {
        if (OnNewFilesAsync == null)
            return;

        await Task.WhenAll(OnNewFilesAsync.GetInvocationList().Cast<NewFilesAddedAsync>()
            .Select(handler => handler(newFiles, trn!)));
    }

    /// <summary>
    /// Inserts each path as a new file record, writes its preview files, adds it to the grid, and
    /// notifies subscribers, all inside a single transaction. Any failure rolls back every insert
    /// in the batch.
    /// </summary>
    private async Task AddFilesAsync(List<string> filenames, bool usePredict = false)
    {
        if (!CheckIsReady()) return;

        GridVw.ShowLoadingPanel();

        await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);

        // Opening the connection has its own try so a failure hides the loading panel and returns
        // before any transaction exists.
        try
        {
            await connection.OpenAsync();
        }
        catch (Exception ex)
        {
            GridVw.HideLoadingPanel();
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        await using var trn = await connection.BeginTransactionAsync();
        try
        {
            var newFiles = new List<FileModel>();

            foreach (var filename in filenames)
            {
                // The MIME type is guessed from the file name's extension. Every later branch
                // decides by this value.
                var mimeType = MimeUtility.GetMimeMapping(filename);

                var data = await File.ReadAllBytesAsync(filename);

                var newFile = new FileModel
                {
                    MimeType = mimeType,
                    Filename = Path.GetFileName(filename),
                    Data = data,
                    Type = _defaultFileType
                };

                // The new Id is needed first, because every storage path below is derived from it.
                newFile.Id = await _crud.InsertAsync(newFile, trn);
                var pdfFileOut = FilesCrudService.GetStorageFilePath(newFile.Id) + ".pdf";

                // Excel and Word files are converted into a PDF beside the stored file. A
                // conversion failure is only logged, and the file is still added, just without a
                // preview.
                if (newFile.MimeType is "application/vnd.ms-excel" or "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                    try
                    {
                        DxPdfLib.DxPdf.XlsToPdf(filename, pdfFileOut, true, true);
                    }
                    catch (Exception ex)
                    {
                        Program.Log.Error(ex);
                    }

                if (newFile.MimeType
                        is "application/vnd.openxmlformats-officedocument.wordprocessingml.document"
                        or "application/msword")
                    try
                    {
                        DxPdfLib.DxPdf.DocToPdf(filename, pdfFileOut);
                    }
                    catch (Exception ex)
                    {
                        Program.Log.Error(ex);
                    }

                var thumbFilename = FilesCrudService.GetStorageFilePath(newFile.Id) + ".jpg";
                // PDFs are rendered from page 1 of the source file. Converted Office files are
                // rendered from page 1 of the generated PDF.
                if (newFile.MimeType == "application/pdf")
                {
                    var thumb = DxPdfLib.DxPdf.PdfToJpeg(filename, ThumbnailSize, page: 1).First();
                    await File.WriteAllBytesAsync(thumbFilename, thumb);
                }
                else if (File.Exists(pdfFileOut))
                {
                    var thumb = DxPdfLib.DxPdf.PdfToJpeg(pdfFileOut, ThumbnailSize, page: 1).First();
                    await File.WriteAllBytesAsync(thumbFilename, thumb);
                }

                // Scales the longest side to 256 pixels. For 800x1200 the scale is 256/1200 ≈
                // 0.2133, which gives 171x256. GetThumbnailImage requires an abort callback, and
                // the one given here never aborts.
                if (newFile.MimeType is "image/png" or "image/jpeg")
                {
                    using var img = Image.FromFile(filename);
                    var maxSize = Math.Max(img.Width, img.Height);
                    var scale = ThumbnailSize / Convert.ToDouble(maxSize);
                    var thumb = img.GetThumbnailImage(
                        Convert.ToInt32(Convert.ToDouble(img.Width) * scale),
                        Convert.ToInt32(Convert.ToDouble(img.Height) * scale), () => false, IntPtr.Zero);
                    thumb.Save(thumbFilename, ImageFormat.Jpeg);
                }

                // Set after the insert. The grid row and the OnNewFilesAsync subscribers see this
                // type.
                if (newFile.MimeType == "application/x-director")
                    newFile.Type = FileType.РезультатШумомер;

                newFiles.Add(newFile);
                BindingList.Add(newFile);
            }

            // Subscribers run before the commit, so a failure in any of them undoes the inserts as
            // well.
            await RaiseOnNewFilesAsync(newFiles, trn);

            await trn.CommitAsync();
        }
        catch (Exception ex)
        {
            await trn.RollbackAsync();
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// The dialog filter lists the supported extensions and allows several files at once.
    /// Cancelling adds nothing.
    /// </summary>
    private async void AddBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        if (!CheckIsReady()) return;

        var d = new OpenFileDialog();
        d.Filter =
            "Поддерживаемые форматы (Excel, Word, Pdf, Image, Шумомер)|*.xls;*.xlsx;*.doc;*.docx;*.pdf;*.jpg;*.jpeg;*.png;*.dcr";
        d.RestoreDirectory = true;
        d.Multiselect = true;
        if (d.ShowDialog() != DialogResult.OK) return;

        await AddFilesAsync(d.FileNames.ToList());
    }

    private async void RefreshBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        await RefreshAsync();
    }

    /// <summary>
    /// Reuses this control's document group while the main form still has it. Otherwise it opens
    /// the form in a new group and remembers the key it gets back.
    /// </summary>
    private void OpenForm(Form form, string controlName)
    {
        if (!String.IsNullOrWhiteSpace(_docGroupGuid) && Program.MainForm.GetDocumentGroup(_docGroupGuid) != null)
            _docGroupGuid = Program.MainForm.OpenForm(form, controlName, false, Program.MainForm.GetDocumentGroup(_docGroupGuid));
        else
            _docGroupGuid = Program.MainForm.OpenForm(form, controlName, true);
    }

    /// <summary>
    /// Chooses a viewer by MIME type: PDF, Excel or Word get their own viewers, and anything else
    /// goes to the image viewer. Each viewer is given the storage path, not the file bytes.
    /// </summary>
    private void OpenViewer(FileModel file)
    {
        var filename = FilesCrudService.GetStorageFilePath(file.Id);
        if (file.MimeType == "application/pdf")
        {
            var viewer = new PdfViewForm(filename, file.Filename);
            OpenForm(viewer, file.Filename);
            return;
        }

        if (file.MimeType is "application/vnd.ms-excel" or "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            var viewer = new ExcelViewForm(filename, file.Filename);
            OpenForm(viewer, file.Filename);
            return;
        }

        if (file.MimeType is "application/vnd.openxmlformats-officedocument.wordprocessingml.document"
            or "application/msword")
        {
            var viewer = new WordViewForm(filename, file.Filename);
            OpenForm(viewer, file.Filename);
            return;
        }

        {
            var viewer = new ImageViewForm(filename, file.Filename);
            OpenForm(viewer, file.Filename);
            return;
        }
    }

    private void OpenBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        foreach (var file in selectedRows)
            OpenViewer(file);
    }

    public void CloseAllFilesViewers()
    {
        // Does nothing if no viewer was ever opened or the main form no longer has the group.
        if (!String.IsNullOrWhiteSpace(_docGroupGuid) && Program.MainForm.GetDocumentGroup(_docGroupGuid) != null)
            Program.MainForm.CloseAllByGroup(Program.MainForm.GetDocumentGroup(_docGroupGuid));
    }

    /// <summary>
    /// Collects clipboard file paths whose extensions are supported (compared case-insensitively),
    /// plus a clipboard bitmap saved as a temp JPEG. Both kinds can be added in the same call.
    /// </summary>
    private async void AddClipboardBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        if (!CheckIsReady()) return;

        var filePathes = new List<string>();
        string[] availableFormats = [".xls", ".xlsx", ".doc", ".docx", ".jpg", ".jpeg", ".png", ".pdf", ".dcr"];

        if (Clipboard.ContainsFileDropList())
        {
            var files = Clipboard.GetFileDropList().Cast<string>()
                .Where(w => availableFormats.Contains(Path.GetExtension(w), StringComparer.InvariantCultureIgnoreCase)).ToList();
            filePathes.AddRange(files);
        }

        if (Clipboard.ContainsImage())
        {
            var image = Clipboard.GetImage();
            if (image != null)
            {
                // Appending ".jpg" gives a distinct path whose extension makes the MIME mapping
                // report JPEG.
                var filename = Path.GetTempFileName() + ".jpg";
                image.Save(filename, ImageFormat.Jpeg);
                filePathes.Add(filename);
            }
        }

        await AddFilesAsync(filePathes);
    }

    /// <summary>
    /// Offers the allowed types in numeric enum order, labelled by their Display names or by the
    /// enum name when none is set. A null result means the user cancelled. Each row is updated
    /// separately: a failure is reported and the loop goes on, then the grid is reloaded.
    /// </summary>
    private async void EditBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        var imageEdit = new ImageComboBoxEdit();
        imageEdit.Properties.TextEditStyle = TextEditStyles.HideTextEditor;

        foreach (var type in _availableFileTypesNames.OrderBy(o => (int)o))
        {
            var typeName = type.GetAttribute<DisplayAttribute>()?.Name;
            if (String.IsNullOrWhiteSpace(typeName))
                typeName = type.ToString("G");

            imageEdit.Properties.Items.Add(new ImageComboBoxItem(typeName, type));
        }

        var args = new XtraInputBoxArgs
        {
            Caption = "Изменение вида файла",
            Prompt = "Вид",
            DefaultButtonIndex = 0,
            Editor = imageEdit,
            DefaultResponse = _defaultFileType
        };

        var result = XtraInputBox.Show(args);
        if (result == null)
            return;

        var chosen = (FileType)result;

        foreach (var row in selectedRows)
            try
            {
                await _crud.ChangeFileTypeAsync(row.Id, chosen);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Program.Log.Error(ex);
            }

        await RefreshAsync();
    }

    private string GetTempFilePathWithExtension(string extension)
    {
        // Builds a path in the temp folder from a new GUID with the given extension.
        var path = Path.GetTempPath();
        var fileName = Path.ChangeExtension(Guid.NewGuid().ToString(), extension);
        return Path.Combine(path, fileName);
    }

    /// <summary>
    /// Supplies the thumbnail cell value by loading the ".jpg" stored next to the file with the
    /// row's Id. A missing thumbnail leaves the cell empty.
    /// </summary>
    private void GridVw_CustomUnboundColumnData(object? sender, CustomColumnDataEventArgs e)
    {
        if (e.Column.FieldName != "Thumbnail" || !e.IsGetData)
            return;

        if (sender is not GridView view)
            return;

        // ListSourceRowIndex is a data-source index, so it is converted to a row handle before the
        // cell is read.
        if (view.GetRowCellValue(view.GetRowHandle(e.ListSourceRowIndex), "Id") is not int id)
            return;

        var filename = FilesCrudService.GetStorageFilePath(id) + ".jpg";
        if (!File.Exists(filename))
            return;

        try
        {
            // Image.FromFile keeps its file locked until disposal. Loading a temp copy and cloning
            // it into a new Bitmap leaves the stored thumbnail unlocked and lets the copy be
            // deleted at once.
            var newName = Path.GetTempFileName();
            File.Copy(filename, newName, true);
            using (var img = Image.FromFile(newName))
                e.Value = new Bitmap(img);
            File.Delete(newName);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
        }
    }
    /// <summary>
    /// Copies each stored file to the temp folder under a random prefix plus its display name, then
    /// opens the copy with the shell's default program for that extension.
    /// </summary>
    private void OpenExtBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        foreach (var file in selectedRows)
        {
            var filename = FilesCrudService.GetStorageFilePath(file.Id);
            var newName = Path.GetRandomFileName() + "." + file.Filename;
            newName = Path.Combine(Path.GetTempPath(), newName);
            if (!File.Exists(filename))
                return;

            File.Copy(filename, newName, true);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(newName) { UseShellExecute = true });
        }
    }

    /// <summary>
    /// Toggles the selected rows between Photo and Other. The in-memory Type changes only when
    /// ChangeFileTypeAsync reports success.
    /// </summary>
    private async void ThisIsPhotoBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        try
        {
            GridVw.ShowLoadingPanel();
            foreach (var row in selectedRows)
            {
                // A Photo row becomes Other, and a row of any other type becomes Photo.
                var newType = row.Type == FileType.Фотография ? FileType.Прочее : FileType.Фотография;
                if (await _crud.ChangeFileTypeAsync(row.Id, newType))
                    row.Type = newType;
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Fetches each selected file together with its body and writes it into the chosen folder under
    /// its display name. On a clash, Yes overwrites the file, No skips it, and Cancel stops the
    /// remaining files.
    /// </summary>
    private async void SaveBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRows = GridVw.GetSelectedFocusedRowsData<FileModel>();
        if (selectedRows == null || selectedRows.Count == 0)
            return;
        selectedRows = selectedRows.Distinct().ToList();

        var chooseFolderDialog = new FolderBrowserDialog
        {
            Description = "Выберите папку для выгрузки",
            ShowNewFolderButton = true
        };
        if (chooseFolderDialog.ShowDialog() != DialogResult.OK)
            return;

        try
        {
            GridVw.ShowLoadingPanel();
            foreach (var row in selectedRows)
            {
                var file = await _crud.GetWithBodyAsync(row.Id);
                var fileFullPath = Path.Combine(chooseFolderDialog.SelectedPath, file.Filename);
                if (File.Exists(fileFullPath))
                {
                    var result = XtraMessageBox.Show($"Файл {file.Filename} уже существует. Перезаписать?", "Выгрузка файла", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.No) continue;
                    if (result == DialogResult.Cancel) break;
                }

                await File.WriteAllBytesAsync(fileFullPath, file.Data);
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    private void GridVw_KeyDown(object sender, KeyEventArgs e)
    {
        // Z does the same as the photo toggle, and only while that button is enabled.
        if (e.KeyCode != Keys.Z) return;
        if (!ThisIsPhotoBtn.Enabled) return;
        ThisIsPhotoBtnOnItemClick(this, null);
    }

    /// <summary>
    /// Accepts only dropped file lists. The paths go to AddFilesAsync without the extension filter
    /// that the clipboard path applies.
    /// </summary>
    private async void GridCtrlOnDragDrop(object? sender, DragEventArgs e)
    {
        if (e.Data == null) return;
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            return;

        if (!CheckIsReady()) return;

        var filenames = (string[]?)e.Data.GetData(DataFormats.FileDrop);
        if (filenames == null) return;

        await AddFilesAsync(filenames.ToList());
    }
}
