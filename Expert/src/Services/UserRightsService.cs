/*
 * Forbids adding or changing rights records whose UserType is administrator; every other record
 * goes to the base CRUD service unchanged.
 */
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Expert.Services
{
    /// <summary>
    /// Сервис по операциям над правами по пользователям
    /// </summary>
    public class UserRightsService : BaseCrudService<UserRightModel>
    {
        public override Task<int> InsertAsync(UserRightModel? payload, IDbTransaction transaction = null)
        {
            // Only this UserType is blocked. A null payload is passed on to the base method
            // without the check.
            if (payload != null && payload.UserType == UserType.Администратор)
                throw new Exception("Управлять правами администратора запрещено");
            return base.InsertAsync(payload, transaction);
        }

        public override Task<bool> UpdateAsync(UserRightModel? payload, IDbTransaction transaction = null)
        {
            if (payload != null && payload.UserType == UserType.Администратор)
                throw new Exception("Управлять правами администратора запрещено");
            // The same rule applies on update, so an existing record cannot be switched to the
            // administrator type.
            return base.UpdateAsync(payload, transaction);
        }
    }
}
