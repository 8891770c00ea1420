/*
 * Two schedule reports share one SQL text that differs only in the GaugeType and ControlType
 * filter values: 0 for the check schedule and 1 for the attestation schedule. Both inherit their
 * columns from the abstract base model, whose Query and OrderBy constants hold the shared text
 * without that filter. The query marks a check record valid when it is suitable and not revoked,
 * takes each gauge's last record begun before the period, and builds planned rows in four
 * branches. Each planned row then gets the gauge's next valid record as its actual date.
 */
using System.ComponentModel.DataAnnotations;
using Expert.Controls.QueryReport.Attributes;
using Dapper;

namespace Expert.Reports.QueryReports.GaugeCheckSchedule;

/// <summary>
/// График проведения поверок используемых в лаборатории средств измерений:
/// дата контроля, плановая и фактическая дата.
/// </summary>
[Display(Name = "График поверок")]
[ReportSqlQuery("""
    declare @periodFromDate date = convert(date, @PeriodFrom);
      declare @periodToDate date = convert(date, @PeriodTo);
      declare @today date = convert(date, getdate());
      declare @snapshotOn date = case when @today > @periodToDate then @periodToDate else @today end;

      -- записи одного прибора идут по (Start, Id): из двух с одной датой начала действует поздняя.
      -- Действует последняя запись, начатая до даты, и только потом спрашивается, годится ли она:
      -- непригодный результат и отзыв фондом гасят прежнее свидетельство, как в equipment_form_at
      with checks as (
          select x.Id, x.GaugeId, x.[Start], x.Expired, x.Checker,
                 case when x.IsSuitable = 1 and isnull(x.IsRevoked, 0) = 0 then 1 else 0 end as IsValid
            from dbo.gauges_checks_vw x
      ),
      latest as (
          -- последняя запись прибора, начатая до начала периода
          select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.IsValid
            from checks c
           where c.[Start] < @periodFromDate
             and not exists (select 1 from checks n
                              where n.GaugeId = c.GaugeId
                                and (n.[Start] > c.[Start] or (n.[Start] = c.[Start] and n.Id > c.Id))
                                and n.[Start] < @periodFromDate)
      ),
      planned as (
          -- действовала к началу периода, и срок её кончается в периоде; если прибор поверили
          -- заново уже в периоде, строка остаётся, а новая поверка идёт в факт
          select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start] as AfterStart, l.Id as AfterId
            from latest l
           where l.IsValid = 1
             and convert(date, l.Expired) between @periodFromDate and @periodToDate
          union all
          -- начата уже в периоде и в нём же кончается: интервал короче периода
          select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.[Start], c.Id
            from checks c
           where c.IsValid = 1
             and c.[Start] >= @periodFromDate
             and convert(date, c.Expired) between @periodFromDate and @periodToDate
          union all
          -- просрочена к началу периода: последняя поверка до периода кончилась раньше него
          select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start], l.Id
            from latest l
           where l.IsValid = 1
             and convert(date, l.Expired) < @periodFromDate
          union all
          -- к началу периода действующей поверки нет: последняя запись непригодна или отозвана;
          -- либо записей до периода нет вовсе, а прибор уже числился в регистре (gauge_states_at
          -- отдаёт строку на каждый прибор, поэтому смотрим на запись) или так и не поверен.
          -- Факт ищется после последней записи, а не с начала истории: старая годная поверка,
          -- погашенная непригодной, фактом нового цикла не является
          select null, g.Id, null, null, null, l.[Start], l.Id
            from dbo.gauges g
                 left outer join latest l on l.GaugeId = g.Id
           where l.IsValid = 0
              or (l.Id is null
                  and (exists (select 1 from dbo.gauge_states_at(@periodFromDate) s0
                                where s0.GaugeId = g.Id and s0.StateRecordId is not null)
                       or not exists (select 1 from checks n where n.GaugeId = g.Id and n.IsValid = 1)))
      )
      select t.[Name] as TypeName,
             t.SoftwareName,
             g.SoftwareVersion,
             g.FactoryNo,
             g.InvNo,
             t.GrsiNo,
             r.RangesText,
             t.AccuracyClass,
             r.ErrorLimitsText,
             t.TechnicalCharacteristics,
             t.CheckIntervalMonths,
             p.[Start] as CheckStart,
             p.Expired as CheckExpired,
             p.Checker as CheckChecker,
             f.[Start] as CheckDone
        from dbo.gauges g
             inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
             inner join dbo.gauge_states_at(@snapshotOn) s on s.GaugeId = g.Id
             left outer join dbo.gauge_state_kinds sk on sk.Id = s.StateKindId
             inner join planned p on p.GaugeId = g.Id
             outer apply dbo.gauge_type_ranges_text(t.Id) r
             outer apply (select top (1) n.[Start]
                            from checks n
                           where n.GaugeId = g.Id
                             and n.IsValid = 1
                             and (p.AfterStart is null or n.[Start] > p.AfterStart
                                  or (n.[Start] = p.AfterStart and n.Id > p.AfterId))
                           order by n.[Start], n.Id) f
       where s.LaboratoryAddressId = @LaboratoryAddressId
         and g.HasChecks = 1
         and isnull(sk.IsRetired, 0) = 0
         and t.GaugeType = 0
         and t.ControlType = 0
       order by case when p.Expired is null then 0 else 1 end, p.Expired, g.InvNo, t.[Name]
    """)]
