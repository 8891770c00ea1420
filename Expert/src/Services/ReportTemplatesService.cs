using Dapper;
using ExpertModels;
using Expert.Utils;
using Microsoft.Data.SqlClient;
using System.Data;
using ReportLib;

namespace Expert.Services;

/// <summary>
/// Сервис справочника печатных форм с подбором на дату: по лаборатории, адресу
/// и дате берется запись, у которой дата попадает в Start..Expired.
/// Привязанная к адресу запись приоритетнее «лабораторной».
/// Файл бланка ищется отдельно через files_sources.
/// </summary>
public class ReportTemplatesService : BaseCrudService<ReportTemplateModel>, Interfaces.IBaseCrudService<ReportTemplateModel>
{
    /// <summary>
    /// Тип файла, приклеиваемого к шаблону бланка
    /// (files_sources.SourceType == report_templates).
    /// </summary>
    private const string FileSource = "report_templates";

    private readonly FilesCrudService _filesCrud = new();

    public override async Task<int> InsertAsync(ReportTemplateModel payload, IDbTransaction? transaction = null)
    {
        // Checked before the base insert so a mismatched address never reaches the table.
        await RequireAddressOfLaboratoryAsync(payload, transaction);
        return await base.InsertAsync(payload, transaction);
    }

    public override async Task<bool> UpdateAsync(ReportTemplateModel payload, IDbTransaction? transaction = null)
    {
        await RequireAddressOfLaboratoryAsync(payload, transaction);
        return await base.UpdateAsync(payload, transaction);
    }

    /// <summary>
    /// Адрес шаблона должен принадлежать выбранной в нем лаборатории.
    /// </summary>
    private static async Task RequireAddressOfLaboratoryAsync(ReportTemplateModel payload, IDbTransaction? transaction)
    {
        // No address means the template applies to any address of its laboratory, so there is
        // nothing to check.
        if (payload?.LaboratoryAddressId == null)
            return;

        // Reuses the transaction's connection so the lookup sees uncommitted rows; otherwise it
        // opens its own.
        var connection = transaction?.Connection as SqlConnection ?? new SqlConnection(Program.LocalSettings.ConnectionString);
        try
        {
            var laboratoryId = await connection.ExecuteScalarAsync<int?>(
                "select LaboratoryId from dbo.laboratories_address where Id = @addressId",
                new { addressId = payload.LaboratoryAddressId }, transaction: transaction);

            // An unknown address id yields null, which never equals a set LaboratoryId, so it is
            // rejected too.
            if (laboratoryId != payload.LaboratoryId)
                throw new Exception(
                    "Адрес не принадлежит выбранной лаборатории. " +
                    "Выберите адрес заново или оставьте поле пустым: пустой адрес означает любой адрес этой лаборатории.");
        }
        finally
        {
            // Only a connection created here is disposed; a connection borrowed from the
            // transaction stays open for its owner.
            if (transaction?.Connection == null)
                await connection.DisposeAsync();
        }
    }

