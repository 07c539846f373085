using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	public static class DefaultValueGenerator
	{
		public static bool IsValueType(ITypeElement type)
		{
			throw new NotImplementedException();
		}
	}
}
