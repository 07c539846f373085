using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class ElementFilters
	{
		public static IElementCollectionFilter Property { get { throw new NotImplementedException(); } }
		public static IElementCollectionFilter Method { get { throw new NotImplementedException(); } }
		public static IElementCollectionFilter Type { get { throw new NotImplementedException(); } }
		public static bool IsMember(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsType(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsTypeOrNamespace(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsLocal(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsConstructor(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsExternMember(IElement element)
		{
			throw new NotImplementedException();
		}
	}
	public static class ElementCollector
	{
		public static IElementCollection CollectElements(IElementCollection elements, IElementFilter filter)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection Filter(IMemberElementCollection members, IElementFilter filter)
		{
			throw new NotImplementedException();
		}
	}
}
