using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using ReportLib;

namespace Expert.Reports.Metrology;

/// <summary>
/// Вид графика: какой бланк подкладывается и какие средства в него попадают. Одни принципы, два разных вида — поэтому это параметр, а не два почти одинаковых класса
/// </summary>
public sealed class GaugeScheduleKind
{
    #region Constructors

    /// <summary>
    /// Private so that the two static instances below are the only kinds that exist; compare them
    /// by reference.
    /// </summary>
    private GaugeScheduleKind(FileType blank, MetrologicalControlKind control, string of, string nothing, string title)
    { Blank = blank; Control = control; Of = of; Nothing = nothing; Title = title; }

    #endregion Constructors
    #region Properties

    public FileType Blank { get; }

    public MetrologicalControlKind Control { get; }

    /// <summary>
    /// Genitive phrase for messages about the schedule, e.g. "графика поверок".
    /// </summary>
    public string Of { get; }

    /// <summary>
    /// Phrase for the message shown when no equipment qualifies, in the genitive after a negation.
    /// </summary>
    public string Nothing { get; }

    public string Title { get; }

    #endregion Properties
    #region Static members

    /// <summary>
    /// Check schedules pair the check template with check-type control; the two must stay in step
    /// or the wrong equipment fills the wrong template.
    /// </summary>
    public static readonly GaugeScheduleKind Checks = new(FileType.БланкГрафикаПоверок, MetrologicalControlKind.Поверка,
        "графика поверок", "средств измерений с плановой датой поверки", "График поверки");

    public static readonly GaugeScheduleKind Attestations = new(FileType.БланкГрафикаАттестации,
        MetrologicalControlKind.Аттестация, "графика аттестации",
        "испытательного оборудования с плановой датой аттестации", "График аттестации");

    #endregion Static members
}
