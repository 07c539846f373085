using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		Hashtable _ImplicitElements;
		WeakReference _ActiveProject;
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

		#region Declarations of an expression

		public IElementCollection FindDeclarationForExpression(IExpression expression)
		{
			return FindDeclarationForExpression(expression, true);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments)
		{
			IElement sourceType;
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType)
		{
			return FindDeclarationForExpression(expression, true, out sourceType);
		}

		/// <summary>
		/// The first declaration of an expression, or of the name of any other element as seen
		/// from where it stands.
		/// </summary>
		IElement FindFirstElementDeclaration(IElement element)
		{
			if (element == null)
				return null;
			if (element is IExpression)
				return FindFirstDeclaration((IExpression)element);
			IElementCollection declarations = FindDeclarations(element, null, LiteModelUtils.GetSignaturePart(element));
			if (declarations == null || declarations.Count == 0)
				return null;
			return declarations[0];
		}

		/// <summary>
		/// The name a qualified reference is looked up by in the context of its qualifier.
		/// </summary>
		string GetSimpleName(IExpression expression)
		{
			return LiteModelUtils.GetSignaturePart(expression);
		}

		/// <summary>
		/// For the qualifier of a reference (Color in Color.Red), the name the reference reaches
		/// through it (Red); null otherwise.
		/// </summary>
		string GetParentReferenceExpressionName(IElement element)
		{
			if (element == null)
				return null;
			IReferenceExpression parent = element.Parent as IReferenceExpression;
			if (parent == null || parent.Source != element)
				return null;
			return LiteModelUtils.GetSignaturePart(parent);
		}

		/// <summary>
		/// Whether one of the elements can be reached through a type: a static member, a constant or
		/// a nested type.
		/// </summary>
		bool ContainsTypeAccessedElement(IElementCollection elements)
		{
			return FilterConstStaticMembersOrTypes(elements).Count > 0;
		}

		/// <summary>
		/// Name = value as an argument of an attribute, where Name is a member of the attribute.
		/// </summary>
		bool IsAttributeMemberAssignment(IExpression expression)
		{
			if (expression == null)
				return false;
			IAssignmentExpression assignment = expression.Parent as IAssignmentExpression;
			return assignment != null && assignment.LeftSide == expression && assignment.Parent is IAttributeElement;
		}

		/// <summary>
		/// The element of scope, its nodes and details, that has the name range given.
		/// </summary>
		IElement FindChildByNameRange(IExpression scope, TextRange nameRange)
		{
			LanguageElement element = scope as LanguageElement;
			if (element == null)
				return null;
			if (element.FirstNameRange.Start.Line == nameRange.Start.Line && element.FirstNameRange.Start.Offset == nameRange.Start.Offset && !nameRange.IsEmpty)
				return element;
			foreach (IElementCollection children in new IElementCollection[] { element.Nodes, element.DetailNodes })
				foreach (IElement child in children)
				{
					IElement result = FindChildByNameRange(child as IExpression, nameRange);
					if (result != null)
						return result;
				}
			return null;
		}

		#endregion
		#region Locals

		IElement FindLocalDeclaration(IElement element)
		{
			return FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
		}

		/// <summary>
		/// The local variable or parameter named name that is in scope at element: declared before
		/// it, in a block that encloses it.
		/// </summary>
		IElement FindLocalDeclaration(IElement element, string name)
		{
			if (element == null || String.IsNullOrEmpty(name))
				return null;
			IElement member = element.ParentMethod;
			if (member == null)
				member = element.ParentProperty;
			if (member == null)
				member = element.ParentEvent;
			if (member == null)
				return null;
			IElementCollection locals = new IElementCollection();
			CollectLocals(member as LanguageElement, locals);
			return new LocalDeclarationCache(locals, IsLanguageCaseSensitive(element)).FindDeclaration(element, name);
		}
		void CollectLocals(LanguageElement element, IElementCollection locals)
		{
			if (element == null)
				return;
			foreach (IElementCollection children in new IElementCollection[] { element.DetailNodes, element.Nodes })
				foreach (IElement child in children)
				{
					if (child is IParameterElement || (child is IVariableDeclarationStatement && !(child.Parent is ITypeElement)))
						locals.Add(child);
					CollectLocals(child as LanguageElement, locals);
				}
		}

		#endregion
		#region Scopes of a name

		public bool IsLanguageCaseSensitive(IElement element)
		{
			if (element == null)
				return !_LanguageService.IsBasic;
			return _LanguageService.GetLanguageID(element) != DevExpress.SolriNex.Core.LanguageService.Basic;
		}

		/// <summary>
		/// The element's project; for elements of no project (read from assemblies), the active
		/// project.
		/// </summary>
		IProjectElement GetProject(IElement element)
		{
			IProjectElement project = element == null ? null : element.Project;
			if (project == null && _ActiveProject != null)
				project = _ActiveProject.Target as IProjectElement;
			return project;
		}

		ITypeElement GetParentType(IElement element)
		{
			return element == null ? null : element.ParentType;
		}

		INamespaceElement GetParentNamespace(IElement element)
		{
			return element == null ? null : element.ParentNamespace;
		}

		/// <summary>
		/// Elements read from assemblies get their members on first use of their children.
		/// </summary>
		void CompleteElementIfNeeded(IElement element)
		{
			if (element != null && element.InReferencedAssembly)
				element.Children.GetEnumerable();
		}
		void CompleteElementsIfNeeded(IElement[] elements)
		{
			foreach (IElement element in elements)
				CompleteElementIfNeeded(element);
		}

		AssemblyReference GetAssembly(string assemblyPath)
		{
			return AssemblyReference.Get(assemblyPath);
		}

		/// <summary>
		/// The assemblies of the active project, or the framework's without one.
		/// </summary>
		AssemblyReferenceCollection GetAllAssemblies()
		{
			ProjectElement project = _ActiveProject == null ? null : _ActiveProject.Target as ProjectElement;
			if (project != null)
				return project.GetAllReferences();
			return AssemblyReference.GetFrameworkAssemblies();
		}

		/// <summary>
		/// A type or namespace of the full name in the project's files, then in its assemblies.
		/// </summary>
		IElement FindElementByFullName(IProjectElement project, string fullName, bool isCaseSensitive)
		{
			ProjectElement projectElement = project as ProjectElement;
			if (projectElement == null)
				return project.FindElementByFullName(fullName);
			return projectElement.FindElementByFullName(fullName, isCaseSensitive);
		}

		/// <summary>
		/// A type or namespace declared at the root, outside any namespace.
		/// </summary>
		IElement FindInDefaultNamespace(IProjectElement project, string name, bool caseSensitive)
		{
			return FindElementByFullName(project, name, caseSensitive);
		}

		IElement FindTypeOrNamespace(IElement start)
		{
			IReferenceExpression reference = start as IReferenceExpression;
			return FindTypeOrNamespace(start, reference != null ? reference.FullSignature : LiteModelUtils.GetSignaturePart(start));
		}

		/// <summary>
		/// A type nested in the type that encloses start.
		/// </summary>
		IElement FindInTheCurrentType(IElement start, string name)
		{
			ITypeElement type = start is ITypeElement ? (ITypeElement)start : GetParentType(start);
			return type == null ? null : LiteModelUtils.FindTypeOrNamespace(type, name, false, IsLanguageCaseSensitive(start));
		}

		/// <summary>
		/// A type nested in one of the types that enclose the current type.
		/// </summary>
		IElement FindInTheParentTypes(IElement start, string name)
		{
			bool caseSensitive = IsLanguageCaseSensitive(start);
			ITypeElement type = start is ITypeElement ? (ITypeElement)start : GetParentType(start);
			for (ITypeElement parent = type == null ? null : type.ParentType; parent != null; parent = parent.ParentType)
			{
				IElement result = LiteModelUtils.FindTypeOrNamespace(parent, name, false, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// A type or namespace of the namespace that encloses start, wherever it is declared.
		/// </summary>
		IElement FindInTheCurrentNamespace(IElement start, string name)
		{
			return FindInNamespace(start, GetParentNamespace(start), name);
		}
		IElement FindInNamespace(IElement start, INamespaceElement ns, string name)
		{
			if (ns == null)
				return null;
			IElement result = LiteModelUtils.FindTypeOrNamespace(ns, name, false, IsLanguageCaseSensitive(start));
			if (result == null)
				result = FindElementByFullName(start, GetFullName(ns.FullName, name));
			return result;
		}

		/// <summary>
		/// A type or namespace of one of the namespaces around the current one, innermost first.
		/// </summary>
		IElement FindInParentNamespaces(IElement start, string name)
		{
			INamespaceElement ns = GetParentNamespace(start);
			for (INamespaceElement parent = ns == null ? null : ns.ParentNamespace; parent != null; parent = parent.ParentNamespace)
			{
				IElement result = FindInNamespace(start, parent, name);
				if (result != null)
					return result;
			}
			return FindInParentNamespacesAndNestedUsings(GetProject(start), start, name);
		}

		IElement FindInProjectByFullName(IElement start, string name, bool isCaseSensitive)
		{
			return FindElementByFullName(start, name, isCaseSensitive);
		}

		/// <summary>
		/// Last resort: a type of that simple name anywhere in the project.
		/// </summary>
		IElement FindInProjectBySimpleName(IElement start, string name, bool isCaseSensitive)
		{
			IProjectElement project = GetProject(start);
			if (project == null)
				return null;
			ISourceFileCollection files = project.GetAllFiles();
			for (int i = 0; i < files.Count; i++)
				foreach (IElement element in files[i].AllChildren)
					if (element is ITypeElement && LiteModelUtils.NamesMatch(element, name, isCaseSensitive))
						return element;
			return null;
		}

		/// <summary>
		/// Members declared directly in a namespace (C++ globals), not its types and namespaces.
		/// </summary>
		IElementCollection FindNamespaceGlobals(IElementCollection children, string name)
		{
			IElementCollection result = new IElementCollection();
			IElementCollection found = LiteModelUtils.FindElements(children, name);
			if (found != null)
				foreach (IElement element in found)
					if (ElementFilters.IsMember(element) && !ElementFilters.IsTypeOrNamespace(element))
						result.Add(element);
			return result;
		}

		IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name)
		{
			INamespaceElement ns = GetParentNamespace(start);
			return ns == null ? null : FindNamespaceGlobals(ns.Children, name);
		}

		IElementCollection FindMembersInParentNamespaces(IElement start, string name)
		{
			INamespaceElement ns = GetParentNamespace(start);
			for (INamespaceElement parent = ns == null ? null : ns.ParentNamespace; parent != null; parent = parent.ParentNamespace)
			{
				IElementCollection result = FindNamespaceGlobals(parent.Children, name);
				if (result.Count > 0)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Members declared at the root of the start's file, outside any namespace.
		/// </summary>
		IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name)
		{
			return start != null && start.FirstFile != null ? FindNamespaceGlobals(start.FirstFile.Children, name) : new IElementCollection();
		}

		/// <summary>
		/// The full name looked up in each namespace the start's file imports.
		/// </summary>
		ArrayList ResolveUsingFullName(IElement start, string fullName)
		{
			ArrayList result = new ArrayList();
			IProjectElement project = GetProject(start);
			if (project == null || start.FirstFile == null)
				return result;
			foreach (string import in project.GetFileImportedNamespaces(start.FirstFile))
			{
				IElement element = FindElementByFullName(start, GetFullName(import, fullName));
				if (element != null)
					result.Add(element);
			}
			return result;
		}

		#endregion
	}
}