public class GaugeCheckScheduleReportModel : GaugeScheduleReportModel;

/// <summary>
/// График аттестации испытательного оборудования.
/// </summary>
[Display(Name = "График аттестации")]
[ReportSqlQuery("""
    declare @periodFromDate date = convert(date, @PeriodFrom);
      declare @periodToDate date = convert(date, @PeriodTo);
      declare @today date = convert(date, getdate());
      declare @snapshotOn date = case when @today > @periodToDate then @periodToDate else @today end;

      -- записи одного прибора идут по (Start, Id): из двух с одной датой начала действует поздняя.
      -- Действует последняя запись, начатая до даты, и только потом спрашивается, годится ли она:
      -- непригодный результат и отзыв фондом гасят прежнее свидетельство, как в equipment_form_at
      with checks as (
          select x.Id, x.GaugeId, x.[Start], x.Expired, x.Checker,
                 case when x.IsSuitable = 1 and isnull(x.IsRevoked, 0) = 0 then 1 else 0 end as IsValid
            from dbo.gauges_checks_vw x
      ),
      latest as (
          -- последняя запись прибора, начатая до начала периода
          select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.IsValid
            from checks c
           where c.[Start] < @periodFromDate
             and not exists (select 1 from checks n
                              where n.GaugeId = c.GaugeId
                                and (n.[Start] > c.[Start] or (n.[Start] = c.[Start] and n.Id > c.Id))
                                and n.[Start] < @periodFromDate)
      ),
      planned as (
          -- действовала к началу периода, и срок её кончается в периоде; если прибор поверили
          -- заново уже в периоде, строка остаётся, а новая поверка идёт в факт
          select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start] as AfterStart, l.Id as AfterId
            from latest l
           where l.IsValid = 1
             and convert(date, l.Expired) between @periodFromDate and @periodToDate
          union all
          -- начата уже в периоде и в нём же кончается: интервал короче периода
          select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.[Start], c.Id
            from checks c
           where c.IsValid = 1
             and c.[Start] >= @periodFromDate
             and convert(date, c.Expired) between @periodFromDate and @periodToDate
          union all
          -- просрочена к началу периода: последняя поверка до периода кончилась раньше него
          select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start], l.Id
            from latest l
           where l.IsValid = 1
             and convert(date, l.Expired) < @periodFromDate
          union all
          -- к началу периода действующей поверки нет: последняя запись непригодна или отозвана;
          -- либо записей до периода нет вовсе, а прибор уже числился в регистре (gauge_states_at
          -- отдаёт строку на каждый прибор, поэтому смотрим на запись) или так и не поверен.
          -- Факт ищется после последней записи, а не с начала истории: старая годная поверка,
          -- погашенная непригодной, фактом нового цикла не является
          select null, g.Id, null, null, null, l.[Start], l.Id
            from dbo.gauges g
                 left outer join latest l on l.GaugeId = g.Id
           where l.IsValid = 0
              or (l.Id is null
                  and (exists (select 1 from dbo.gauge_states_at(@periodFromDate) s0
                                where s0.GaugeId = g.Id and s0.StateRecordId is not null)
                       or not exists (select 1 from checks n where n.GaugeId = g.Id and n.IsValid = 1)))
      )
      select t.[Name] as TypeName,
             t.SoftwareName,
             g.SoftwareVersion,
             g.FactoryNo,
             g.InvNo,
             t.GrsiNo,
             r.RangesText,
             t.AccuracyClass,
             r.ErrorLimitsText,
             t.TechnicalCharacteristics,
             t.CheckIntervalMonths,
             p.[Start] as CheckStart,
             p.Expired as CheckExpired,
             p.Checker as CheckChecker,
             f.[Start] as CheckDone
        from dbo.gauges g
             inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
             inner join dbo.gauge_states_at(@snapshotOn) s on s.GaugeId = g.Id
             left outer join dbo.gauge_state_kinds sk on sk.Id = s.StateKindId
             inner join planned p on p.GaugeId = g.Id
             outer apply dbo.gauge_type_ranges_text(t.Id) r
             outer apply (select top (1) n.[Start]
                            from checks n
                           where n.GaugeId = g.Id
                             and n.IsValid = 1
                             and (p.AfterStart is null or n.[Start] > p.AfterStart
                                  or (n.[Start] = p.AfterStart and n.Id > p.AfterId))
                           order by n.[Start], n.Id) f
       where s.LaboratoryAddressId = @LaboratoryAddressId
         and g.HasChecks = 1
         and isnull(sk.IsRetired, 0) = 0
         and t.GaugeType = 1
         and t.ControlType = 1
       order by case when p.Expired is null then 0 else 1 end, p.Expired, g.InvNo, t.[Name]
    """)]
