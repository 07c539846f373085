using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments)
		{
			throw new NotImplementedException();
		}
		IElementCollection GetConstructorsFromType(IElement type)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			throw new NotImplementedException();
		}
		IElement FindIndexerDeclaration(IIndexerExpression expression)
		{
			throw new NotImplementedException();
		}
		IExpressionCollection GetArguments(IMethodReferenceExpression reference)
		{
			throw new NotImplementedException();
		}
		IExpression GetMethodGroupReference(IExpression expression)
		{
			throw new NotImplementedException();
		}
		bool IsMethodGroup(IElementCollection members)
		{
			throw new NotImplementedException();
		}
		bool IsImplicitVariable(IElement element)
		{
			throw new NotImplementedException();
		}
		bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
		{
			throw new NotImplementedException();
		}
	}
}
