/*
 * Adds "view" and "download" drop-down buttons to a DevExpress toolbar and produces printed forms
 * for the currently selected measuring-instrument cards. Attach builds both buttons and their
 * popup menus, and tags each menu item with either its FileType or the TagsTag string. ViewAsync
 * and DownloadAsync read that tag back through IsSheet and an equality check to pick a report.
 * Label sheets are built as one GaugeLabelsReport for all selected cards, while card forms and the
 * tags workbook are built once per card. The busy callback is raised around report generation and
 * lowered in finally blocks.
 */
namespace Expert.Forms.Refs;

using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Images;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExpertModels;
using ExpertModels.Laboratory;
using Expert.Reports.Metrology;
using Expert.Utils;

internal static class GaugeCardToolbar
{
    /// <summary>
    /// Receives true when work starts and false when it ends; every handler lowers it in a finally
    /// block so the form is not left busy after an exception.
    /// </summary>
    public delegate void BusyHandler(bool busy);

    /// <summary>
    /// Forms listed here are produced one per card, while forms in SheetForms are produced as a
    /// single document covering all selected cards, as IsSheet decides.
    /// </summary>
    private static readonly FileType[] MetrologyForms = [FileType.БланкКарточкиОборудования];
    private static readonly FileType[] SheetForms = [FileType.БланкБирок];

    // имя кнопки: отображаемое имя формы без префикса "Бланк ", с заглавной буквы
    private static string FormCaption(FileType form)
    {
        // Label forms get a fixed caption instead of the derived display name.
        if (form == FileType.БланкБирок)
        {
            return "Бирки на оборудование";
        }
        var resolved = form.GetDisplayName();
        // The prefix "Бланк " is six characters, so index 6 is the first character after it; for
        // example "Бланк xyz" becomes "Xyz".
        return resolved.StartsWith("Бланк ", StringComparison.Ordinal)
            ? char.ToUpper(resolved[6]) + resolved[7..]
            : resolved;
    }

    private const string TagsCaption = "Реквизиты и значения";
    /// <summary>
    /// Both handlers compare an item's Tag to this string with Equals to choose the tags workbook
    /// over the Word card form.
    /// </summary>
    private const string TagsTag = "tags";
    private const string ErrorCaption = "Печатные формы метрологии";

    /// <summary>
    /// Добавляет на панель кнопки просмотра и скачивания печатных форм карточки
    /// средства измерения. targets — выбранные карточки, busy —
    /// индикатор занятости формы.
    /// </summary>
    public static void Attach(BarManager barMng, Bar toolbar, int viewIndex,
        Func<List<GaugeModel>?> targets, BusyHandler busy)
    {
        // Small icons place the caption to the right, large icons place it below; the download
        // button repeats the same rule.
        var viewBtn = new BarLargeButtonItem(barMng, "Просмотр")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = "ViewFormBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons
                    ? Properties.Resources.viewfile_16
                    : Properties.Resources.viewfile_32
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom,
            ButtonStyle = BarButtonStyle.DropDown,
            ActAsDropDown = false
        };
        var viewMenu = new PopupMenu(barMng) { Name = "ViewFormBtnPopUpMenu" };
        viewBtn.DropDownControl = viewMenu;
        // The button body carries no Tag, so a click on it is neither a sheet nor tags and opens
        // the per-card Word form.
        viewBtn.ItemClick += (_, e) => ViewAsync(e, targets, busy);
        // The view button begins a new group at viewIndex; the download button is inserted right
        // after it at viewIndex + 1.
        toolbar.LinksPersistInfo.Insert(viewIndex, new LinkPersistInfo(viewBtn, true));

        var downloadBtn = new BarLargeButtonItem(barMng, "Скачать")
        {
            PaintStyle = BarItemPaintStyle.CaptionInMenu,
            Name = "DownloadFormBtn",
            ImageOptions =
            {
                Image = Program.LocalSettings.ShowSmallIcons
                    ? ImageResourceCache.Default.GetImage("office2013/actions/download_16x16.png")
                    : ImageResourceCache.Default.GetImage("office2013/actions/download_32x32.png")
            },
            CaptionAlignment = Program.LocalSettings.ShowSmallIcons
                ? BarItemCaptionAlignment.Right
                : BarItemCaptionAlignment.Bottom,
            ButtonStyle = BarButtonStyle.DropDown,
            ActAsDropDown = false
        };
        var downloadMenu = new PopupMenu(barMng) { Name = "DownloadFormBtnPopUpMenu" };
        downloadBtn.DropDownControl = downloadMenu;
        downloadBtn.ItemClick += (_, e) => DownloadAsync(e, targets, busy);
        toolbar.LinksPersistInfo.Insert(viewIndex + 1, new LinkPersistInfo(downloadBtn));

        // Each form gets one view item and one download item whose Tag is the FileType itself,
        // with names built from the enum's integer value.
        foreach (var metrologyForm in MetrologyForms.Concat(SheetForms))
        {
            var viewItem = viewMenu.AddButton($"ViewForm{(int)metrologyForm}Btn",
                FormCaption(metrologyForm), false, metrologyForm);
            viewItem.ItemClick += (_, e) => ViewAsync(e, targets, busy);
            var saveItem = downloadMenu.AddButton($"DownloadForm{(int)metrologyForm}Btn",
                FormCaption(metrologyForm), false, metrologyForm);
            saveItem.ItemClick += (_, e) => DownloadAsync(e, targets, busy);
        }

