using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Common
{
	public static class HashtableUtils
	{
		/// <summary>
		/// A table whose string keys compare by the case rule given.
		/// </summary>
		public static Hashtable CreateHashtable(bool caseSensitive)
		{
			if (caseSensitive)
				return new Hashtable();
			return new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// Objects by string key, found with or without the case of the key.
	/// </summary>
	public class HybridObjectStorage
	{
		Dictionary<string, object> _Exact = new Dictionary<string, object>(StringComparer.Ordinal);
		Dictionary<string, object> _IgnoreCase = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public bool Contains(string key, bool ignoreCase)
		{
			return ignoreCase ? _IgnoreCase.ContainsKey(key) : _Exact.ContainsKey(key);
		}

		public object Get(string key, bool ignoreCase)
		{
			object value;
			if ((ignoreCase ? _IgnoreCase : _Exact).TryGetValue(key, out value))
				return value;
			return null;
		}

		public void Add(string key, object value)
		{
			_Exact[key] = value;
			if (!_IgnoreCase.ContainsKey(key))
				_IgnoreCase.Add(key, value);
		}

		/// <summary>
		/// Stores the value for one case rule only, found again only under that rule.
		/// </summary>
		public void Add(string key, object value, bool ignoreCase)
		{
			(ignoreCase ? _IgnoreCase : _Exact)[key] = value;
		}
	}
}
