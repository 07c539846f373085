using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		IElement ResolveImplicitVariableType(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement ResolveImplicitLambdaParameterType(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement ResolveQueryIdent(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement ResolveIterationElementType(IElement iterationType)
		{
			throw new NotImplementedException();
		}
		IElement ResolveLambdaType(IExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement ResolveBinaryOperatorExpression(IExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement ResolveUnaryOperatorExpression(IExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement ResolveUnaryOperatorExpression(IExpression expression, IElement operandType)
		{
			throw new NotImplementedException();
		}
		IElement ChooseAppropriateType(IUnaryOperatorExpression expression, IElement type)
		{
			throw new NotImplementedException();
		}
		IElement ResolveLanguagePointerType(IExpression expression, IElement type)
		{
			throw new NotImplementedException();
		}
		public ITypeElement ResolveSystemXElement(IElement start)
		{
			throw new NotImplementedException();
		}
		public ITypeElement ResolveSystemXDocument(IElement start)
		{
			throw new NotImplementedException();
		}
		public ITypeElement ResolveSystemIEnumerableOfXElement(IElement start)
		{
			throw new NotImplementedException();
		}
		public ITypeElement ResolveXNamespace(IElement start)
		{
			throw new NotImplementedException();
		}
	}
}
