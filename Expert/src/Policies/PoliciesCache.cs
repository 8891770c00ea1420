/*
 * Static map from a type to a stored policy object; Get returns null for unknown types and Set
 * overwrites existing entries.
 */
using System;
using System.Collections.Generic;

namespace Expert.Policies
{
	internal static class PoliciesCache
	{
		private static readonly Dictionary<Type, object> Cache = new Dictionary<Type, object>();

		public static object Get(Type t)
		{
			if (Cache.ContainsKey(t))
				return Cache[t];

			return null;
		}

		public static void Set(Type t, object obj)
		{
			if (!Cache.TryAdd(t, obj))
				Cache[t] = obj;
		}
	}
}
