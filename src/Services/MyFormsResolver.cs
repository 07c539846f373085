using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class MyFormsResolver
	{
		public static IElementCollection ResolveMyFormsProperty(ISourceTreeResolver resolver, IElement type, string name)
		{
			throw new NotImplementedException();
		}
	}
}
