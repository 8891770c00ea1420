/*
 * Condition document service. GetAptAsync looks up a condition by date and laboratory address id.
 */
using System.Threading.Tasks;
using ExpertModels;
using ExpertModels.Documents;

namespace Expert.Services.Interfaces
{
    public interface IDocConditionsCrudService : IBaseDocCrudService<DocConditionModel>
    {
        Task<DocConditionModel> GetAptAsync(DateTime dated, int laboratoryAddressId);
    }
}
