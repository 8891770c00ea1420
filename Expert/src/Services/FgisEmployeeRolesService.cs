/*
 * Checks an FGIS employee role before insert or update, so that a role tied to a staff member
 * links an existing FGIS employee and an existing staff record from the same laboratory. The check
 * runs first and throws on failure, so the base write happens only after it passes.
 */
using System.Data;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;

namespace Expert.Services;

public class FgisEmployeeRolesService : BaseCrudService<FgisEmployeeRoleModel>, IBaseCrudService<FgisEmployeeRoleModel>
{
    private async Task CheckAsync(FgisEmployeeRoleModel payload)
    {
        // A role with no StaffId skips every check, including whether its FGIS employee exists.
        if (payload?.StaffId is null)
            return;

        var fgisEmp = await UiExts.GetCrudService<FgisEmployeeModel>().GetAsync(payload.FgisEmployeeId);
        if (fgisEmp is null)
            throw new Exception($"Не найден сотрудник ФГИС #{payload.FgisEmployeeId}");

        var staff = await UiExts.GetCrudService<StaffModel>().GetAsync(payload.StaffId.Value);
        if (staff is null)
            throw new Exception($"Не найден сотрудник #{payload.StaffId.Value}");

        // Throws when the staff member's LaboratoryId differs from the FGIS employee's.
        if (staff.LaboratoryId != fgisEmp.LaboratoryId)
            throw new Exception($"Сотрудники из разных лабораторий");
    }

    public override async Task<int> InsertAsync(FgisEmployeeRoleModel payload, IDbTransaction? transaction = null)
    {
        await CheckAsync(payload);
        return await base.InsertAsync(payload, transaction);
    }
    public override async Task<bool> UpdateAsync(FgisEmployeeRoleModel payload, IDbTransaction? transaction = null)
    {
        await CheckAsync(payload);
        return await base.UpdateAsync(payload, transaction);
    }
}
