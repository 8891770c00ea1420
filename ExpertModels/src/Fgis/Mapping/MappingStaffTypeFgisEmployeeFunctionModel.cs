/*
 * Defines one row of map_staff_type_fgis_functions, pairing a StaffPlanType enum value with an
 * FGIS employee function id and its Computed display name. The setters follow the same
 * change-check pattern, calling OnChanged only when the stored value actually differs.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Fgis.Mapping;

[Display(Name = "Типы подписи и ФГИС функции")]
[Table("map_staff_type_fgis_functions")]
[UseView]
[MenuPath("RefMenu|ФГИС", 999,
    Caption = "Типы подписи и ФГИС функции")]
public class MappingStaffTypeFgisEmployeeFunctionModel : BaseModel
{
    #region StaffPlanType

    /// <summary>
    /// EnumDataType rejects integers cast to StaffPlanType that match no declared member.
    /// [Required] cannot fail on a non-nullable enum.
    /// </summary>
    [Display(Name = "Тип подписи")]
    [Required]
    [EnumDataType(typeof(StaffPlanType))]
    public StaffPlanType StaffType { get => stampType; set { if (stampType == value) { return; } stampType = value; OnChanged(nameof(StaffType)); } }
    StaffPlanType stampType;

    #endregion

    #region FgisEmployeeFunction

    /// <summary>
    /// A non-nullable int, so [Required] accepts 0. Its partner FgisEmployeeFunctionName is
    /// Computed and is never saved back.
    /// </summary>
    [Display(Name = "ФГИС Функция #")]
    [Required]
    [Source(typeof(FgisEmployeeFunctionsModel), nameof(FgisEmployeeFunctionsModel.Id), nameof(FgisEmployeeFunctionsModel.Name))]
    [ColumnInvisible]
    public int FgisEmployeeFunctionId { get => employeeFunctionId; set { if (employeeFunctionId == value) { return; } employeeFunctionId = value; OnChanged(nameof(FgisEmployeeFunctionId)); } }
    int employeeFunctionId;

    [Display(Name = "ФГИС Функция")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? FgisEmployeeFunctionName { get => employeeFunctionName; set { if (string.Equals(employeeFunctionName, value, StringComparison.Ordinal)) { return; } employeeFunctionName = value; OnChanged(nameof(FgisEmployeeFunctionName)); } }
    string? employeeFunctionName;

    #endregion
}
