using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		Hashtable _ImplicitElements;
		System.WeakReference _ActiveProject;
		IResolvingCache _ResolvingCache;
		ResolverDeclarationsCache _DeclarationsCache;
		ISourceModelService _SourceModelService;
		SourceTreeResolverOptions _Options;
		ILanguageService _LanguageService;

		/// <summary>
		/// A resolver over the services ParserServices holds, with its own declarations cache.
		/// </summary>
		public SourceTreeResolver()
		{
			_LanguageService = ParserServices.LanguageService;
			_SourceModelService = ParserServices.SourceModelService;
			_Options = new SourceTreeResolverOptions();
			_DeclarationsCache = new ResolverDeclarationsCache();
			_ImplicitElements = new Hashtable();
		}

		public IElementCollection FindDeclarationForExpression(IExpression expression)
		{
			throw new NotImplementedException();
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments)
		{
			throw new NotImplementedException();
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType)
		{
			throw new NotImplementedException();
		}
		IElement FindTypeOrNamespace(IElement start)
		{
			throw new NotImplementedException();
		}
		IElement FindInDefaultNamespace(IProjectElement project, string name, bool caseSensitive)
		{
			throw new NotImplementedException();
		}
		IElement FindElementByFullName(IProjectElement project, string fullName, bool isCaseSensitive)
		{
			throw new NotImplementedException();
		}
		bool IsLanguageCaseSensitive(IElement element)
		{
			throw new NotImplementedException();
		}
		IProjectElement GetProject(IElement element)
		{
			throw new NotImplementedException();
		}
		ITypeElement GetParentType(IElement element)
		{
			throw new NotImplementedException();
		}
		INamespaceElement GetParentNamespace(IElement element)
		{
			throw new NotImplementedException();
		}
		void CompleteElementIfNeeded(IElement element)
		{
			throw new NotImplementedException();
		}
		void CompleteElementsIfNeeded(IElement[] elements)
		{
			throw new NotImplementedException();
		}
		AssemblyReference GetAssembly(string assemblyPath)
		{
			throw new NotImplementedException();
		}
		AssemblyReferenceCollection GetAllAssemblies()
		{
			throw new NotImplementedException();
		}
		IElement FindFirstElementDeclaration(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement FindLocalDeclaration(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement FindLocalDeclaration(IElement element, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindInTheCurrentType(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindInTheParentTypes(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindInTheCurrentNamespace(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindInParentNamespaces(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindInProjectByFullName(IElement start, string name, bool isCaseSensitive)
		{
			throw new NotImplementedException();
		}
		IElement FindInProjectBySimpleName(IElement start, string name, bool isCaseSensitive)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindMembersInParentNamespaces(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		IElementCollection FindNamespaceGlobals(IElementCollection children, string name)
		{
			throw new NotImplementedException();
		}
		IElement FindChildByNameRange(IExpression scope, TextRange nameRange)
		{
			throw new NotImplementedException();
		}
		bool IsAttributeMemberAssignment(IExpression expression)
		{
			throw new NotImplementedException();
		}
		bool ContainsTypeAccessedElement(IElementCollection elements)
		{
			throw new NotImplementedException();
		}
		string GetSimpleName(IExpression expression)
		{
			throw new NotImplementedException();
		}
		string GetParentReferenceExpressionName(IElement element)
		{
			throw new NotImplementedException();
		}
		ArrayList ResolveUsingFullName(IElement start, string fullName)
		{
			throw new NotImplementedException();
		}
	}
}
