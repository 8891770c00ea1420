/*
 * Builds filled Word documents for a claim. ExecuteAsync checks the claim and its parameters and
 * loads the claim's checklist. It then uses GetTemplatesAsync to find the templates that apply to
 * the claim and GetFilesAsync to find the template files linked to them. Each file goes through
 * FillFileTemplateAsync, which replaces {{tag}} text in the body, headers, footers and
 * header/footer text boxes and swaps tagged images for stored files. It then collapses table cells
 * left empty and saves a .docx to a temporary path. The optional file type and template type
 * chosen at construction narrow both database queries.
 */
using DevExpress.Office.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;
using ExpertModels.Documents;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Expert.Reports
{
    /// <summary>
    /// Each instance keeps one files service and two optional filters, set only through the
    /// constructors. A filter left null adds no condition to its query.
    /// </summary>
    public class DocClaimReport : IDocClaimReport
    {
        readonly FilesCrudService _filesCrud = new();
        /// <summary>
        /// When set, this limits GetFilesAsync to template files of this type. Only the FileType
        /// constructor sets it.
        /// </summary>
        readonly FileType? _fileType;
        /// <summary>
        /// When set, this adds the template-type condition in GetTemplatesAsync. Only the
        /// TemplateType constructor sets it.
        /// </summary>
        readonly TemplateType? _templateType;
        public DocClaimReport()
        {
        }
        /// <summary>
        /// Chains to the parameterless constructor, so _fileType stays null and the file query is
        /// not filtered by type.
        /// </summary>
        public DocClaimReport(TemplateType templateType) : this()
        {
            _templateType = templateType;
        }

        public DocClaimReport(FileType fileType)
        {
            _fileType = fileType;
        }
        /// <summary>
        /// Selects the templates of the claim's laboratory that are active and in force on the
        /// claim date. It reads the config type from the checklist's vehicle config, so the
        /// checklist must point to an existing config before this runs.
        /// </summary>
        private async Task<List<TemplateModel>> GetTemplatesAsync(DocClaimModel claim, DocChecklistModel checklist)
        {
            TemplatesService ts = new TemplatesService();
            VehicleConfigsService vcs = new VehicleConfigsService();
            // ConfigTypeId of this config is the value the Configs column is matched against
            // below.
            VehicleConfigModel config = await vcs.GetAsync(checklist.ConfigId);
            // A missing Expired date counts as open-ended. A null LaboratoryAddressId or ClaimType
            // on a template means it applies to any address or claim type. Configs and Categories
            // hold comma-separated integers; wrapping them in brackets turns them into a JSON
            // array for OPENJSON. For example, "3,7" becomes [3,7] and matches ConfigTypeId 7. A
            // blank list means the template fits every config or category.
            string where = @" x.LaboratoryId = @LaboratoryId
            AND x.IsActive = 1
            AND @Dated BETWEEN x.Start AND isnull (x.Expired, CONVERT (DATE, '9999-12-31', 120))
            AND (x.LaboratoryAddressId IS NULL OR (x.LaboratoryAddressId IS NOT NULL AND x.LaboratoryAddressId = @LaboratoryAddressId))
            AND (x.ClaimType IS NULL OR (x.ClaimType IS NOT NULL AND x.ClaimType = @ClaimType))

            AND (isnull(trim(x.Configs), '') = '' OR (isnull(trim(x.Configs), '') <> '' 
                AND EXISTS (
                    SELECT null
                    FROM OPENJSON(concat('[',x.Configs , ']')) 
                    WHERE CAST([value] AS INT) = @ConfigTypeId
                )))             

            AND (isnull(trim(x.Categories), '') = '' OR (isnull(trim(x.Categories), '') <> '' 
                AND EXISTS (
                    SELECT null
                    FROM OPENJSON(concat('[',x.Categories , ']')) 
                    WHERE CAST([value] AS INT) = @CategoryId
                ))) ";
            // A template whose TemplateType is null still matches any requested type.
            if (_templateType.HasValue)
            {
                where += " AND (x.TemplateType IS NULL OR (x.TemplateType IS NOT NULL AND x.TemplateType = @TemplateType)) ";
            }
            // TemplateType is always passed as a parameter, even when the clause that uses it was
            // not appended.
            return await ts.GetListAsync(where, new
            {
                LaboratoryId = claim.LaboratoryId,
                Dated = claim.Dated,
                LaboratoryAddressId = checklist.LaboratoryAddressId,
                ClaimType = claim.ClaimType,
                ConfigTypeId = config.ConfigTypeId,
                CategoryId = claim.CategoryId,
                TemplateType = _templateType
            });
        }
        /// <summary>
        /// Finds files attached to the given templates through the files_sources link table with
        /// Source 'templates'. The caller rejects an empty template list before calling, so the IN
        /// list always has at least one id.
        /// </summary>
        private async Task<List<FileModel>> GetFilesAsync(List<TemplateModel> templates)
        {
            // The template ids are integers joined straight into the IN clause. For example, ids 4
            // and 9 give "IN (4,9)".
            string where = @" EXISTS
             (SELECT NULL
              FROM files_sources fs
              WHERE     fs.Source = 'templates'
                    AND fs.SourceId IN (" + string.Join(",", templates.Select(s => s.Id)) + @")
                    AND fs.FileId = x.Id)";
            if (_fileType.HasValue)
            {
                where += @" AND x.[Type] = @Type ";
            }
            // Type is passed even when null, because the parameter is only referenced when the
            // type clause was added.
            return await _filesCrud.GetListAsync(where, new
            {
                Type = _fileType
            });
        }
        /// <summary>
        /// Removes table content marked with "#DELETE#", which FillFileTemplateAsync writes where
        /// it removes unused image placeholders. Each table goes through three passes: whole rows,
        /// then inner cells, then trailing cells.
        /// </summary>
        void DeleteMarkedCells(Document document)
        {
            document.BeginUpdate();
            try
            {
                // ToList takes a snapshot, so the tables iterated are the ones present before any
                // rows or cells are removed.
                foreach (DevExpress.XtraRichEdit.API.Native.Table table in document.Tables.ToList())
                {
                    try
                    {
                        table.BeginUpdate();
                        List<int> indicesToDelete = new List<int>();
                        foreach (var row in table.Rows)
                        {
                            // A row is removed only when every one of its cells contains the
                            // marker. A row where only some cells carry it is handled by the cell
                            // passes below.
                            if (row.Cells.Select(cell => document.GetText(cell.Range)).All(text => text.Contains("#DELETE#")))
                            {
                                indicesToDelete.Add(row.Index);
                            }
                        }
                        int counter = 0;
                        // Indices are taken in ascending order, and each earlier deletion shifts
                        // later rows up by one. For example, marked rows 1 and 3 are deleted as
                        // row 1 and then row 2.
                        foreach (int index in indicesToDelete.OrderBy(o => o))
                        {
                            int ind = index - counter++;
                            table.Rows[ind].Delete();
                        }
                        foreach (var row in table.Rows)
                        {
                            // Cells are walked from right to left, so deleting a cell does not
                            // shift the indices still to be visited. The last cell is skipped here
                            // and handled by the next pass.
                            for (int i = row.Cells.Count - 1; i >= 0; i--)
                            {
                                var cell = row.Cells[i];
                                if (document.GetText(cell.Range).Contains("#DELETE#") && cell != row.LastCell)
                                {
                                    cell.Delete();
                                }
                            }
                        }
                        foreach (var row in table.Rows)
                        {
                            TableCell lastCell = row.LastCell;
                            // When the last cell is marked, its content is cleared. The walk then
                            // moves left through marked neighbours and clears them too, stopping
                            // at the first cell without the marker. That cell is merged with the
                            // last one so the row keeps its full width.
                            if (document.GetText(lastCell.Range).Contains("#DELETE#"))
                            {
                                document.Delete(lastCell.Range);
                                TableCell currentCell = row.LastCell.Previous;
                                while (currentCell != null)
                                {
                                    if (!document.GetText(currentCell.Range).Contains("#DELETE#"))
                                    {
                                        break;
                                    }
                                    document.Delete(currentCell.Range);

                                    currentCell = currentCell.Previous;
                                }
                                // If every cell to the left was marked, currentCell ends as null
                                // and no merge is done.
                                if (currentCell != null)
                                {
                                    table.MergeCells(currentCell, lastCell);
                                }
                            }
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Ловим исключения и логируем или обрабатываем
                        Program.Log.Error(ex);
                        // Table edit failures are logged and rethrown with a user-facing message
                        // about the photo materials, keeping the original as the inner exception.
                        throw new Exception("Проверьте фотоматериалы", ex);
                    }
                    finally
                    {
                        try
                        {
                            // EndUpdate runs even after a failed edit, and its own
                            // InvalidOperationException is reported the same way.
                            table.EndUpdate();
                        }
                        catch (InvalidOperationException ex)
                        {
                            // Ловим исключения и логируем или обрабатываем
                            Program.Log.Error(ex);
                            throw new Exception("Проверьте фотоматериалы", ex);
                        }
                    }
                }
            }
            finally
            {
                // Closes the document-level update opened at the start, even when a table edit
                // threw.
                document.EndUpdate();
            }
        }
        /// <summary>
        /// Returns the text of a header or footer, followed by the text of every shape in it that
        /// has a text box. Each piece is separated by a newline. This lets tags placed in text
        /// boxes be found as well.
        /// </summary>
        private static string GetSubDocumentText(SubDocument sd)
        {
            string text = sd.GetText(sd.Range);
            if (sd.Shapes != null)
            {
                foreach (var shape in sd.Shapes)
                {
                    if (shape?.ShapeFormat?.HasText == true && shape.ShapeFormat.TextBox?.Document != null)
                    {
                        text += "\n" + shape.ShapeFormat.TextBox.Document.GetText(shape.ShapeFormat.TextBox.Document.Range);
                    }
                }
            }
            return text;
        }
        /// <summary>
        /// Fills one template file and saves the result. Only .docx and .doc MIME types are
        /// accepted, and an empty file body is rejected. Any tag found in the file must have a
        /// value in parameters.Parameters. A tag that is listed only among the empty parameters, or
        /// that is unknown, stops the whole fill with an exception naming the tags.
        /// </summary>
        private async Task<ReportResultModel> FillFileTemplateAsync(DocClaimModel claim, FileModel filex, ParametersResultModel parameters)
        {
            string format = filex.MimeType;
            if (!(format == "application/vnd.openxmlformats-officedocument.wordprocessingml.document" || format == "application/msword"))
            {
                throw new Exception("Файл шаблона документа должен быть в формате MS Word");
            }
            // The file passed in lacks its content, so the body is loaded again by id.
            FileModel file = await _filesCrud.GetWithBodyAsync(filex.Id);
            if (!file.Data.Any())
            {
                throw new Exception($"Файл пуст {file.Filename} #{file.Id}");
            }
            // Any type other than .docx reaching here is the .doc type, because of the check
            // above.
            DocumentFormat format1 = file.MimeType == "application/vnd.openxmlformats-officedocument.wordprocessingml.document" ? DevExpress.XtraRichEdit.DocumentFormat.OpenXml : DevExpress.XtraRichEdit.DocumentFormat.Doc;

            // Создание и инициализация объекта RichEditDocumentServer
            using (var wordProcessor = new RichEditDocumentServer())
            {
                var document = wordProcessor.Document;
                // Загрузка документа из файла формата MS Word
                if (!await wordProcessor.LoadDocumentAsync(file.Data, format1))
                {
                    throw new Exception($"Не удалось открыть файл {file.Filename} #{file.Id} для заполнения");
                }
                // Найти все совпадения в документе
                Dictionary<string, HashSet<string>> found = new Dictionary<string, HashSet<string>>();
                // Tags are {{...}} pairs matched lazily, and Singleline lets a tag span line
                // breaks.
                Regex regexp = new Regex(@"{{(.*?)}}", RegexOptions.Singleline);
                HeaderFooterType[] headerFooterTypes = new[] { HeaderFooterType.First, HeaderFooterType.Odd, HeaderFooterType.Primary, HeaderFooterType.Even };
                // The search text joins the body with every header and footer kind of every
                // section, including their text boxes, so tags there are validated along with the
                // body.
                string allText = document.Text;
                foreach (DevExpress.XtraRichEdit.API.Native.Section section in document.Sections)
                {
                    foreach (HeaderFooterType hft in headerFooterTypes)
                    {
                        if (section.HasHeader(hft))
                        {
                            // Header and footer subdocuments are opened and always closed in
                            // pairs, even if reading the text throws.
                            SubDocument sd = section.BeginUpdateHeader(hft);
                            try
                            {
                                allText += "\n" + GetSubDocumentText(sd);
                            }
                            finally
                            {
                                section.EndUpdateHeader(sd);
                            }
                        }
                        if (section.HasFooter(hft))
                        {
                            SubDocument sd = section.BeginUpdateFooter(hft);
                            try
                            {
                                allText += "\n" + GetSubDocumentText(sd);
                            }
                            finally
                            {
                                section.EndUpdateFooter(sd);
                            }
                        }
                    }
                }
                foreach (Match match in regexp.Matches(allText))
                {
                    // The key is the match with all braces removed and trimmed. The set keeps
                    // every raw spelling, so "{{ No }}" and "{{No}}" both map to "No" and each
                    // spelling is later replaced on its own.
                    string foundTag = match.Value.Replace("{", "", StringComparison.InvariantCultureIgnoreCase)
                        .Replace("}", "", StringComparison.InvariantCultureIgnoreCase)
                        .Trim();
                    if (!found.ContainsKey(foundTag))
                    {
                        found.Add(foundTag, new HashSet<string> { match.Value });
                    }
                    else if (!found[foundTag].Contains(match.Value))
                    {
                        found[foundTag].Add(match.Value);
                    }
                }
                HashSet<string> foundTags = found.Keys.ToHashSet();
                // These are tags found in the file that have no entry in parameters.Parameters.
                List<string> unknownEmpty = foundTags.Where(w =>
                                {
                                    return parameters.Parameters.All(a => a.Tag != w);
                                })
                                .ToList();
                // A missing tag that is one of the declared empty parameters is reported as an
                // unfilled tag.
                List<ParameterModel> unknownEmptyParameters = parameters.EmptyParameters
                            .Where(w => unknownEmpty.Contains(w.Tag))
                            .ToList();
                if (unknownEmptyParameters.Any())
                {
                    throw new Exception($"Незаполненные теги в файле шаблона {file.Filename} #{file.Id}: {string.Join(", ", unknownEmptyParameters.Select(s => s.Tag))}");
                }
                // Whatever is in neither list is reported as an unknown tag.
                List<string> unknownNumberic = unknownEmpty
                            .Where(w =>
                            {
                                return parameters.EmptyParameters.All(a => a.Tag != w);
                            })
                            .ToList();
                if (unknownNumberic.Any())
                {
                    throw new Exception($"Неизвестные теги в файле шаблона {file.Filename} #{file.Id}: {string.Join(", ", unknownNumberic)}");
                }
                foreach (string foundTag in foundTags)
                {
                    ParameterValueModel? parameterValue = parameters.Parameters.FirstOrDefault(f => f.Tag == foundTag);
                    if (parameterValue == null)
                    {
                        throw new Exception($"Неизвестный тег в файле шаблона {file.Filename} #{file.Id}: {foundTag}");
                    }
                    SourceType? type = parameterValue.SourceType;
                    // Image and facsimile values are file ids applied to pictures matched by alt
                    // text further down, so their text tags are skipped here.
                    if (type == SourceType.Изображение
                        || type == SourceType.Факсимиле)
                    {
                        // значения параметров ClaimFile изображения
                        // значения параметров ClaimStaffSign изображения
                        continue;
                    }
                    // Значения обычных параметров

                    string ins = Convert.ToString(parameterValue.Value) ?? "";
                    // Each raw spelling of the tag is replaced as a whole word in the body, then
                    // in every header and footer and in their text boxes. This mirrors the areas
                    // searched above.
                    foreach (var s in found[foundTag])
                    {
                        document.ReplaceAll(s, ins, SearchOptions.WholeWord);
                        foreach (DevExpress.XtraRichEdit.API.Native.Section section in document.Sections)
                        {
                            foreach (HeaderFooterType hft in headerFooterTypes)
                            {
                                if (section.HasHeader(hft))
                                {
                                    SubDocument sd = section.BeginUpdateHeader(hft);
                                    try
                                    {
                                        sd.ReplaceAll(s, ins, SearchOptions.WholeWord);
                                        if (sd.Shapes != null)
                                        {
                                            foreach (var shape in sd.Shapes)
                                            {
                                                if (shape != null && shape.ShapeFormat != null && shape.ShapeFormat.HasText)
                                                {
                                                    if (shape.ShapeFormat?.TextBox?.Document != null)
                                                    {
                                                        shape.ShapeFormat.TextBox.Document.ReplaceAll(s, ins, SearchOptions.WholeWord);
                                                    }

                                                }

                                            }
                                        }
                                    }
                                    finally
                                    {
                                        section.EndUpdateHeader(sd);
                                    }
                                }
                                if (section.HasFooter(hft))
                                {
                                    SubDocument sd = section.BeginUpdateFooter(hft);
                                    try
                                    {
                                        sd.ReplaceAll(s, ins, SearchOptions.WholeWord);
                                        if (sd.Shapes != null)
                                        {
                                            foreach (var shape in sd.Shapes)
                                            {
                                                if (shape != null && shape.ShapeFormat != null && shape.ShapeFormat.HasText)
                                                {
                                                    if (shape.ShapeFormat?.TextBox?.Document != null)
                                                    {
                                                        shape.ShapeFormat.TextBox.Document.ReplaceAll(s, ins, SearchOptions.WholeWord);
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        section.EndUpdateFooter(sd);
                                    }
                                }
                            }

                        }

                    }

                }
                // Opens a batch update that covers image replacement and cell cleanup. It is
                // closed before saving.
                document.BeginUpdate();
                // Картинки из файла
                List<ParameterValueModel> imagesParameters = parameters.Parameters
                                        .Where(w => w.SourceType == SourceType.Изображение)
                                        .ToList();
                // A picture whose alt text names an image parameter with an int value is replaced
                // by that stored file at the same position.
                foreach (DocumentImage image in document.Images)
                {
                    string altText = image.GetValue("AltText") as string;
                    if (!string.IsNullOrWhiteSpace(altText))
                    {
                        object? value = imagesParameters.FirstOrDefault(f => f.Tag == altText)?.Value;
                        if (value is int imageFileId)
                        {
                            FileModel re = await _filesCrud.GetWithBodyAsync(imageFileId) ?? throw new Exception($"Файл #{imageFileId} не найден");

                            // The size of the original picture defines the box the new image has
                            // to fit.
                            OfficeImage picture = image.GetValue("Picture") as OfficeImage ?? throw new Exception("Не удалось определить исходное изображение");

                            DocumentPosition pos = image.Range.Start;
                            document.Delete(image.Range);

                            using var ms = new MemoryStream(re.Data);
                            DocumentImageSource source = DocumentImageSource.FromStream(ms)
                                            ?? throw new Exception("Не удалось загрузить файл изображения " + re.Filename + ", проверьте расширение и содержимое файла.");
                            DocumentImage inserted = document.Images.Insert(pos, source);

                            float picWidth = picture.SizeInDocuments.Width;
                            float picHeight = picture.SizeInDocuments.Height;
                            // The new image is scaled to fit the old box while keeping its own
                            // aspect ratio. For example, a 200x100 box and a 400x300 source give
                            // ratio 1.33; 200/1.33 = 150 exceeds 100, so the size becomes 133x100.
                            float ratio = inserted.OriginalSize.Width / inserted.OriginalSize.Height;
                            inserted.Size = picWidth / ratio <= picHeight ? new System.Drawing.SizeF(picWidth, picWidth / ratio) : new System.Drawing.SizeF(picHeight * ratio, picHeight);
                        }
                    }
                }
                // Pictures that still carry an image-parameter tag as alt text are removed, for
                // example those whose value was not an int file id. "#DELETE#" is left in their
                // place so DeleteMarkedCells can collapse the table cells that held them.
                foreach (DocumentImage image in document.Images)
                {
                    string altText = image.GetValue("AltText") as string;
                    if (!string.IsNullOrWhiteSpace(altText))
                    {
                        ParameterValueModel? fileParameter = imagesParameters.FirstOrDefault(f => f.Tag == altText);
                        if (fileParameter != null)
                        {
                            document.InsertText(image.Range.Start, "#DELETE#");
                            document.Delete(image.Range);
                        }
                    }
                }
                DeleteMarkedCells(document);

                // подпись эксперта
                // печати экспертной организации
                List<ParameterValueModel> staffSignsParameters = parameters.Parameters
                                    .Where(w => w.SourceType == SourceType.Факсимиле)
                                    .ToList();
                // Signature and stamp pictures are swapped inside the existing shape. This keeps
                // the template's size and position for the facsimile.
                foreach (DocumentImage image in document.Images)
                {
                    string altText = image.GetValue("AltText") as string;
                    if (!string.IsNullOrWhiteSpace(altText))
                    {
                        ParameterValueModel? staffSignParameter = staffSignsParameters.FirstOrDefault(f => f.Tag == altText);
                        if (staffSignParameter != null)
                        {
                            object? value = staffSignParameter.Value;
                            if (value is int imageFileId)
                            {
                                FileModel re = await _filesCrud.GetWithBodyAsync(imageFileId) ?? throw new Exception($"Файл #{imageFileId} не найден");

                                Shape picture = image as Shape ?? throw new Exception("Не удалось получить форму изображения " + staffSignParameter.Tag);
                                using var ms = new MemoryStream(re.Data);
                                DocumentImageSource source = DocumentImageSource.FromStream(ms)
                                                ?? throw new Exception("Не удалось загрузить файл факсимиле " + re.Filename + ", проверьте расширение и содержимое файла.");
                                picture.PictureFormat.SetPicture(source);
                                picture.AltText = ""; // чтобы не подвесить на вторую итерацию
                            }
                        }
                    }
                }
                // A facsimile picture still tagged here had no int file id, so it is removed
                // without a marker. This pass runs after DeleteMarkedCells, so its cell stays in
                // place.
                foreach (DocumentImage image in document.Images)
                {
                    string altText = image.GetValue("AltText") as string;
                    if (!string.IsNullOrWhiteSpace(altText))
                    {
                        ParameterValueModel? staffSign = staffSignsParameters.FirstOrDefault(f => f.Tag == altText);
                        if (staffSign != null)
                        {
                            document.InsertText(image.Range.Start, "");
                            document.Delete(image.Range); // стереть картинки без файлов
                        }
                    }
                }

                document.EndUpdate();

                // The result is always written as .docx to a temporary file, even when the
                // template was a .doc.
                string tempFilename = Expert.Utils.Exts.GetTempFilename("docx");
                // Сохранение документа в новом формате MS Word
                wordProcessor.SaveDocument(tempFilename, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                // The title is the template name without its extension plus the claim number
                // padded to five digits. For example, "Act.doc" with No 42 gives "Act 00042.docx".
                string title = Path.GetFileNameWithoutExtension(file.Filename) + " " + $"{claim.No}".PadLeft(5, '0') + ".docx";
                return new ReportResultModel()
                {
                    Filename = tempFilename,
                    MimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                    Title = title,
                    SourceId = claim.Id
                };
            }
        }
        /// <summary>
        /// Produces one filled document for each template file found for the claim, in the order
        /// the file query returns them. Any validation failure, or an error while filling a file,
        /// throws and no list is returned.
        /// </summary>
        public async Task<List<ReportResultModel>> ExecuteAsync(DocClaimModel claim, ParametersResultModel parameters)
        {
            List<ReportResultModel> result = new List<ReportResultModel>();
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }
            // Any message of the error type in the parameter result stops the report. All such
            // messages are joined into one exception text.
            List<string> mess = parameters.Messages.Where(w => w.MessageType == ParameterResultMessageType.Ошибка).Select(s => s.Message).ToList();
            if (mess.Any())
            {
                throw new Exception(string.Join("\r\n", mess));
            }
            if (parameters.Parameters == null)
            {
                throw new Exception($"Отсутствуют реквизиты для заполнения");
            }
            // The checklist is required because it supplies the laboratory address and the vehicle
            // config used in the template query.
            if (!claim.CheckListId.HasValue)
            {
                throw new Exception("Не указан чек-лист в " + claim.Name);
            }
            DocChecklistsCrudService service = new DocChecklistsCrudService();
            DocChecklistModel? checklist = await service.GetAsync(claim.CheckListId.Value);
            if (checklist == null)
            {
                throw new Exception($"Не найден чек-лист #{claim.CheckListId.Value} в {claim.Name}");
            }
            List<TemplateModel> templates = await GetTemplatesAsync(claim, checklist);
            // The empty check also keeps GetFilesAsync from building an empty IN list.
            if (!templates.Any())
            {
                throw new Exception($"Ни одного шаблона не найдено");
            }
            List<FileModel> claimTemplateFiles = await GetFilesAsync(templates);
            if (!claimTemplateFiles.Any())
            {
                throw new Exception($"Ни одного файла шаблона не найдено");
            }
            // Files are filled one after another, each with the same parameters.
            foreach (FileModel claimTemplateFile in claimTemplateFiles)
            {
                ReportResultModel res = await FillFileTemplateAsync(claim, claimTemplateFile, parameters);
                result.Add(res);
            }
            return result;
        }
    }
}
