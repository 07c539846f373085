/*
 * Interfaces for the services that resolution relies on: the resolver itself, a cache of results,
 * the active project, language rules and profiling. ISourceTreeResolver declares one Resolve
 * overload per expression interface, and expressions hand themselves to these overloads. It also
 * has general entry points for any expression, for element types, for base types and for method
 * lookup. IResolvingCache keeps earlier results keyed by expression, by signature, or by parent
 * and name, so a repeated lookup can be answered from the stored result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISourceTreeResolver
	{
		IElement Resolve(IAddressOfExpression expression);
		IElement Resolve(IAnonymousMethodExpression expression);
		IElement Resolve(IArgumentDirectionExpression expression);
		IElement Resolve(IArrayCreateExpression expression);
		IElement Resolve(IArrayInitializerExpression expression);
		IElement Resolve(IAssignmentExpression expression);
		IElement Resolve(IBaseReferenceExpression expression);
		IElement Resolve(IBinaryOperatorExpression expression);
		IElement Resolve(ICheckedExpression expression);
		IElement Resolve(IConditionalExpression expression);
		IElement Resolve(IConditionalTypeCast expression);
		IElement Resolve(IDefaultValueExpression expression);
		IElement Resolve(IElementReferenceExpression expression);
		IElement Resolve(IGetXmlNamespaceOperator expression);
		IElement Resolve(IIndexerExpression expression);
		IElement Resolve(IIsNotExpression expression);
		IElement Resolve(ILambdaExpression expression);
		IElement Resolve(ILogicalInversionExpression expression);
		IElement Resolve(ILogicalOperationExpression expression);
		IElement Resolve(IMemberAccessExpression expression);
		IElement Resolve(IMemberInitializerExpression expression);
		IElement Resolve(IMethodCallExpression expression);
		IElement Resolve(IMethodReferenceExpression expression);
		IElement Resolve(IObjectCreationExpression expression);
		IElement Resolve(IParenthesizedExpression expression);
		IElement Resolve(IPrimitiveExpression expression);
		IElement Resolve(IQueryExpression expression);
		IElement Resolve(IRelationalOperationExpression expression);
		IElement Resolve(ISizeOfExpression expression);
		IElement Resolve(IThisReferenceExpression expression);
		IElement Resolve(ITypeCastExpression expression);
		IElement Resolve(ITypeCheckExpression expression);
		IElement Resolve(ITypeOfExpression expression);
		IElement Resolve(ITypeOfIsExpression expression);
		IElement Resolve(ITypeReferenceExpression expression);
		IElement Resolve(IUnaryOperatorExpression expression);
		IElement Resolve(IUncheckedExpression expression);
		IElement Resolve(IXmlAttributeReferenceExpression expression);
		IElement Resolve(IXmlElementReferenceExpression expression);
		IElement Resolve(IXmlExpression expression);
		IElement Resolve(IXmlNode expression);
		/// <summary>
		/// Entry point for an expression whose concrete kind the caller does not know.
		/// </summary>
		IElement ResolveExpression(IExpression expression);
		IElement ResolveElementType(IElement element);
		ITypeElement[] ResolveAllBaseTypes(ITypeElement type);
		ITypeElement ResolveSystemArray(IElement start);
		/// <summary>
		/// The example calls a separate resolver overload that also takes the argument list, and
		/// passes false for this flag.
		/// </summary>
		IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass);
	}
	public interface IResolvingCache
	{
		/// <summary>
		/// Module members are keyed by parent, name and case sensitivity, so one name looked up
		/// both with and without case sensitivity is stored under two keys.
		/// </summary>
		bool ContainsModuleMembers(IElement parent, string name, bool caseSensitive);
		IElementCollection GetModuleMembers(IElement parent, string name, bool caseSensitive);
		void AddModuleMembers(IElement parent, string name, bool caseSensitive, IElementCollection members);
		/// <summary>
		/// Each store comes as a Contains, Get and Add triple over the same key, so a caller can
		/// test for an entry before fetching it.
		/// </summary>
		bool ContainsResolvedElement(IExpression expression);
		IElement GetResolvedElement(IExpression expression);
		void AddResolvedElement(IExpression expression, IElement element);
		/// <summary>
		/// Metadata elements are keyed by signature text rather than by expression, so different
		/// expressions with the same full signature share one entry.
		/// </summary>
		bool ContainsMetaDataElement(string fullSignature);
		IElement GetMetaDataElement(string fullSignature);
		void AddMetaDataElement(string fullSignature, IElement element);
		bool ContainsResolvedMethodGroup(IExpression expression);
		IElement GetResolvedMethodGroup(IExpression expression);
		void AddResolvedMethodGroup(IExpression expression, IElement element);
	}
	public interface ISourceModelService
	{
		IProjectElement ActiveProject { get; }
		/// <summary>
		/// This takes the concrete ProjectElement, not IProjectElement.
		/// </summary>
		StringCollection GetAspImportedNamespaces(ProjectElement project);
	}
	public interface ILanguageService
	{
		bool IsBasic { get; }
		bool IsCPlusPlus { get; }
		bool SupportsRootMembers();
		bool SupportsImplicitPointers();
		bool SupportsNestedNamespaceSearch();
		string GetLanguageID(IElement element);
		/// <summary>
		/// The keyword checks take the language ID first, while IsQualifiedName takes the name
		/// first. Both arguments are strings, so swapping them still compiles.
		/// </summary>
		bool IsClassInstanceKeyword(string languageID, string name);
		bool IsBaseInstanceKeyword(string languageID, string name);
		bool IsQualifiedName(string name, string languageID);
		bool IsBuiltInType(string name);
		string GetFullTypeName(string typeName);
		string GetFullTypeName(string typeName, string languageID);
		bool IsBasicEventExpression(IExpression expression);
		string GetBasicEventName(IExpression expression);
	}
	public interface IProfilingService
	{
		bool NeedProfileResolving { get; }
		/// <summary>
		/// The task object returned here is the one handed back to EndTask.
		/// </summary>
		IProfilingTask StartTask(string name);
		void EndTask(IProfilingTask task);
	}
	public interface IProfilingTask
	{
	}
}
