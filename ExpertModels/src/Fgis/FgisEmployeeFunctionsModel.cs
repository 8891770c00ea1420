/*
 * Stores FGIS employee functions in fgis_employee_functions, using only the FGIS id and value
 * inherited from FgisBaseModel.
 */
namespace ExpertModels.Fgis;

[Display(Name = "ФГИС Функции сотрудников")]
[Table("fgis_employee_functions")]
[MenuPath("RefMenu|ФГИС|НСИ", 999, false, "Функции сотрудников",
        MenuFormType.List)]

public class FgisEmployeeFunctionsModel : FgisBaseModel
{
}
