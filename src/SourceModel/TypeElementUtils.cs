using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Ancestry questions that type elements answer through a resolver.
	/// </summary>
	static class TypeElementUtils
	{
		public static bool DescendsFrom(ITypeElement type, ITypeElement ancestor)
		{
			if (type == null || ancestor == null)
				return false;
			foreach (ITypeElement baseType in new SourceTreeResolver().ResolveAllBaseTypes(type))
				if (baseType == ancestor || baseType.FullName == ancestor.FullName)
					return true;
			return false;
		}

		/// <summary>
		/// True when the type or one of its ancestors has the full name.
		/// </summary>
		public static bool Is(ITypeElement type, string fullTypeName)
		{
			if (type == null)
				return false;
			if (type.FullName == fullTypeName)
				return true;
			foreach (ITypeElement baseType in new SourceTreeResolver().ResolveAllBaseTypes(type))
				if (baseType.FullName == fullTypeName)
					return true;
			return false;
		}
	}
}
