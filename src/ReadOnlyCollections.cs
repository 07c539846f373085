/*
 * Collection subclasses whose mutating overrides do nothing, so writes are dropped silently
 * instead of throwing. Each class has a shared empty instance created on first use.
 */
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser {
	public class ReadOnlyHashtable : Hashtable {
		static ReadOnlyHashtable _Empty;
		public override void Add(object key, object value) { }
		public override void Clear() { }
		public override void Remove(object key) { }

		/// <summary>
		/// Reads pass through to the base table, and assignments are discarded.
		/// </summary>
		public override object this[object key] {
			get {
				return base[key];
			}
			set { }
		}

		public static ReadOnlyHashtable Empty {
			get {
				if (_Empty == null)
					_Empty = new ReadOnlyHashtable();
				return _Empty;
			}
		}
	}

	public class ReadOnlyNameValueCollection : NameValueCollection {
		static ReadOnlyNameValueCollection _Empty;

		public override void Add(string name, string value) { }
		public override void Remove(string name) { }
		public override void Set(string name, string value) { }

		public static ReadOnlyNameValueCollection Empty {
			get {
				if (_Empty == null)
					_Empty = new ReadOnlyNameValueCollection();
				return _Empty;
			}
		}
	}

	class ReadOnlySortedList : System.Collections.SortedList {
		static ReadOnlySortedList _Empty;

		public override void Add(object key, object value) { }
		public override void Clear() { }
		public override void Remove(object key) { }
		public override void RemoveAt(int index) { }
		public override void SetByIndex(int index, object value) { }
		/// <summary>
		/// Among these classes, only the sorted list reports IsReadOnly as true.
		/// </summary>
		public override bool IsReadOnly { get { return true; } }

		public override object this[object key] {
			get {
				return base[key];
			}
			set { }
		}

		public static ReadOnlySortedList Empty {
			get {
				if (_Empty == null)
					_Empty = new ReadOnlySortedList();
				return _Empty;
			}
		}
	}

	/// <summary>
	/// Overrides no members, so Add and Remove still change this collection; only the shared Empty
	/// instance is added.
	/// </summary>
	public class ReadOnlyStringCollection : StringCollection {
		static ReadOnlyStringCollection _Empty;

		public static ReadOnlyStringCollection Empty {
			get {
				if (_Empty == null)
					_Empty = new ReadOnlyStringCollection();
				return _Empty;
			}
		}
	}
}