public class GaugeAttestationScheduleReportModel : GaugeScheduleReportModel;

/// <summary>
/// Общие поля графиков. Дата контроля — начало свидетельства, плановая дата — срок его
/// действия, фактическая — следующая годная запись. Снимок оснащённости берётся
/// на сегодня, но не позже конца периода.
/// </summary>
public abstract class GaugeScheduleReportModel
{
    /// <summary>
    /// Общая выборка графиков без отбора по виду прибора и без сортировки.
    /// Периоды — чистые даты, оба дня входят в период.
    /// </summary>
    public const string Query = """
    declare @periodFromDate date = convert(date, @PeriodFrom);
          declare @periodToDate date = convert(date, @PeriodTo);
          declare @today date = convert(date, getdate());
          declare @snapshotOn date = case when @today > @periodToDate then @periodToDate else @today end;

          -- записи одного прибора идут по (Start, Id): из двух с одной датой начала действует поздняя.
          -- Действует последняя запись, начатая до даты, и только потом спрашивается, годится ли она:
          -- непригодный результат и отзыв фондом гасят прежнее свидетельство, как в equipment_form_at
          with checks as (
              select x.Id, x.GaugeId, x.[Start], x.Expired, x.Checker,
                     case when x.IsSuitable = 1 and isnull(x.IsRevoked, 0) = 0 then 1 else 0 end as IsValid
                from dbo.gauges_checks_vw x
          ),
          latest as (
              -- последняя запись прибора, начатая до начала периода
              select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.IsValid
                from checks c
               where c.[Start] < @periodFromDate
                 and not exists (select 1 from checks n
                                  where n.GaugeId = c.GaugeId
                                    and (n.[Start] > c.[Start] or (n.[Start] = c.[Start] and n.Id > c.Id))
                                    and n.[Start] < @periodFromDate)
          ),
          planned as (
              -- действовала к началу периода, и срок её кончается в периоде; если прибор поверили
              -- заново уже в периоде, строка остаётся, а новая поверка идёт в факт
              select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start] as AfterStart, l.Id as AfterId
                from latest l
               where l.IsValid = 1
                 and convert(date, l.Expired) between @periodFromDate and @periodToDate
              union all
              -- начата уже в периоде и в нём же кончается: интервал короче периода
              select c.Id, c.GaugeId, c.[Start], c.Expired, c.Checker, c.[Start], c.Id
                from checks c
               where c.IsValid = 1
                 and c.[Start] >= @periodFromDate
                 and convert(date, c.Expired) between @periodFromDate and @periodToDate
              union all
              -- просрочена к началу периода: последняя поверка до периода кончилась раньше него
              select l.Id, l.GaugeId, l.[Start], l.Expired, l.Checker, l.[Start], l.Id
                from latest l
               where l.IsValid = 1
                 and convert(date, l.Expired) < @periodFromDate
              union all
              -- к началу периода действующей поверки нет: последняя запись непригодна или отозвана;
              -- либо записей до периода нет вовсе, а прибор уже числился в регистре (gauge_states_at
              -- отдаёт строку на каждый прибор, поэтому смотрим на запись) или так и не поверен.
              -- Факт ищется после последней записи, а не с начала истории: старая годная поверка,
              -- погашенная непригодной, фактом нового цикла не является
              select null, g.Id, null, null, null, l.[Start], l.Id
                from dbo.gauges g
                     left outer join latest l on l.GaugeId = g.Id
               where l.IsValid = 0
                  or (l.Id is null
                      and (exists (select 1 from dbo.gauge_states_at(@periodFromDate) s0
                                    where s0.GaugeId = g.Id and s0.StateRecordId is not null)
                           or not exists (select 1 from checks n where n.GaugeId = g.Id and n.IsValid = 1)))
          )
          select t.[Name] as TypeName,
                 t.SoftwareName,
                 g.SoftwareVersion,
                 g.FactoryNo,
                 g.InvNo,
                 t.GrsiNo,
                 r.RangesText,
                 t.AccuracyClass,
                 r.ErrorLimitsText,
                 t.TechnicalCharacteristics,
                 t.CheckIntervalMonths,
                 p.[Start] as CheckStart,
                 p.Expired as CheckExpired,
                 p.Checker as CheckChecker,
                 f.[Start] as CheckDone
            from dbo.gauges g
                 inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
                 inner join dbo.gauge_states_at(@snapshotOn) s on s.GaugeId = g.Id
                 left outer join dbo.gauge_state_kinds sk on sk.Id = s.StateKindId
                 inner join planned p on p.GaugeId = g.Id
                 outer apply dbo.gauge_type_ranges_text(t.Id) r
                 outer apply (select top (1) n.[Start]
                                from checks n
                               where n.GaugeId = g.Id
                                 and n.IsValid = 1
                                 and (p.AfterStart is null or n.[Start] > p.AfterStart
                                      or (n.[Start] = p.AfterStart and n.Id > p.AfterId))
                               order by n.[Start], n.Id) f
           where s.LaboratoryAddressId = @LaboratoryAddressId
             and g.HasChecks = 1
             and isnull(sk.IsRetired, 0) = 0
    """;

