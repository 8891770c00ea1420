/*
 * Extends base CRUD for document models with commit and rollback by document id.
 */
using ExpertModels;
using System.Threading.Tasks;

namespace Expert.Services.Interfaces
{
    public interface IBaseDocCrudService<T> : IBaseCrudService<T> where T : BaseDocModel
    {
        Task<int> CommitAsync(int id);

        Task<bool> RollbackAsync(int id);
    }
}
