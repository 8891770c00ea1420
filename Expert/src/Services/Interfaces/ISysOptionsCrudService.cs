/*
 * System options CRUD plus retrieval of the current options record.
 */
using System.Threading.Tasks;
using ExpertModels;

namespace Expert.Services.Interfaces
{
    public interface ISysOptionsCrudService : IBaseCrudService<SysOptionModel>
    {
        Task<SysOptionModel> GetCurrentAsync();
    }
}
