using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		/// <summary>
		/// The members that take the arguments, the best overloads first (see
		/// MemberWithParametersFilter); with filterByArguments off or no arguments, all of them.
		/// </summary>
		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments)
		{
			IElementCollection result = new MemberWithParametersFilter(this, arguments, filterByArguments).Apply(members);
			// Of overloads that take the arguments alike, the one with fewer optional parameters wins.
			result.Sort(OptionalParametersCountComparer.Default);
			return result;
		}

		IElementCollection GetConstructorsFromType(IElement type)
		{
			ITypeElement typeElement = ResolveTypeReferenceElementType(type) as ITypeElement;
			if (typeElement == null)
				return new IElementCollection();
			return ElementCollector.Filter(typeElement.Members, new ConstructorFilter());
		}

		/// <summary>
		/// The members named like the reference in the type of its qualifier (the current type when
		/// it has none) that take the arguments; when that type has none, those of its nearest base
		/// type that has any, unless searchOnlyInCurrentClass or it names a Basic constructor (New).
		/// </summary>
		IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			IReferenceExpression reference = element as IReferenceExpression;
			ITypeElement type = reference != null && reference.Source != null ? ResolveSource(reference.Source) as ITypeElement : GetParentType(element);
			if (type == null)
				return IElementCollection.Empty;
			string name = LiteModelUtils.GetSignaturePart(element);
			ArrayList types = new ArrayList();
			types.Add(type);
			if (!searchOnlyInCurrentClass && !IsConstructorReference(element, name))
				types.AddRange(ResolveAllBaseTypes(type));
			bool caseSensitive = IsLanguageCaseSensitive(element);
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			foreach (ITypeElement candidate in types)
			{
				// Private members of base types, and internal ones this project may not see, are left out.
				IEnumerable<IElement> members = candidate == type ? type.Members.GetEnumerable() : GetVisibleMembers(candidate, GetMemberVisibilityFilter(candidate, element));
				IElementCollection found = ActivateGenericElements(FindMembersOrGetSetMethods(members, name, caseSensitive, useTypeArguments), element);
				if (found.Count == 0 && candidate is IDelegateElement)
					found = FindDelegateMembers((IDelegateElement)candidate, element, name) ?? found;
				IElementCollection result = FilterMembers(found, arguments, filterByArguments);
				if (result.Count > 0)
					return result;
			}
			return IElementCollection.Empty;
		}

		/// <summary>
		/// The extension methods named like the reference, declared in the project in the namespaces
		/// that enclose it or that its file imports, or in the static classes of those namespaces in
		/// its referenced assemblies, whose this-parameter takes the qualifier. The qualifier is
		/// matched as their first argument, and gives generic ones their type arguments with the
		/// call's arguments.
		/// </summary>
		IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			IWithSource reference = element as IWithSource;
			IElement receiverType = reference == null ? null : ResolveSource(reference.Source);
			IProjectElement project = GetProject(element);
			if (receiverType == null || project == null)
				return IElementCollection.Empty;
			StringCollection namespaces = GetFileImportedNamespaces(project, element.FirstFile);
			for (INamespaceElement ns = GetParentNamespace(element); ns != null; ns = GetParentNamespace(ns))
				namespaces.Add(ns.FullName);
			string name = LiteModelUtils.GetSignaturePart(element);
			bool caseSensitive = IsLanguageCaseSensitive(element);
			IElementCollection candidates = new IElementCollection();
			List<IElement> elements = new List<IElement>();
			ISourceFileCollection files = project.GetAllFiles();
			for (int i = 0; i < files.Count; i++)
				elements.AddRange(files[i].AllChildren);
			AssemblyReferenceCollection assemblies = project is ProjectElement ? ((ProjectElement)project).GetAllReferences() : GetAllAssemblies();
			foreach (string imported in namespaces)
				foreach (AssemblyReference assembly in assemblies)
				{
					IElement ns = assembly.FindElementByFullName(imported, true, caseSensitive);
					foreach (IElement type in ns is INamespaceElement ? ns.Children : IElementCollection.Empty)
						if (type is ITypeElement && ((ITypeElement)type).IsStatic)
							elements.AddRange(((ITypeElement)type).Members.GetEnumerable());
				}
			foreach (IElement child in elements)
			{
				IMethodElement method = child as IMethodElement;
				if (method == null || !method.IsExtensionMethod || !LiteModelUtils.NamesMatch(method, name, caseSensitive))
					continue;
				INamespaceElement ns = GetParentNamespace(method);
				if ((ns == null || namespaces.Contains(ns.FullName)) && MemberWithParametersFilter.GetConversion(this, receiverType, ResolveElementType(method.Parameters[0]), false) > 0)
					candidates.Add(GenericElementActivator.InferTypeArguments(this, method, element, reference.Source));
			}
			if (arguments == null)
				return FilterMembers(candidates, null, filterByArguments);
			LiteExpressionCollection receiverAndArguments = new LiteExpressionCollection();
			receiverAndArguments.Add(reference.Source);
			for (int i = 0; i < arguments.Count; i++)
				receiverAndArguments.Add(arguments[i]);
			return FilterMembers(candidates, receiverAndArguments, filterByArguments);
		}

		/// <summary>
		/// The indexer that source[arguments] calls; for an array, the array's element type.
		/// </summary>
		IElement FindIndexerDeclaration(IIndexerExpression expression)
		{
			IElement sourceType = ResolveSource(expression.Source);
			if (IsArray(sourceType) || sourceType is IArrayTypeElement)
				return ResolveIterationElementType(sourceType);
			return FindIndexer(sourceType as ITypeElement, expression.Args);
		}

		/// <summary>
		/// The arguments of the call whose target the reference is; null when it is not called.
		/// </summary>
		IExpressionCollection GetArguments(IMethodReferenceExpression reference)
		{
			IWithSource call = reference.Parent as IWithSource;
			if (call == null || call.Source != reference || !(call is IWithArguments))
				return null;
			return ((IWithArguments)call).Args;
		}

		/// <summary>
		/// The expression when it may name a method group: a reference that is not the target of a
		/// call or an indexer, nor the qualifier of another reference. Null otherwise.
		/// </summary>
		IExpression GetMethodGroupReference(IExpression expression)
		{
			if (!(expression is IElementReferenceExpression) && !(expression is IMethodReferenceExpression))
				return null;
			IWithSource parent = expression.Parent as IWithSource;
			if (parent != null && parent.Source == expression)
				return null;
			return expression;
		}

		bool IsMethodGroup(IElementCollection members)
		{
			foreach (IElement member in members)
				if (!(member is IMethodElement))
					return false;
			return members.Count > 0;
		}

		/// <summary>
		/// A local declared with var (Dim without As).
		/// </summary>
		bool IsImplicitVariable(IElement element)
		{
			IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
			return variable != null && variable.IsImplicit;
		}

		/// <summary>
		/// Whether the arguments index an array of that type: one per dimension.
		/// </summary>
		bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
		{
			return IsArray(typeRef) && arguments.Count == typeRef.Rank;
		}
	}
}
