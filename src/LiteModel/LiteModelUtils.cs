using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class LiteModelUtils
	{
		const char GenericNameSeparator = '`';

		/// <summary>
		/// The name with the count of its type parameters or type arguments, as List`1, or the plain
		/// name when there are none.
		/// </summary>
		public static string GetSignaturePart(IElement element)
		{
			if (element == null)
				return null;
			int count = 0;
			IGenericElement genericElement = element as IGenericElement;
			IGenericExpression genericExpression = element as IGenericExpression;
			if (genericElement != null && genericElement.IsGeneric && genericElement.TypeParameters != null)
				count = genericElement.TypeParameters.Count;
			else if (genericExpression != null && genericExpression.IsGeneric && genericExpression.TypeArguments != null)
				count = genericExpression.TypeArguments.Count;
			if (count == 0 || HasGenericNameSeparator(element.Name))
				return element.Name;
			return element.Name + GenericNameSeparator + count;
		}
		public static bool HasGenericNameSeparator(string name)
		{
			return name != null && name.IndexOf(GenericNameSeparator) >= 0;
		}
		public static bool NamesMatch(string name1, string name2, bool caseSensitive)
		{
			return String.Compare(name1, name2, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive)
		{
			return NamesMatch(element, name, caseSensitive, HasGenericNameSeparator(name));
		}
		/// <summary>
		/// With useTypeArguments the name is compared with the element's signature part (List`1),
		/// otherwise with its plain name.
		/// </summary>
		public static bool NamesMatch(IElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			if (element == null)
				return false;
			return NamesMatch(useTypeArguments ? GetSignaturePart(element) : element.Name, name, caseSensitive);
		}
		public static IElementCollection FindMembers(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			return FindElements((IElementCollection)GetMembers(type), name, caseSensitive, useTypeArguments);
		}
		/// <summary>
		/// The members of the type (and, when inherited, of all its base types) named name that the
		/// filter accepts. The case rule is the type's language's.
		/// </summary>
		public static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool inherited)
		{
			bool caseSensitive = IsCaseSensitive(type);
			bool useTypeArguments = HasGenericNameSeparator(name);
			IElementCollection members = FindMembers(type, name, caseSensitive, useTypeArguments);
			if (inherited)
				foreach (ITypeElement baseType in resolver.ResolveAllBaseTypes(type))
					members.AddRange(FindMembers(baseType, name, caseSensitive, useTypeArguments));
			return ElementCollector.Filter(members, filter);
		}
		/// <summary>
		/// The elements named name, case-sensitively (delegate methods, C++ prototypes).
		/// </summary>
		public static IElementCollection FindElements(IElementCollection elements, string name)
		{
			return FindElements(elements, name, true, HasGenericNameSeparator(name));
		}
		/// <summary>
		/// The elements whose name matches; null for no elements.
		/// </summary>
		public static IElementCollection FindElements(IElementCollection elements, string name, bool caseSensitive, bool useTypeArguments)
		{
			if (elements == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in elements)
				if (NamesMatch(element, name, caseSensitive, useTypeArguments))
					result.Add(element);
			return result;
		}
		public static IElement FindElement(IElementCollection elements, string name, bool caseSensitive)
		{
			IElementCollection found = FindElements(elements, name, caseSensitive, HasGenericNameSeparator(name));
			return found == null || found.Count == 0 ? null : found[0];
		}
		/// <summary>
		/// The children of scope; for a namespace of a project, those of every declaration of that
		/// namespace in the project's files.
		/// </summary>
		public static IElementCollection GetScopeChildren(IElement scope)
		{
			IElementCollection result = new IElementCollection();
			result.AddRange(scope.Children);
			IProjectElement project = scope is INamespaceElement ? scope.Project : null;
			if (project != null)
			{
				ISourceFileCollection files = project.GetAllFiles();
				for (int i = 0; i < files.Count; i++)
					foreach (IElement element in files[i].AllChildren)
						if (element != scope && element is INamespaceElement && NamesMatch(element.FullName, scope.FullName, IsCaseSensitive(element)))
							result.AddRange(element.Children);
			}
			return result;
		}
		public static IElementCollection FindFields(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			return new PredicateElementFilter(element => element is IFieldElement).Apply(FindMembers(type, name, caseSensitive, useTypeArguments));
		}
		/// <summary>
		/// A copy of the type's members.
		/// </summary>
		public static ICollection GetMembers(ITypeElement type)
		{
			IElementCollection members = new IElementCollection();
			foreach (IElement member in type.Members)
				members.Add(member);
			return members;
		}
		/// <summary>
		/// The type or namespace named name among the children of scope, or with searchNested among
		/// all its descendants; a generic type's name has the count of its type parameters (List`1).
		/// </summary>
		public static IElement FindTypeOrNamespace(IElement scope, string name, bool searchNested, bool caseSensitive)
		{
			foreach (IElement element in searchNested ? scope.AllChildren : scope.Children)
				if (ElementFilters.IsTypeOrNamespace(element) && NamesMatch(element, name, caseSensitive, true))
					return element;
			return null;
		}
		/// <summary>
		/// The type or namespace declared in the file whose full name is fullName.
		/// </summary>
		public static IElement FindTypeOrNamespaceByLocation(ISourceFile file, string fullName, bool caseSensitive)
		{
			foreach (IElement element in file.AllChildren)
				if (ElementFilters.IsTypeOrNamespace(element) && NamesMatch(element.FullName, fullName, caseSensitive))
					return element;
			return null;
		}
		/// <summary>
		/// The namespace that a global-qualified import names: "System.Text" for "global::System.Text"
		/// or "Global.System.Text"; null when the name is not global-qualified.
		/// </summary>
		public static string GetGlobalNamespaceName(INamespaceReference reference)
		{
			const string GlobalPrefix = "global.";
			string name = SourceModelUtils.ReplaceAccessOperators(reference.Name);
			if (!name.StartsWith(GlobalPrefix, StringComparison.OrdinalIgnoreCase))
				return null;
			return name.Substring(GlobalPrefix.Length);
		}
		/// <summary>
		/// For a reference: a detached lite copy (same name, qualifiers, type arguments and
		/// array/pointer kind, qualifiers and type arguments copied too) whose parent is the
		/// reference's parent, so it resolves in the same place without being part of the tree.
		/// Any other element is given back as is.
		/// </summary>
		public static IElement ReduceToCommonType(IElement element)
		{
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null)
				return element;
			LiteTypeReferenceExpression result = CopyReference(reference);
			result.SetParent(element.Parent);
			return result;
		}
		static LiteTypeReferenceExpression CopyReference(IReferenceExpression reference)
		{
			ITypeReferenceExpression typeRef = reference as ITypeReferenceExpression;
			if (typeRef != null && typeRef.HasElementType)
				return new LiteTypeReferenceExpression(CopyReference(typeRef.BaseType), typeRef.TypeReferenceType, typeRef.Rank);
			IReferenceExpression source = reference.Source as IReferenceExpression;
			LiteTypeReferenceExpression result = new LiteTypeReferenceExpression(reference.Name, source == null ? null : CopyReference(source));
			IGenericExpression generic = reference as IGenericExpression;
			if (generic != null && generic.IsGeneric)
				for (int i = 0; i < generic.TypeArguments.Count; i++)
					result.AddTypeArgument(CopyReference(generic.TypeArguments[i]));
			return result;
		}
		/// <summary>
		/// True when both are one declaration: the same element, or members of one kind declared in
		/// types of one full name whose signatures match (names, and parameters when both have them).
		/// </summary>
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IMemberElement first, IMemberElement second, bool ignoreInterfaceName)
		{
			if (first == second)
				return true;
			if (first.ElementType != second.ElementType || first.Parent == null || second.Parent == null || first.Parent.FullName != second.Parent.FullName)
				return false;
			IWithParameters firstWithParameters = first as IWithParameters;
			IWithParameters secondWithParameters = second as IWithParameters;
			if (firstWithParameters != null && secondWithParameters != null)
				return SignatureHelper.SignaturesMatch(resolver, firstWithParameters, secondWithParameters, ignoreInterfaceName);
			return NamesMatch(second, GetSignaturePart(first), IsCaseSensitive(first), true);
		}
		public static bool IsTypeDeclaration(IElement element)
		{
			return element is ITypeElement;
		}
		public static bool IsNamespace(IElement element)
		{
			return element is INamespaceElement;
		}
		/// <summary>
		/// Names in Basic ignore case; in the other languages they do not.
		/// </summary>
		public static bool IsCaseSensitive(IElement element)
		{
			return ParserServices.LanguageService.GetLanguageID(element) != DevExpress.SolriNex.Core.LanguageService.Basic;
		}
		/// <summary>
		/// A reference naming the type (FullSignature is the type's FullName) that resolves to the
		/// type itself; null for no type.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type)
		{
			if (type == null)
				return null;
			LiteTypeReferenceExpressionWrapper result = new LiteTypeReferenceExpressionWrapper(CreateReference(type));
			result.ResolvedType = type;
			return result;
		}
		/// <summary>
		/// With byReference a reference (handle) to the type, else with isPointer a pointer to it,
		/// else the type's own reference.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer, bool byReference)
		{
			ITypeReferenceExpression typeRef = CreateTypeReferenceExpression(type);
			if (typeRef == null)
				return null;
			if (byReference)
				return new LiteTypeReferenceExpression(typeRef, TypeReferenceType.Reference, 0);
			if (isPointer)
				return new LitePointerTypeReferenceExpression(typeRef);
			return typeRef;
		}
		/// <summary>
		/// A reference to element qualified by its namespaces and outer types, with its type
		/// parameters as type arguments.
		/// </summary>
		static LiteTypeReferenceExpression CreateReference(IElement element)
		{
			IElement parent = element.Parent;
			bool qualified = (parent is INamespaceElement || parent is ITypeElement) && !String.IsNullOrEmpty(parent.FullName);
			LiteTypeReferenceExpression result = new LiteTypeReferenceExpression(element.Name, qualified ? CreateReference(parent) : null);
			IGenericElement generic = element as IGenericElement;
			if (generic != null && generic.IsGeneric)
				for (int i = 0; i < generic.TypeParameters.Count; i++)
					result.AddTypeArgument(new LiteTypeReferenceExpression(generic.TypeParameters[i].Name));
			return result;
		}
		public static IElement CreateArrayType(ITypeElement elementType, int rank)
		{
			return new LiteArrayTypeElement(elementType, rank);
		}
		/// <summary>
		/// The declared type of a variable, parameter, property, event or method; null for others.
		/// </summary>
		public static ITypeReferenceExpression GetElementType(IElement element)
		{
			IHasType hasType = element as IHasType;
			return hasType == null ? null : hasType.Type;
		}
		/// <summary>
		/// The last name (signature part) of the element's declared type, as Foo for N.Foo, to look
		/// up from the element when the whole reference does not resolve; null without a type.
		/// </summary>
		public static string GetSimpleElementTypeName(IElement element)
		{
			return GetSignaturePart(GetElementType(element));
		}
		/// <summary>
		/// True when a qualifier of the reference has type arguments, as Outer&lt;int&gt; in
		/// Outer&lt;int&gt;.Inner.
		/// </summary>
		public static bool HasGenericOuterClasses(ITypeReferenceExpression typeRef)
		{
			for (IReferenceExpression source = typeRef.Source as IReferenceExpression; source != null; source = source.Source as IReferenceExpression)
			{
				IGenericExpression generic = source as IGenericExpression;
				if (generic != null && generic.IsGeneric)
					return true;
			}
			return false;
		}
		/// <summary>
		/// True when the signature spells type arguments after a generic count, as List`1[System.Int32]
		/// (an array suffix as in List`1[] does not count).
		/// </summary>
		public static bool SignatureContainsTypeArguments(string signature)
		{
			return System.Text.RegularExpressions.Regex.IsMatch(signature, @"`\d+\[[^\],]");
		}
		/// <summary>
		/// The full signature with the type arguments of the reference and its qualifiers spelled in
		/// brackets: Outer`1[System.Int32].Inner, List`1[System.Int32][].
		/// </summary>
		public static string GetSignatureWithTypeArguments(ITypeReferenceExpression typeRef)
		{
			if (typeRef.HasElementType)
				return GetSignatureWithTypeArguments(typeRef.BaseType) + typeRef.FullSignature.Substring(typeRef.BaseType.FullSignature.Length);
			return GetSignatureWithTypeArguments((IReferenceExpression)typeRef);
		}
		static string GetSignatureWithTypeArguments(IReferenceExpression reference)
		{
			string signature = GetSignaturePart(reference);
			IGenericExpression generic = reference as IGenericExpression;
			if (generic != null && generic.IsGeneric)
			{
				string[] arguments = new string[generic.TypeArguments.Count];
				for (int i = 0; i < arguments.Length; i++)
					arguments[i] = GetSignatureWithTypeArguments(generic.TypeArguments[i]);
				signature += "[" + String.Join(",", arguments) + "]";
			}
			IReferenceExpression source = reference.Source as IReferenceExpression;
			return source == null ? signature : GetSignatureWithTypeArguments(source) + "." + signature;
		}
		/// <summary>
		/// No resolving cache is shared by default: a resolver caches only when its caller sets one
		/// (SetResolvingCache), since a shared cache would keep every resolved expression and serve
		/// stale results after the trees change.
		/// </summary>
		public static IResolvingCache GetResolvingCache()
		{
			return null;
		}
	}
}
