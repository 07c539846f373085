using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class LiteModelUtils
	{
		const char GenericNameSeparator = '`';

		/// <summary>
		/// The name with the count of its type parameters or type arguments, as List`1, or the plain
		/// name when there are none.
		/// </summary>
		public static string GetSignaturePart(IElement element)
		{
			if (element == null)
				return null;
			int count = 0;
			IGenericElement genericElement = element as IGenericElement;
			IGenericExpression genericExpression = element as IGenericExpression;
			if (genericElement != null && genericElement.IsGeneric && genericElement.TypeParameters != null)
				count = genericElement.TypeParameters.Count;
			else if (genericExpression != null && genericExpression.IsGeneric && genericExpression.TypeArguments != null)
				count = genericExpression.TypeArguments.Count;
			if (count == 0 || HasGenericNameSeparator(element.Name))
				return element.Name;
			return element.Name + GenericNameSeparator + count;
		}
		public static bool HasGenericNameSeparator(string name)
		{
			return name != null && name.IndexOf(GenericNameSeparator) >= 0;
		}
		public static bool NamesMatch(string name1, string name2, bool caseSensitive)
		{
			return String.Compare(name1, name2, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive)
		{
			return NamesMatch(element, name, caseSensitive, HasGenericNameSeparator(name));
		}
		/// <summary>
		/// With useTypeArguments the name is compared with the element's signature part (List`1),
		/// otherwise with its plain name.
		/// </summary>
		public static bool NamesMatch(IElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			if (element == null)
				return false;
			return NamesMatch(useTypeArguments ? GetSignaturePart(element) : element.Name, name, caseSensitive);
		}
		public static IElementCollection FindMembers(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			throw new NotImplementedException();
		}
		public static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool inherited)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection FindElements(IElementCollection elements, string name)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection FindElements(IElementCollection elements, string name, bool caseSensitive, bool useTypeArguments)
		{
			throw new NotImplementedException();
		}
		public static IElement FindElement(IElementCollection elements, string name, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection FindFields(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			throw new NotImplementedException();
		}
		public static ICollection GetMembers(ITypeElement type)
		{
			throw new NotImplementedException();
		}
		public static IElement FindTypeOrNamespace(IElement scope, string name, bool flag, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		public static IElement FindTypeOrNamespaceByLocation(ISourceFile file, string fullName, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		public static string GetGlobalNamespaceName(INamespaceReference reference)
		{
			throw new NotImplementedException();
		}
		public static IElement ReduceToCommonType(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IMemberElement first, IMemberElement second, bool flag)
		{
			throw new NotImplementedException();
		}
		public static bool IsTypeDeclaration(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsNamespace(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsCaseSensitive(IElement element)
		{
			throw new NotImplementedException();
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type)
		{
			throw new NotImplementedException();
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer, bool byReference)
		{
			throw new NotImplementedException();
		}
		public static IElement CreateArrayType(ITypeElement elementType, int rank)
		{
			throw new NotImplementedException();
		}
		public static ITypeReferenceExpression GetElementType(IElement element)
		{
			throw new NotImplementedException();
		}
		public static string GetSimpleElementTypeName(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool HasGenericOuterClasses(ITypeReferenceExpression typeRef)
		{
			throw new NotImplementedException();
		}
		public static bool SignatureContainsTypeArguments(string signature)
		{
			throw new NotImplementedException();
		}
		public static string GetSignatureWithTypeArguments(ITypeReferenceExpression typeRef)
		{
			throw new NotImplementedException();
		}
		public static IResolvingCache GetResolvingCache()
		{
			throw new NotImplementedException();
		}
	}
}
