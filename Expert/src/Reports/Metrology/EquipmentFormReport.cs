/*
 * Builds one equipment register form as a .docx file for a laboratory address on a given date.
 * ExecuteAsync loads the address and first runs CountLostAsync. It refuses to print if equipment
 * there lacks a placement record or a kind. Otherwise it takes the caller's items or reads them
 * with ReadAsync, turns them into tag values and table rows via EquipmentFormTags.Build, and fills
 * the blank that BlankOf picks for the kind. Each query method opens and disposes its own
 * SqlConnection, and the template service field is the only state kept between calls.
 */
using Dapper;
using Expert.Services;
using ExpertModels;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using ReportLib;
using static Expert.Utils.Exts;

namespace Expert.Reports.Metrology;

/// <summary>
/// Формы учета оборудования адреса лаборатории: Форма 2 (средства измерений),
/// Форма 3 (испытательное оборудование) и Форма 4 (вспомогательное
/// оборудование). За один вызов формируется одна форма, вид оборудования
/// задается параметром.
/// </summary>
public class EquipmentFormReport
{
    /// <summary>
    /// Used only by ExecuteAsync to fetch the blank for the laboratory, address and print date.
    /// </summary>
    private readonly ReportTemplatesService _templates = new();

    /// <summary>
    /// Формирует форму для оборудования вида <paramref name="kind"/> на адресе
    /// лаборатории на дату <paramref name="on"/> (по умолчанию — сегодня).
    /// Возвращает путь к временному файлу и имя файла для пользователя.
    /// </summary>
    public async Task<(string Path, string Filename)> ExecuteAsync(
        GaugeKind kind,
        int laboratoryAddressId,
        DateTime? on = null,
        IReadOnlyList<EquipmentFormTags.Item>? items = null)
    {
        // Dropping the time of day makes the SQL date functions and the printed dd.MM.yyyy text
        // refer to the same calendar day. For example, 14:30 becomes midnight of that day.
        var printedOn = (on ?? DateTime.Today).Date;

        // The address is needed first because its name appears in every later error message and in
        // the output file name.
        var address = await new Expert.Services.BaseCrudService<LaboratoryAddressModel>().GetAsync(laboratoryAddressId)
            ?? throw new Exception($"Адрес лаборатории #{laboratoryAddressId} не найден");

        // Оборудование без документа приёма и без вида в форму не попадёт.
        {
            // This check runs even when the caller passes items, so a supplied list does not skip
            // it.
            var (homeless, unverified) = await CountLostAsync(kind, laboratoryAddressId, printedOn);

            // The placement count is tested first, so when both counts are non-zero only this
            // error is shown.
            if (homeless > 0)
            {
                throw new DocxTemplateException(
                    $"На адресе «{address.Name}» {homeless} ед. оборудования без записи в регистре " +
                    "размещения: в карточке адрес стоит, а документа приёма нет. В форму они не попадут, и протокол их тоже не возьмёт. " +
                    "Оформите приём оборудования, затем печатайте форму.");
            }

            if (unverified > 0)
            {
                throw new DocxTemplateException(
                    $"На адресе «{address.Name}» у {unverified} ед. оборудования не проставлен вид " +
                    "в классификаторе: средство измерений, испытательное или вспомогательное. По нему парк и делится на " +
                    "Формы 2, 3 и 4, поэтому такое оборудование не попадёт ни в одну из них. " +
                    "Проставьте вид, затем печатайте форму.");
            }
        }

        // A caller-supplied list is used as is, without being filtered by kind, address or date.
        items ??= await ReadAsync(kind, laboratoryAddressId, printedOn);

        // An empty list is rejected rather than producing a form with no rows.
        if (items.Count == 0)
            throw new DocxTemplateException(
                $"На адресе «{address.Name}» на {printedOn:dd.MM.yyyy} нет оборудования вида " +
                $"«{kind.GetDisplayName()}». Проверьте вид оборудования в классификаторе: " +
                "по нему парк и делится на Формы 2, 3 и 4.");

        // Build returns both the single-value tags and the repeating table rows. The rows are
        // passed to the filler below as its only table group.
        var (values, rows) = EquipmentFormTags.Build(new EquipmentFormTags.Source
        {
            Kind = kind,
            PrintedOn = printedOn,
            LaboratoryName = address.LaboratoryName,
            LaboratoryAddressName = address.Name,
            LaboratoryAddress = address.Address1,
            Items = items
        });

        // The blank type comes from BlankOf, so a kind outside the three known ones gets the Form
        // 2 blank.
        var (template, data) = await _templates.RequireAsync(BlankOf(kind), address.LaboratoryId, laboratoryAddressId, printedOn);

        // Заполнение бланка выполняется в фоновом потоке.
        var bytes = await Task.Run(() => DocxTemplateFiller.Fill(data, values, template.Name, [rows]));

        // The caller gets this temp path and is left to handle the file, since nothing here
        // deletes it.
        var path = GetTempFilename("docx");
        await File.WriteAllBytesAsync(path, bytes);

        // The form number comes from EquipmentFormTags.FormNo and the date uses the same
        // dd.MM.yyyy format as the error messages.
        var filename = $"Форма {EquipmentFormTags.FormNo(kind)} {address.Name} на {printedOn:dd.MM.yyyy}.docx";

        return (path, filename);
    }