        // The tags items come after all form items and carry TagsTag instead of a FileType.
        var tagsViewItem = viewMenu.AddButton("ViewFormTagsBtn", TagsCaption, true, TagsTag);
        tagsViewItem.ItemClick += (_, e) => ViewAsync(e, targets, busy);
        var tagsSaveItem = downloadMenu.AddButton("DownloadFormTagsBtn", TagsCaption, true, TagsTag);
        tagsSaveItem.ItemClick += (_, e) => DownloadAsync(e, targets, busy);
    }

    private static async void ViewAsync(ItemClickEventArgs e, Func<List<GaugeModel>?> targets, BusyHandler busy)
    {
        var rows = targets();
        // A null or empty selection does nothing, and busy is never raised.
        if (rows is null || rows.Count == 0) return;

        // бирки на оборудование — один документ с листами под все выбранные
        // карточки, не по файлу на карточку
        if (IsSheet(e))
        {
            try
            {
                busy(true);
                // All selected ids are passed in one call, so several cards open as one label
                // document.
                await GaugeLabelsReport.OpenAsync(rows.Select(s => s.Id).ToList());
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                busy(false);
            }
            return;
        }

        var tags = Equals(e.Item.Tag, TagsTag);
        try
        {
            busy(true);
            // Cards open one after another; a failure on one is logged and shown with that card's
            // name, and the loop goes on to the next card.
            foreach (var row in rows)
            {
                try
                {
                    if (tags)
                        await GaugeCardReport.OpenTagsAsync(row.Id);
                    else
                        await GaugeCardReport.OpenAsync(row.Id);
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                    XtraMessageBox.Show($"{row.Name}: {ex.Message}", ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        finally
        {
            busy(false);
        }
    }

    private static async void DownloadAsync(ItemClickEventArgs e, Func<List<GaugeModel>?> targets, BusyHandler busy)
    {
        var rows = targets();
        // A null or empty selection returns before any dialog is shown.
        if (rows is null || rows.Count == 0) return;

        if (IsSheet(e))
        {
            await DownloadSheetAsync(rows, busy);
            return;
        }

        var tags = Equals(e.Item.Tag, TagsTag);
        var extension = tags ? ".xlsx" : ".docx";
        string? folder = null;
        // With one card, the user picks a file name after the report is generated; with several
        // cards, the user picks one folder up front and names are derived through UniqueName.
        if (rows.Count > 1)
        {
            using var dlg = new FolderBrowserDialog
            {
                Description = "Выберите папку для выгрузки",
                ShowNewFolderButton = true
            };
            // Cancelling the folder dialog returns before busy is raised.
            if (dlg.ShowDialog() != DialogResult.OK) return;
            folder = dlg.SelectedPath;
        }

        try
        {
            busy(true);
            // The set is shared across the loop and ignores case, so two cards with the same title
            // get distinct names such as "X.docx" and "X (2).docx".
            var used = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var row in rows)
            {
                try
                {
                    string tempPath;
                    string title;
                    if (tags)
                        (tempPath, title) = await new GaugeCardReport().ExecuteTagsAsync(row.Id);
                    else
                        (tempPath, title) = await new GaugeCardReport().ExecuteAsync(row.Id);

                    if (folder is null)
                    {
                        // Busy is lowered before the modal save dialog; the finally block lowers
                        // it again. A null folder means only one card, so this branch runs at most
                        // once.
                        busy(false);
                        using var dlg = new SaveFileDialog
                        {
                            FileName = title,
                            Filter = tags ? "Книга Excel|*.xlsx" : "Документ Word|*.docx",
                            OverwritePrompt = true
                        };
                        if (dlg.ShowDialog() != DialogResult.OK) return;
                        File.Copy(tempPath, dlg.FileName, true);
                    }
                    else
                    {
                        // Overwrite is on, so a file with the same name already in the folder is
                        // replaced; only names produced within this run are deduplicated.
                        File.Copy(tempPath, Path.Combine(folder, UniqueName(title, extension, used)), true);
                    }
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                    XtraMessageBox.Show($"{row.Name}: {ex.Message}", ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        finally
        {
            busy(false);
        }
    }

    /// <summary>
    /// The main buttons and the tags items do not carry a FileType Tag, so this returns false for
    /// them.
    /// </summary>
    private static bool IsSheet(ItemClickEventArgs e) =>
        e.Item.Tag is FileType form && SheetForms.Contains(form);

    private static async Task DownloadSheetAsync(List<GaugeModel> rows, BusyHandler busy)
    {
        string tempPath;
        string title;
        try
        {
            // Busy covers only report generation; on failure, the method returns before the save
            // dialog appears.
            busy(true);
            (tempPath, title) = await new GaugeLabelsReport()
                .ExecuteAsync(rows.Select(s => s.Id).ToList());
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        finally
        {
            busy(false);
        }

        using var dlg = new SaveFileDialog
        {
            FileName = title,
            Filter = "Документ Word|*.docx",
            OverwritePrompt = true
        };
        if (dlg.ShowDialog() != DialogResult.OK) return;

        try
        {
            // Copy errors are reported separately from generation errors.
            File.Copy(tempPath, dlg.FileName, true);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static string UniqueName(string? title, string extension, HashSet<string> used)
    {
        // A null title falls back to a fixed default name.
        var name = title ?? "Карточка";
        // Stripping an extension the title already ends with prevents names like "Card.docx.docx".
        if (name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            name = name[..^extension.Length];

        var file = name.ToSafeFileName();
        var candidate = file + extension;
        var i = 1;
        // The counter starts at 1 and is pre-incremented, so the first clash yields "Card
        // (2).docx", the next "Card (3).docx", until the set accepts the name.
        while (!used.Add(candidate))
            candidate = $"{file} ({++i}){extension}";
        return candidate;
    }
}
