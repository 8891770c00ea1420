/*
 * Permitted ids are the current user's own laboratory ids; Администратор and Руководитель users
 * get null, which BasePolicy treats as unrestricted.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Expert.Utils;
using ExpertModels;

namespace Expert.Policies
{
    public class LaboratoryPolicy<T> : BasePolicy<T> where T : BaseModel
	{
		protected override async Task<HashSet<int>?> GetPermittedId(IDbTransaction? transaction)
		{
			if (Program.CurrentUser.HasRight(new HashSet<UserType> { UserType.Администратор, UserType.Руководитель }))
				return null;

			await Task.Delay(1);
			return Program.CurrentUser.Laboratories;
		}
	}
}
