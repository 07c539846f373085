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
		IMemberElement GetBaseMember(ITypeElement type, IMemberElement target)
		{
			throw new NotImplementedException();
		}
		void ResolveAllBaseTypes(ArrayList result, Hashtable visited, ITypeElement type)
		{
			throw new NotImplementedException();
		}
		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments)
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
		ITypeElement GetElementType(IElement element)
		{
			throw new NotImplementedException();
		}
		IElementCollection GetConstructorsFromType(IElement type)
		{
			throw new NotImplementedException();
		}
		IElementCollection GetModules(IElement parent)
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
		IElement FindIfXamlFile(IElement start)
		{
			throw new NotImplementedException();
		}
		IElement FindAspxDeclaration(IElement start)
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
		IElement FindChildByNameRange(IExpression scope, TextRange nameRange)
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
		bool IsAttributeMemberAssignment(IExpression expression)
		{
			throw new NotImplementedException();
		}
		bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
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
		IElement GetParentAspxVariableOrHtmlAttribute(IExpression expression)
		{
			throw new NotImplementedException();
		}
		IElement GetResolvePoint(ITypeReferenceExpression expression)
		{
			throw new NotImplementedException();
		}
		ArrayList ResolveUsingFullName(IElement start, string fullName)
		{
			throw new NotImplementedException();
		}
		IElement ResolveElementTypeInternal(IElement element)
		{
			throw new NotImplementedException();
		}
		IElement ResolveTypeDefType(ITypeReferenceExpression typeReference)
		{
			throw new NotImplementedException();
		}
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
