using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class LiteModelUtils
	{
		public static string GetSignaturePart(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool HasGenericNameSeparator(string name)
		{
			throw new NotImplementedException();
		}
		public static bool NamesMatch(string name1, string name2, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			throw new NotImplementedException();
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
