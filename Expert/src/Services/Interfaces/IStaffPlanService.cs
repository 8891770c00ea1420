/*
 * Staff plan CRUD plus a lookup of staff plan names filtered by laboratory, laboratory address,
 * date, claim type and configuration type id.
 */
using System;
using System.Threading.Tasks;
using Expert.Models;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;

namespace Expert.Services.Interfaces
{
    public interface IStaffPlanService : IBaseCrudService<StaffPlanModel>
    {
        Task<List<StaffPlanNames>> GetStaffPlanNamesAsync(int laboratoryId, int laboratoryAddressId, DateTime dated, ClaimType claimType, int configTypeId);
    }
}
