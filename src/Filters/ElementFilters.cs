using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class ElementFilters
	{
		static readonly IElementCollectionFilter _Property = new PredicateElementFilter(element => element is IPropertyElement);
		static readonly IElementCollectionFilter _Method = new PredicateElementFilter(element => element is IMethodElement);
		static readonly IElementCollectionFilter _Type = new PredicateElementFilter(IsType);

		public static IElementCollectionFilter Property { get { return _Property; } }
		public static IElementCollectionFilter Method { get { return _Method; } }
		public static IElementCollectionFilter Type { get { return _Type; } }
		/// <summary>
		/// A declared member (types included), but not a local or a parameter.
		/// </summary>
		public static bool IsMember(IElement element)
		{
			return element is IMemberElement && !IsLocal(element);
		}
		public static bool IsType(IElement element)
		{
			return LiteModelUtils.IsTypeDeclaration(element);
		}
		public static bool IsTypeOrNamespace(IElement element)
		{
			return IsType(element) || LiteModelUtils.IsNamespace(element);
		}
		/// <summary>
		/// A parameter, or a variable declared inside a method, statement or expression rather than
		/// in a type, namespace or file.
		/// </summary>
		public static bool IsLocal(IElement element)
		{
			if (element is IParameterElement)
				return true;
			IElement parent = element is IBaseVariable ? element.Parent : null;
			return parent is IMethodElement || parent is IStatement || parent is IExpression;
		}
		public static bool IsConstructor(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsConstructor;
		}
		/// <summary>
		/// A member declared inside a C++ extern block (extern "C" { ... }).
		/// </summary>
		public static bool IsExternMember(IElement element)
		{
			return element is IMemberElement && element.Parent != null && element.Parent.ElementType == LanguageElementType.ExternDirective;
		}
	}
	public static class ElementCollector
	{
		public static IElementCollection CollectElements(IElementCollection elements, IElementFilter filter)
		{
			return Filter(elements, filter);
		}
		/// <summary>
		/// The members that the filter accepts; empty for no members.
		/// </summary>
		public static IElementCollection Filter(IMemberElementCollection members, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (members == null)
				return result;
			foreach (IElement member in members)
				if (filter.Apply(member))
					result.Add(member);
			return result;
		}
	}
}
