/*
 * Turns the rows of the attached SQL query into schedule items, one row for each link between a
 * gauge and a maintenance kind. The query reads gauge states as of the earlier of today and
 * PeriodTo, keeps only gauges at the requested laboratory address, and drops gauges whose state
 * kind is marked retired. ToItem copies each row into the item type that the maintenance schedule
 * report consumes.
 */
using System.ComponentModel.DataAnnotations;
using Expert.Controls.QueryReport.Attributes;
using Expert.Reports.Metrology;
using ExpertModels.Laboratory;

namespace Expert.Reports.QueryReports.MaintenanceSchedule;

/// <summary>
/// If PeriodTo is already past, states are taken as of that day, otherwise as of today. A missing
/// state kind counts as not retired. Rows are sorted by trimmed inventory number and then gauge id,
/// with kinds that have a positive period placed before those with a null or zero one.
/// </summary>
[ReportSqlQuery(@"declare @periodToDate date = convert(date, @PeriodTo);
      declare @today date = convert(date, getdate());
      declare @snapshotOn date = case when @today > @periodToDate then @periodToDate else @today end;

      select g.Id as GaugeId,
             t.GaugeType as Kind,
             t.[Name] as TypeName,
             g.FactoryNo,
             g.InvNo,
             gm.Note as [Procedure],
             k.[Name] as MaintenanceKindName,
             k.PeriodDays
        from dbo.gauges g
             inner join dbo.gauge_types t on t.Id = g.GaugeTypeId
             inner join dbo.gauge_states_at(@snapshotOn) s on s.GaugeId = g.Id
             left outer join dbo.gauge_state_kinds sk on sk.Id = s.StateKindId
             inner join dbo.gauge_maintenance_kinds gm on gm.GaugeId = g.Id
             inner join dbo.maintenance_kinds k on k.Id = gm.MaintenanceKindId
       where s.LaboratoryAddressId = @LaboratoryAddressId
         and isnull(sk.IsRetired, 0) = 0
       order by ltrim(rtrim(g.InvNo)), g.Id,
                case when isnull(k.PeriodDays, 0) > 0 then 0 else 1 end, k.PeriodDays, k.[Name], gm.Id")]
[Display(Name = "График технического обслуживания")]
public class MaintenanceScheduleReportModel
{
  [Display(Name = "Прибор #")]
  public int GaugeId { get; set; }

  [Display(Name = "Вид оборудования")]
  public GaugeKind? Kind { get; set; }

  [Display(Name = "Наименование")]
  public string TypeName { get; set; }

  [Display(Name = "Заводской номер")]
  public string FactoryNo { get; set; }

  [Display(Name = "Инвентарный номер")]
  public string InvNo { get; set; }

  [Display(Name = "Процедура обслуживания")]
  public string Procedure { get; set; }

  [Display(Name = "Вид ТО")]
  public string MaintenanceKindName { get; set; }

  /// <summary>
  /// Nullable because k.PeriodDays may be null; such kinds sort after every periodic one.
  /// </summary>
  [Display(Name = "Периодичность, дней")]
  public int? PeriodDays { get; set; }

  /// <summary>
  /// Copies every column one for one, except TypeName, which becomes Name.
  /// </summary>
  public MaintenanceScheduleReport.Item ToItem()
  {
    return new()
    {
      GaugeId = GaugeId,
      Kind = Kind,
      Name = TypeName,
      FactoryNo = FactoryNo,
      InvNo = InvNo,
      Procedure = Procedure,
      MaintenanceKindName = MaintenanceKindName,
      PeriodDays = PeriodDays
    };
  }
}
