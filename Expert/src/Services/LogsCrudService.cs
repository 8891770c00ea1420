/*
 * Service for log records that only appends. Inserts are written through Dommel's InsertAsync,
 * while update, delete and copy throw NotSupportedException.
 */
using Dapper;
using Dommel;
using ExpertModels;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Expert.Services
{
    /// <summary>
    /// Журнал — записи только добавляются; правка, удаление и копирование
    /// не поддерживаются
    /// </summary>
    public class LogsCrudService: BaseCrudService<LogModel>, Interfaces.ILogsCrudService
    {
        public override async Task<int> InsertAsync(LogModel payload, IDbTransaction transaction = null)
        {
            // Runs on the transaction's connection when one is given, otherwise on a connection
            // made here that the finally block disposes.
            var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                if (transaction?.Connection != null)
                    db = (SqlConnection)transaction.Connection;
                var ret = await db.InsertAsync(payload, transaction);
                // Dommel returns the new key as an object, and Convert.ToInt32 turns it into the
                // int that InsertAsync returns.
                return Convert.ToInt32(ret);
            }
            finally {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        public override Task<bool> UpdateAsync(LogModel payload, IDbTransaction transaction = null)
        {
            throw new NotSupportedException();
        }

        public override Task<bool> DeleteAsync(int id, IDbTransaction transaction = null)
        {
            throw new NotSupportedException();
        }

        public override Task<LogModel> GetCopyAsync(int id, IDbTransaction transaction = null)
        {
            throw new NotSupportedException();
        }
    }
}
