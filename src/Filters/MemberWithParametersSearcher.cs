using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class MemberWithParametersSearcher
	{
		public static IElementCollection FilterByContext(ISourceTreeResolver resolver, IExpression expression, IElementCollection members)
		{
			throw new NotImplementedException();
		}
		public static IElement FindDelegateInContext(ISourceTreeResolver resolver, IExpression expression)
		{
			throw new NotImplementedException();
		}
	}
}