    /// <summary>
    /// Вид бланка для вида оборудования. Неизвестный вид обслуживается как
    /// средства измерений.
    /// </summary>
    public static FileType BlankOf(GaugeKind kind) => kind switch
    {
        GaugeKind.СИ => FileType.БланкФормы2,
        GaugeKind.ИО => FileType.БланкФормы3,
        GaugeKind.ВО => FileType.БланкФормы4,
        _ => FileType.БланкФормы2
    };

    /// <summary>
    /// Одним запросом считает оборудование адреса без записи в регистре
    /// размещения и действующее оборудование без вида в классификаторе.
    /// </summary>
    private async Task<(int Homeless, int Unverified)> CountLostAsync(
        GaugeKind kind,
        int laboratoryAddressId,
        DateTime printedOn)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        // The outer select has no FROM clause, so it always yields exactly one row, as
        // QuerySingleAsync requires. Homeless counts cards that point at the address and have the
        // requested kind or no kind at all, but have no state row on any date. Unverified instead
        // finds placement through the state on printedOn and ignores the requested kind. It counts
        // kindless types whose state is not retired, and a state with no state kind counts as not
        // retired.
        var counts = await db.QuerySingleAsync<LostCounts>(
            """
            select (select count(*)
                        from dbo.gauges g
                             inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
                       where g.LaboratoryAddressId = @laboratoryAddressId
                         and (t.GaugeType = @kind or t.GaugeType is null)
                         and not exists (select 1
                                           from dbo.gauge_states s
                                          where s.GaugeId = g.Id)) as Homeless,

                     (select count(*)
                        from dbo.gauges g
                             inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
                             inner join dbo.gauge_states_at(@printedOn) s on s.GaugeId = g.Id
                             left outer join dbo.gauge_state_kinds k on k.Id = s.StateKindId
                       where s.LaboratoryAddressId = @laboratoryAddressId
                         and t.GaugeType is null
                         and isnull(k.IsRetired, 0) = 0) as Unverified
            """,
            new
            {
                laboratoryAddressId,
                kind,
                printedOn
            });

        return (counts.Homeless, counts.Unverified);
    }

    /// <summary>Подсчеты для одного запроса формы выше.</summary>
    private sealed class LostCounts
    {
        /// <summary>
        /// These property names match the column aliases, which Dapper maps by name.
        /// </summary>
        public int Homeless { get; set; }
        public int Unverified { get; set; }
    }

    /// <summary>
    /// Действующее оборудование адреса заданного вида на дату.
    /// </summary>
    private async Task<IReadOnlyList<EquipmentFormTags.Item>> ReadAsync(
        GaugeKind kind,
        int laboratoryAddressId,
        DateTime printedOn)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        // The outer apply keeps equipment even when the range function returns no rows; RangesText
        // and ErrorLimitsText are then null. Address1 is aliased to match the Item property. Rows
        // are ordered by inventory number, then type name, which fixes the row order in the form.
        var data = await db.QueryAsync<EquipmentFormTags.Item>(
            """
            select e.TypeName,
                     e.GrsiNo,
                     e.SoftwareName,
                     e.SoftwareVersion,
                     e.Manufacturer,
                     e.ManufacturerCountry,
                     e.ProducedYear,
                     e.FactoryNo,
                     e.InvNo,
                     e.CommissionedOn,
                     e.ProductCharacteristics,
                     e.TestedObjectGroups,
                     e.TechnicalCharacteristics,
                     e.Purpose,
                     e.AccuracyClass,
                     r.RangesText,
                     r.ErrorLimitsText,
                     e.CheckIntervalMonths,
                     e.CheckDocument,
                     e.CheckStart,
                     e.CheckExpired,
                     e.CheckArshinId,
                     e.OwnershipTypeName,
                     e.OwnerName,
                     e.ContractName,
                     e.InstallLocation,
                     e.Address1 as LaboratoryAddress
                from dbo.equipment_form_at(@printedOn) e
                     outer apply dbo.gauge_type_ranges_text(e.GaugeTypeId) r
               where e.LaboratoryAddressId = @laboratoryAddressId
                 and e.GaugeType = @kind
                 and e.IsRetired = 0
               order by e.InvNo, e.TypeName
            """,
            new
            {
                printedOn,
                laboratoryAddressId,
                kind
            });

        // Copying into a list gives the IReadOnlyList whose Count ExecuteAsync checks for
        // emptiness.
        return data.ToList();
    }
}
