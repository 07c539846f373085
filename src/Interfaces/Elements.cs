/*
 * Interfaces for the program model that the resolver walks. Every node is an IElement that knows
 * its parent, children, files and project, and for metadata also its assembly model. Narrower
 * interfaces add what members, types, methods, properties, variables and statements carry. Shared
 * traits such as having a type, parameters, arguments or a source are split into small interfaces,
 * so that unrelated element kinds can be handled alike.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IElement
	{
		string Name { get; }
		string FullName { get; }
		IElement Parent { get; }
		IElement GetParent(LanguageElementType elementType);
		bool IsParentedBy(IElement element);
		LanguageElementType ElementType { get; }
		IElementCollection Children { get; }
		IEnumerable<IElement> AllChildren { get; }
		IFileCollection Files { get; }
		ISourceFile FirstFile { get; }
		IProjectElement Project { get; }
		/// <summary>
		/// For elements read from an assembly, this is the AssemblyReference that built them; it
		/// sets itself on every namespace and type it creates.
		/// </summary>
		IAssemblyModel AssemblyModel { get; }
		bool InReferencedAssembly { get; }
		ITypeElement ParentType { get; }
		INamespaceElement ParentNamespace { get; }
		IMethodElement ParentMethod { get; }
		IPropertyElement ParentProperty { get; }
		IEventElement ParentEvent { get; }
		TextRange FirstNameRange { get; }
		ITextRangeCollection NameRanges { get; }
		ITextRangeCollection Ranges { get; }
	}
	public interface IElementModifier
	{
		/// <summary>
		/// A parent is assigned after an element is built. The metadata reader does this for nested
		/// types, namespace members, ancestor references, type parameters and property accessors.
		/// </summary>
		void SetParent(IElement parent);
	}
	public interface IMemberElement : IElement
	{
		/// <summary>
		/// For metadata members this comes from the access bits through a fixed table. Private and
		/// the narrowest scope both read as Private, and both assembly-only forms read as Internal.
		/// </summary>
		MemberVisibility Visibility { get; }
		bool IsStatic { get; }
		bool IsAbstract { get; }
		bool IsNew { get; }
		bool IsVirtual { get; }
		/// <summary>
		/// For metadata methods, a virtual method without the new-slot flag counts as an override.
		/// </summary>
		bool IsOverride { get; }
		IExpression NameQualifier { get; }
	}
	public interface IGenericElement : IElement
	{
		bool IsGeneric { get; }
		ITypeParameterCollection TypeParameters { get; }
		IElement GenericTemplate { get; }
	}
	public interface ITypeElement : IMemberElement, IGenericElement
	{
		/// <summary>
		/// For metadata types, the decoded base type goes here and each implemented interface goes
		/// into SecondaryAncestors. System.Object has a nil base, so for it this is null.
		/// </summary>
		ITypeReferenceExpression PrimaryAncestor { get; }
		ITypeReferenceExpressionCollection SecondaryAncestors { get; }
		IMemberElementCollection Members { get; }
		bool IsActivatedGeneric { get; }
		bool IsTypeParameter { get; }
		bool DescendsFrom(ITypeElement type);
		bool Is(string fullTypeName);
	}
	public interface IMethodElement : IMemberElement, IGenericElement, IWithParameters, IHasType
	{
		/// <summary>
		/// Metadata constructors, static or not, are named after their type and flagged here.
		/// </summary>
		bool IsConstructor { get; }
		/// <summary>
		/// Set for metadata methods that carry an attribute whose simple type name is
		/// ExtensionAttribute.
		/// </summary>
		bool IsExtensionMethod { get; }
	}
	public interface IParameterElement : IBaseVariable
	{
		/// <summary>
		/// For a metadata by-ref parameter, the in flag keeps In, the out flag gives Out, and
		/// anything else gives Ref. A non-ref parameter marked with ParamArrayAttribute is
		/// ParamArray.
		/// </summary>
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
	}
	public interface IMethodPrototypeElement : IMethodElement
	{
	}
	public interface IPropertyElement : IMemberElement, IHasType, IWithParameters
	{
		/// <summary>
		/// Index parameters are the getter's parameters, or the setter's parameters without the
		/// trailing value. Either accessor may be null when it is absent or hidden.
		/// </summary>
		bool IsIndexed { get; }
		IMethodElement GetMethod { get; }
		IMethodElement SetMethod { get; }
	}
	public interface IEventElement : IMemberElement, IHasType
	{
	}
	public interface IBaseVariable : IMemberElement, IHasType
	{
		bool IsAspxTag { get; }
		bool IsRunAtServer { get; }
		bool IsTypeDef { get; }
	}
	public interface IFieldElement : IBaseVariable
	{
		/// <summary>
		/// For metadata fields this is the literal flag.
		/// </summary>
		bool IsConst { get; }
		object NodeLink { get; }
	}
	public interface IDelegateElement : ITypeElement, IHasType, IWithParameters
	{
		IElementCollection DelegateMethods { get; }
	}
	public interface IInterfaceElement : ITypeElement
	{
	}
	public interface IEnumerationElement : ITypeElement
	{
	}
	/// <summary>
	/// Members of a metadata enumeration are built as these and carry no type of their own.
	/// </summary>
	public interface IEnumElement : IMemberElement
	{
	}
	public interface IArrayTypeElement : ITypeElement
	{
	}
	public interface INamespaceElement : IElement
	{
	}
	public interface ISourceFile : IElement
	{
		SortedList AssemblyList { get; }
	}
	public interface IProjectElement
	{
		string AssemblyName { get; }
		string[] FriendAssemblyNames { get; }
		bool IsCaseSensitiveLanguage { get; }
		bool IsCaseSensitive(IElement element);
		bool CanUseAspImportedNamespaces { get; }
		StringCollection ImportedNamespaces { get; }
		StringCollection GetFileImportedNamespaces(ISourceFile file);
		IElement FindElementByFullName(string fullName);
		IElement FindElementInsideParentNamespace(IElement start, string name);
		IElement FindElementInsideIncludes(string fileName, string name);
		IElementCollection GetModuleMembers(string name);
		/// <summary>
		/// An AssemblyReference keeps its aliases in a plain list that callers fill.
		/// </summary>
		AssemblyReference FindAssemblyByAlias(string alias);
		bool IsBuiltInType(IElement start, string name);
		string GetFullTypeName(IElement start, string name);
		ISourceFileCollection GetAllFiles();
		ISourceFile FindDiskFile(ISourceFile file);
		FilteredSourceFile[] FilterDiskFiles(string name);
		ProjectSourceModelCache SourceModel { get; }
	}
	/// <summary>
	/// AssemblyReference implements this. Full names join nested types with a dot and keep the
	/// backtick arity, and namespaces are never returned through this overload. FriendAssemblyNames
	/// lists the InternalsVisibleTo names without their public-key part.
	/// </summary>
	public interface IAssemblyModel
	{
		IElement FindElementByFullName(string fullName, bool isCaseSensitive);
		string[] FriendAssemblyNames { get; }
	}
	public interface IAttributeElement : IElement
	{
		IExpression Qualifier { get; }
		IExpressionCollection Arguments { get; }
	}
	public interface IConstructorInitializerElement : IElement
	{
		InitializerTarget Target { get; }
	}
	public interface ITypeParameter : IElement
	{
		ITypeParameterConstraintCollection Constraints { get; }
	}
	public interface ITypeParameterConstraint : IElement
	{
	}
	public interface INamedTypeParameterConstraint : ITypeParameterConstraint
	{
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface INewTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface IClassTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface IStructTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface INamespaceReference : IElement
	{
		IExpression NameExpression { get; }
		IExpression Expression { get; }
		bool IsAlias { get; }
	}
	public interface IExternAlias : IElement
	{
	}
	public interface IStatement : IElement
	{
	}
	public interface IVariableDeclarationStatement : IStatement
	{
		bool IsImplicit { get; }
		bool HasIterationExpression { get; }
		IExpression IterationExpression { get; }
	}
	public interface IUsingDeclarationStatement : IStatement
	{
		INamespaceReference NamespaceReference { get; }
	}
	public interface IWithStatement : IStatement
	{
		IExpression Expression { get; }
	}
	public interface IMethodCallStatement : IStatement, IWithSource, IWithArguments
	{
	}
	public interface IHasType
	{
		ITypeReferenceExpression Type { get; }
	}
	public interface IHasResolvePoint
	{
		IElement ResolvePoint { get; }
	}
	public interface IWithParameters
	{
		ParameterDeclarationCollection Parameters { get; }
	}
	public interface IWithArguments
	{
		IExpressionCollection Args { get; }
	}
	public interface IWithSource
	{
		IExpression Source { get; }
	}
	/// <summary>
	/// IElementFilter judges one element at a time, while IElementCollectionFilter maps a whole
	/// collection to a new one.
	/// </summary>
	public interface IElementFilter
	{
		bool Apply(IElement element);
	}
	public interface IElementCollectionFilter
	{
		IElementCollection Apply(IElementCollection elements);
	}
	public interface IPriority
	{
	}
	public interface ICachedMemberType
	{
	}
}
