/*
 * User role rights CRUD plus an argument-less PreFillAsync operation.
 */
using System.Threading.Tasks;
using ExpertModels;

namespace Expert.Services.Interfaces
{
    public interface IUserRoleRightsService : IBaseCrudService<UserRoleRightModel>
    {
        Task PreFillAsync();
    }
}