    /// <summary>
    /// Подбор шаблона на дату формирования. Кандидаты — все активные шаблоны
    /// на адрес либо «лабораторные» (без адреса), действующие в этот день:
    /// IsActive = 1, Start &lt;= dated &lt;= isnull(Expired, 9999-12-31).
    /// Сначала идут привязанные к адресу, затем — с большей датой Start,
    /// затем с большим Id. Возвращается первый кандидат, у которого есть
    /// файл вида formKind (через files_sources с source = 'report_templates'
    /// и sourceId = Id шаблона).
    /// Если ни у одного кандидата файла нет, возвращается пара (null, null).
    /// </summary>
    public async Task<(ReportTemplateModel? template, FileModel? file)> FindAsync(
        FileType formKind, int laboratoryId, int laboratoryAddressId, DateTime dated, IDbTransaction? transaction = null)
    {
        // A null Expired is read as open-ended; cast to date drops the time, so a template
        // starting on that day still matches.
        var templates = await GetListAsync(
            " x.IsActive = 1\n" +
            "               and (x.LaboratoryAddressId = @laboratoryAddressId\n" +
            "                    or (x.LaboratoryAddressId is null and x.LaboratoryId = @laboratoryId))\n" +
            "               and cast(@dated as date) between x.Start\n" +
            "                   and isnull(x.Expired, convert(date, '9999-12-31', 120)) ",
            new { laboratoryId, laboratoryAddressId, dated },
            transaction);

        // The address-bound template wins even over a newer laboratory-wide one; for example, an
        // address template starting Jan 1 beats a laboratory one starting Mar 1.
        var candidates = templates
            .OrderByDescending(o => o.LaboratoryAddressId.HasValue)
            .ThenByDescending(o => o.Start)
            .ThenByDescending(o => o.Id)
            .ToList();

        // A candidate with no file of this kind is skipped and the next one is tried, so a newer
        // template without a blank falls back to an older one.
        foreach (var template in candidates)
        {
            // May throw when a link row exists but the file is empty, which stops the search
            // instead of falling back.
            var file = await FindFileAsync(template, formKind, transaction);
            if (file != null)
                return (template, file);
        }

        return (null, null);
    }

    /// <summary>
    /// Файл шаблона заданного вида, приклеенный через files_sources.
    /// Если строки связи с данным видом у шаблона нет, возвращается null.
    /// Если строка связи есть, но файл пуст или не найден, — бросаем исключение.
    /// </summary>
    private async Task<FileModel?> FindFileAsync(ReportTemplateModel template, FileType formKind, IDbTransaction? transaction)
    {
        var connection = transaction?.Connection as SqlConnection ?? new SqlConnection(Program.LocalSettings.ConnectionString);
        try
        {
            // With several linked files of one kind, the highest file Id is taken.
            var fileId = await connection.ExecuteScalarAsync<int?>(
                """
                select top (1) f.Id
                    from dbo.files_sources fs
                         inner join dbo.files f on f.Id = fs.FileId
                   where fs.Source = @source
                     and fs.SourceId = @sourceId
                     and f.[Type] = @formKind
                   order by f.Id desc
                """,
                new { source = FileSource, sourceId = template.Id, formKind = (int)formKind }, transaction: transaction);

            if (fileId == null)
                return null;

            var file = await _filesCrud.GetWithBodyAsync(fileId.Value, transaction);
            // An empty body counts the same as a missing one: printing from zero bytes would fail
            // later with a less clear error.
            if (file?.Data == null || file.Data.Length == 0)
                throw new DocxTemplateException(
                    $"Файл бланка «{formKind.GetDisplayName()}» в шаблоне «{template.Name}» " +
                    "пуст или не найден в хранилище.");

            return file;
        }
        finally
        {
            // Same ownership rule as above: close only a connection opened here.
            if (transaction?.Connection == null)
                await connection.DisposeAsync();
        }
    }

    /// <summary>
    /// Бланк на дату с файлом запрашиваемого вида. Отсутствие любого из них
    /// понятная ошибка для пользователя, а не молчаливое пустое формирование.
    /// </summary>
    public async Task<(ReportTemplateModel template, byte[] data)> RequireAsync(
        FileType formKind, int laboratoryId, int laboratoryAddressId, DateTime dated, IDbTransaction? transaction = null)
    {
        var (template, file) = await FindAsync(formKind, laboratoryId, laboratoryAddressId, dated, transaction);

        // FindAsync returns both values or neither, but both are checked so the non-null file
        // below is guaranteed.
        if (template == null || file == null)
            throw new DocxTemplateException(
                $"Не найден бланк «{formKind.GetDisplayName()}» на дату {dated:dd.MM.yyyy}. " +
                "Заведите шаблон в справочнике печатных форм и приложите к нему файл бланка с этим видом.");

        return (template, file.Data!);
    }
}
