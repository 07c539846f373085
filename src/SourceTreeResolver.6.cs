using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		IMemberElement GetBaseMember(ITypeElement type, IMemberElement target)
		{
			throw new NotImplementedException();
		}
		void ResolveAllBaseTypes(ArrayList result, Hashtable visited, ITypeElement type)
		{
			throw new NotImplementedException();
		}
		ITypeElement GetElementType(IElement element)
		{
			throw new NotImplementedException();
		}
		ITypeElement FindElementInCoreAssembly(string typeName, bool isCaseSensitive)
		{
			throw new NotImplementedException();
		}
		bool IsSystemObject(ITypeElement type)
		{
			throw new NotImplementedException();
		}
		ITypeElement[] GetBaseTypesFromCache(ITypeElement type)
		{
			throw new NotImplementedException();
		}
		void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes)
		{
			throw new NotImplementedException();
		}
		ITypeElement[] ResolveBaseTypesInternal(ITypeElement type)
		{
			throw new NotImplementedException();
		}
		IElement FindAncestorClassOrStruct(ITypeElement type, LiteTypeReferenceExpressionCollection ancestors)
		{
			throw new NotImplementedException();
		}
		IElement FindAncestorInterface(ITypeElement type, LiteTypeReferenceExpressionCollection ancestors)
		{
			throw new NotImplementedException();
		}
		LiteTypeReferenceExpressionCollection GetReferenceFullSignatures(ITypeReferenceExpressionCollection references)
		{
			throw new NotImplementedException();
		}
		bool CheckBaseMemberVirtualModifier(IMemberElement member)
		{
			throw new NotImplementedException();
		}
		IElement GetResolvePoint(ITypeReferenceExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement ResolveElementTypeInternal(IElement element)
		{
			throw new NotImplementedException();
		}
	}
}
