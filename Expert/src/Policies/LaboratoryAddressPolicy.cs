/*
 * Permitted ids are the laboratory address ids that belong to the current user's laboratories;
 * Администратор and Руководитель users get null, meaning no restriction, and users without
 * laboratories get an empty set.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Utils;
using ExpertModels;
using Microsoft.Data.SqlClient;

namespace Expert.Policies
{
	public class LaboratoryAddressPolicy<T> : BasePolicy<T> where T : BaseModel
	{
		protected override async Task<HashSet<int>?> GetPermittedId(IDbTransaction? transaction)
		{
			if (Program.CurrentUser.HasRight(new HashSet<UserType> { UserType.Администратор, UserType.Руководитель }))
				return null;

			if (Program.CurrentUser.Laboratories.Count == 0)
				return new HashSet<int>();

			var laboratoryIds = Program.CurrentUser.Laboratories;

			var db = new SqlConnection(Program.LocalSettings.ConnectionString);
			// Reusing the transaction's connection keeps the query inside it; the connection is
			// disposed only when none was borrowed.
			if (transaction?.Connection != null)
				db = (SqlConnection)transaction.Connection;

			try
			{
				var ids = await db.QueryAsync<int>("select distinct Id from laboratories_address where LaboratoryId in @laboratoryIds", new { laboratoryIds }, transaction: transaction);
				return ids.ToHashSet();
			}
			finally
			{
				if (transaction?.Connection == null)
					await db.DisposeAsync();
			}
		}
	}
}
