/*
 * Manages application users, where the database account side is handled by stored procedures and
 * the user row by the base CRUD service. Insert and update call the procedure first and then the
 * base method. Deletion is replaced by LockUnlockAsync. Each method uses the connection of the
 * supplied transaction when there is one; otherwise it opens its own connection and disposes of it
 * afterwards. Any user of administrator type is refused before any database call.
 */
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System;

namespace Expert.Services
{
    /// <summary>
    /// Сервис по операциям с пользователями
    /// </summary>
    public class UsersCrudService : BaseCrudService<UserModel>
    {
        /// <summary>
        /// Добавить пользователя
        /// Хеширование пользователя проходит в хранимке создания
        /// </summary>
        /// <exception cref="ValidationException"></exception>
        public override async Task<int> InsertAsync(UserModel payload, IDbTransaction transaction = null) 
        {
            // Checks run in order and stop at the first failure: administrator type first, then
            // the required password.
            if (payload.Type == UserType.Администратор)
                throw new ValidationException("Операции над пользователями с ролью Администратор запрещены");
            if (string.IsNullOrWhiteSpace(payload.Password))
                throw new ValidationException("Пароль - обязательное поле");

            // When no transaction is given, a fresh connection is created here and owned by this
            // method.
            var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
                db = (SqlConnection)transaction.Connection;

            try
            {
                // The account is created before the user row. The procedure's return value is not
                // checked.
                await db.ExecuteProcedureWithRetValAsync<int>("dbo.user_add", new
                {
                    login = payload.Login,
                    pass = payload.Password
                }, transaction);

                return await base.InsertAsync(payload, transaction);
            }
            finally
            {
                // Only a connection created by this method is disposed of; a connection that
                // belongs to the caller's transaction stays open.
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        public override async Task<bool> UpdateAsync(UserModel payload, IDbTransaction transaction = null) 
        {
            if (payload.Type == UserType.Администратор)
                throw new ValidationException("Операции над пользователями с ролью Администратор запрещены");

            var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
                db = (SqlConnection)transaction.Connection;

            try
            {
                // A blank password means the password is left unchanged and only the base update
                // runs.
                if (!string.IsNullOrWhiteSpace(payload.Password))
                {
                    // Операция смены пароля, отдельная процедура
                    var res = await db.ExecuteProcedureWithRetValAsync<int>("dbo.user_change_password", new { id = payload.Id, pass = payload.Password }, transaction);
                    // Any result other than 1 throws before the user row is updated.
                    if (res != 1) // 1 - успешная операция смены пароля
                        throw new Exception("Не удалось сменить пароль - обратитесь к администратору");
                }
                return await base.UpdateAsync(payload, transaction);
            }
            finally
            {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Always throws, so users can only be blocked or unblocked through LockUnlockAsync.
        /// </summary>
        public override Task<bool> DeleteAsync(int id, IDbTransaction transaction = null) => throw new System.NotSupportedException("Используйте функцию блокировки пользователя");

        /// <summary>
        /// Блокировка/разблокировка пользователя
        /// </summary>
        /// <param name="id">Ид</param>
        /// <param name="locked">true - блокировать, false - разблокировать</param> 
        /// <returns>true - успешная операция, 1 строка обновлено в таблице {nameof(UserModel)}</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ValidationException"></exception>
        public async Task<bool> LockUnlockAsync(int id, bool locked, IDbTransaction transaction = null) 
        {
            var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
                db = (SqlConnection)transaction.Connection;

            try
            {
                // проверка существующего пользователя, проверка допустимости для операции
                var user = await GetAsync(id, transaction);
                if (user is null)
                    throw new ArgumentException($"Пользователь с # {id} отсутствует в БД");
                if (user.Type == UserType.Администратор)
                    throw new ValidationException("Операции над пользователями с ролью Администратор");

                var res = await db.ExecuteProcedureWithRetValAsync<int>("dbo.user_disable", new {
                    id = user.Id, 
                    disable = locked?1:0, // 1 - disable, 0 - enable
                }, transaction);
                // Returns false, rather than throwing, when the procedure returns anything other
                // than 1.
                return res == 1;
            }
            finally
            {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Copying users is not supported and always throws.
        /// </summary>
        public override Task<UserModel?> GetCopyAsync(int id, IDbTransaction transaction = null) => throw new System.NotSupportedException();
    }
}
