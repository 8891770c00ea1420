/*
 * Stores per-user default values, stamping the current user's id on every insert and update before
 * passing the record to the base CRUD service.
 */
using System.Threading.Tasks;
using System.Data;
using ExpertModels;
using Expert.Services.Interfaces;
using Expert.Utils;
using System.ComponentModel.DataAnnotations;

namespace Expert.Services
{
    /// <summary>
    /// Сервис по операциям в справочнике "Умолчания пользователей"
    /// </summary>
    public class UsersDefaultValuesService : BaseCrudService<UsersDefaultValueModel>, IBaseCrudService<UsersDefaultValueModel>
    {
        public override Task<int> InsertAsync(UsersDefaultValueModel? payload, IDbTransaction transaction = null)
        {
            // Any UserId set by the caller is overwritten, so a record cannot be saved for another
            // user. This requires Program.CurrentUser to be set.
            if (payload != null)
                payload.UserId = Program.CurrentUser.Id;
            return base.InsertAsync(payload, transaction);
        }

        public override Task<bool> UpdateAsync(UsersDefaultValueModel? payload, IDbTransaction transaction = null)
        {
            // The same overwrite applies on update, so updating a record moves it to the current
            // user.
            if (payload != null)
                payload.UserId = Program.CurrentUser.Id;
            return base.UpdateAsync(payload, transaction);
        }
    }
}
