/*
 * Row-level access filter for models of type T: the Policy attribute on T names a property holding
 * an integer id, and an item passes only when that id is in the set a subclass returns from
 * GetPermittedId. A missing attribute or a null permitted set both mean unrestricted access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using ExpertModels;
using ExpertModels.Attributes;
using Expert.Utils;

namespace Expert.Policies
{
	public abstract class BasePolicy<T> where T : BaseModel
	{
		private readonly string _propertyName;

		protected BasePolicy()
		{
			var p = typeof(T).GetCustomAttribute<PolicyAttribute>();
			_propertyName = p?.PropertyName;
		}

		protected abstract Task<HashSet<int>?> GetPermittedId(IDbTransaction? transaction);

		private int? GetPropertyValue(T payload)
		{
			var pv = payload.GetValue(_propertyName)?.ToString();
			if (pv == null)
				return null;

			return Convert.ToInt32(pv);
		}

		public async Task<bool> HasAccessAsync(T payload, IDbTransaction? transaction = null)
		{
			if (string.IsNullOrWhiteSpace(_propertyName))
				return true;

			var permittedIds = await GetPermittedId(transaction);

			if (permittedIds == null)
				return true;

			var pv = GetPropertyValue(payload);

			// A null property value denies access; for example, id 7 passes with the set {3, 7}
			// but fails with an empty set.
			return pv.HasValue && permittedIds.Contains(pv.Value);
		}

		public async Task<T?> ClearAsync(T item, IDbTransaction? transaction = null)
		{
			return await HasAccessAsync(item, transaction) ? item : null;
		}

		public async Task ClearAsync(List<T> data, IDbTransaction? transaction = null)
		{
			if (string.IsNullOrWhiteSpace(_propertyName))
				return;

			var ids = await GetPermittedId(transaction);
			if (ids == null)
				return;

			// The list overload filters in place and asks for the permitted set once rather than
			// per item.
			data.RemoveAll(item => 
			{
				var pv = GetPropertyValue(item);
				return !pv.HasValue || !ids.Contains(pv.Value);
			});
		}
	}
}
