using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		IElementCollection GetModules(IElement parent)
		{
			throw new NotImplementedException();
		}
		IElement FindIfXamlFile(IElement start)
		{
			throw new NotImplementedException();
		}
		IElement FindAspxDeclaration(IElement start)
		{
			throw new NotImplementedException();
		}
		IElement GetParentAspxVariableOrHtmlAttribute(IExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement ResolveTypeDefType(ITypeReferenceExpression typeReference)
		{
			throw new NotImplementedException();
		}
	}
}
