/*
 * Lists the metrology print form kinds, with display names shown to users. The three numbered
 * forms take the implicit values 0, 1 and 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Expert.Reports.QueryReports.MetrologyPrintForms;

public enum MetrologyPrintKind
{
    [Display(Name = "Форма 2. Средства измерений")]
    Форма2,

    [Display(Name = "Форма 3. Испытательное оборудование")]
    Форма3,

    [Display(Name = "Форма 4. Вспомогательное оборудование")]
    Форма4,

    /// <summary>
    /// The schedules have explicit values 10, 11 and 12, which leaves a gap after the forms.
    /// </summary>
    [Display(Name = "График поверок")]
    ГрафикПоверок = 10,

    [Display(Name = "График аттестации")]
    ГрафикАттестации = 11,

    [Display(Name = "График технического обслуживания")]
    ГрафикТО = 12
}
