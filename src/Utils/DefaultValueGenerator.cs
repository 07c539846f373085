using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	public static class DefaultValueGenerator
	{
		/// <summary>
		/// Structs (the primitive types among them) and enumerations.
		/// </summary>
		public static bool IsValueType(ITypeElement type)
		{
			return type != null && (type.ElementType == LanguageElementType.Struct || type.ElementType == LanguageElementType.Enum);
		}
	}
}
