/*
 * Lists the three equipment forms, each with a display label; the report form casts these values
 * (0, 1, 2) directly to GaugeKind.
 */
using System.ComponentModel.DataAnnotations;

namespace Expert.Reports.QueryReports.EquipmentForms;

public enum EquipmentFormKind
{
    [Display(Name = "Форма 2. Средства измерений")]
    Форма2,
    [Display(Name = "Форма 3. Испытательное оборудование")]
    Форма3,
    [Display(Name = "Форма 4. Вспомогательное оборудование")]
    Форма4
}
