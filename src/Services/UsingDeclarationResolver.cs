using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Resolves a name through the C++ using declarations and using namespace directives in scope.
	/// </summary>
	public class UsingDeclarationResolver
	{
		bool _ResolveUsingNamespace;

		public IElement Resolve(IElement start, IExpression expression, string name)
		{
			throw new NotImplementedException();
		}
		public IElement ResolveFileLevel(IElement start, IExpression expression, string name)
		{
			throw new NotImplementedException();
		}

		public bool ResolveUsingNamespace
		{
			get { return _ResolveUsingNamespace; }
			set { _ResolveUsingNamespace = value; }
		}
	}
}
