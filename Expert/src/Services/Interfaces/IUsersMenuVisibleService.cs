/*
 * Users' menu visibility CRUD plus an argument-less PreFillAsync operation.
 */
using System.Threading.Tasks;
using ExpertModels;

namespace Expert.Services.Interfaces
{
    public interface IUsersMenuVisibleService : IBaseCrudService<UsersMenuVisibleModel>
    {
        Task PreFillAsync();
    }
}