    /// <summary>
    /// Строки без плановой даты идут первыми, затем по плановой дате.
    /// </summary>
    public const string OrderBy = """

           order by case when p.Expired is null then 0 else 1 end, p.Expired, g.InvNo, t.[Name]
    """;

    /// <summary>
    /// Each row joins a gauge to its type and to its state on the snapshot date, which is today but
    /// never later than the period end. With a period of days 1 to 90, a run on day 45 uses day 45
    /// and a run on day 130 uses day 90. Inner joins drop gauges that have no type or no state row
    /// on that date. Through isnull, a state with no kind counts as not retired. The laboratory
    /// address filter reads the state row, not the gauge. TypeName is also the last sort key.
    /// </summary>
    [Display(Name = "Наименование")]
    public string? TypeName { get; set; }
    /// <summary>
    /// SoftwareName, like the other type-level columns, comes from the gauge type, so every gauge
    /// of one type shows the same value.
    /// </summary>
    [Display(Name = "Программное обеспечение")]
    public string? SoftwareName { get; set; }
    /// <summary>
    /// SoftwareVersion is read from the gauge itself, not its type, as are FactoryNo and InvNo.
    /// </summary>
    [Display(Name = "Версия ПО")]
    public string? SoftwareVersion { get; set; }
    [Display(Name = "Заводской номер")]
    public string? FactoryNo { get; set; }
    /// <summary>
    /// After the null-first key and the planned date, InvNo orders rows that share a planned date;
    /// TypeName then breaks any remaining tie.
    /// </summary>
    [Display(Name = "Инвентарный номер")]
    public string? InvNo { get; set; }
    [Display(Name = "Номер в Госреестре")]
    public string? GrsiNo { get; set; }
    /// <summary>
    /// RangesText and ErrorLimitsText come from an outer apply over gauge_type_ranges_text. A type
    /// without a row there still yields the gauge row, with both columns null.
    /// </summary>
    [Display(Name = "Диапазон измерений")]
    public string? RangesText { get; set; }
    [Display(Name = "Класс точности")]
    public string? AccuracyClass { get; set; }
    [Display(Name = "Пределы погрешности")]
    public string? ErrorLimitsText { get; set; }
    [Display(Name = "Технические характеристики")]
    public string? TechnicalCharacteristics { get; set; }
    /// <summary>
    /// The interval is only displayed. Planned dates are the stored Expired values of check
    /// records, not Start plus this number of months.
    /// </summary>
    [Display(Name = "Интервал, мес.")]
    public int? CheckIntervalMonths { get; set; }
    /// <summary>
    /// The control date is the Start of the record a planned branch chose. The latest CTE picks,
    /// per gauge, the record begun before the period that has no later one by (Start, Id), so two
    /// records both begun on the same day resolve to the higher Id. Start is compared with the date
    /// without conversion, so a record begun at any time on the first period day counts as inside
    /// the period. Branches one and three use the latest record and branch two a valid record begun
    /// inside the period. Branch four nulls Start, Expired and Checker.
    /// </summary>
    [Display(Name = "Дата контроля"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CheckStart { get; set; }
    /// <summary>
    /// The planned date is the chosen record's Expired, cut to a date, so both period ends count.
    /// Take a period of days 1 to 90 and a valid latest record. If it expires on day 40, branch one
    /// fires. If it expires on day 95, none of branches one, three or four fires. If it expires
    /// before day 1, branch three marks it overdue. A valid record begun on day 20 and expiring on
    /// day 80 also adds a branch-two row, so one gauge can appear twice. A valid latest record with
    /// a null Expired matches neither branch one nor branch three. Null planned dates sort first.
    /// </summary>
    [Display(Name = "Плановая дата"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CheckExpired { get; set; }
    /// <summary>
    /// Checker comes from the same record as the control date and is null in branch four. That
    /// branch fires in two cases. In the first, the latest record before the period is invalid. In
    /// the second, there is no such record and the gauge either has a state record on the first
    /// period day or has no valid check at all. A gauge that has no earlier records, no state
    /// record then, and a valid check begun inside the period gets no branch-four row.
    /// </summary>
    [Display(Name = "Кто проводил")]
    public string? CheckChecker { get; set; }
    /// <summary>
    /// The actual date is the Start of the first valid record after the planned row's (AfterStart,
    /// AfterId) in (Start, Id) order. It has no upper bound, so a check done after the period end
    /// still fills it. Branches one to three pass the chosen record itself, so a later valid record
    /// becomes the fact. Branch four passes the invalid latest record, so older valid checks are
    /// skipped. With no latest record, AfterStart is null and the gauge's first valid check in its
    /// whole history is taken. The value is null when no such record exists.
    /// </summary>
    [Display(Name = "Фактическая дата"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CheckDone { get; set; }

    /// <summary>
    /// Copies each of the fifteen columns into the report library's item unchanged, with nulls
    /// passed through. A column added to this model reaches the item only if it is also assigned
    /// here.
    /// </summary>
    public ReportLib.GaugeCheckScheduleTags.Item ToItem() => new()
    {
        TypeName = TypeName, SoftwareName = SoftwareName, SoftwareVersion = SoftwareVersion,
        FactoryNo = FactoryNo, InvNo = InvNo, GrsiNo = GrsiNo,
        RangesText = RangesText, AccuracyClass = AccuracyClass, ErrorLimitsText = ErrorLimitsText,
        TechnicalCharacteristics = TechnicalCharacteristics, CheckIntervalMonths = CheckIntervalMonths,
        CheckStart = CheckStart, CheckExpired = CheckExpired, CheckChecker = CheckChecker, CheckDone = CheckDone,
    };
}
