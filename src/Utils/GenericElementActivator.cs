using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class GenericElementActivator
	{
		public static IElement ActivateGenericElementIfNeeded(ISourceTreeResolver resolver, IElement element, IExpression expression)
		{
			throw new NotImplementedException();
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expression)
		{
			throw new NotImplementedException();
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollectionImpl typeArguments)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expression)
		{
			throw new NotImplementedException();
		}
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members)
		{
			throw new NotImplementedException();
		}
	}
	public static class SignatureHelper
	{
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName)
		{
			throw new NotImplementedException();
		}
	}
	public static class ParametersHelper
	{
		public static IElementCollection GetOptionalParameters(IWithParameters member)
		{
			throw new NotImplementedException();
		}
	}
}
