/*
 * Resolves expressions and elements of a parsed source model to their declarations and their
 * types. FindDeclarationForExpression picks a lookup path by expression kind. Reference lookups
 * try qualified member lookup first and extension methods after that. Method and constructor
 * searches gather candidates and narrow them with FilterMembers against the call's arguments. Type
 * resolution covers ancestors, base types (kept per type through a cache), core system types,
 * attributes, prototypes and the result type of many expression kinds. Most expression resolvers
 * resolve an inner expression and pass the result through ResolveElementType, so a variable or
 * member becomes its declared type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using EnvDTE;
using VSLangProj;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		#region ISourceTreeResolver Members

		/// <summary>
		/// Returns declarations for the expression, choosing the lookup path by its kind.
		/// sourceType receives the element the qualified lookup settled on for the qualifier, and
		/// stays null on the this/base, indexer and member-initializer paths. The
		/// member-initializer path can return null, while the this/base, indexer and unsourced-call
		/// paths return an empty collection.
		/// </summary>
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType)
		{
			// An out parameter must be assigned before any return, and several paths never touch
			// it again.
			sourceType = null;
			IElementCollection result = new IElementCollection();

			// exceptions
			if (expression is IElementReferenceExpression || expression is IMethodReferenceExpression || expression is ITypeReferenceExpression)
			{
				// Reference expressions try qualified lookup first, passing the caller's
				// argument-filtering flag through.
				IElementCollection declarations = FindDeclarationForQualifiedExpression(expression, out sourceType, filterByArguments);
				if (declarations != null && declarations.Count > 0)
					return declarations;

				// Extension methods are searched only for a method reference, or for an element
				// reference whose qualifier resolved (sourceType set). An element reference with
				// an unresolved qualifier skips this and falls to the last line.
				if (expression is IMethodReferenceExpression || (expression is IElementReferenceExpression && sourceType != null))
				{
					// An element reference has no argument list, so an empty collection rather
					// than null is passed on to the extension search.
					IExpressionCollection args = new LiteExpressionCollection();
					IMethodReferenceExpression methodRef = expression as IMethodReferenceExpression;
					if (methodRef != null)
						args = GetArguments(methodRef);
					// Find extension methods
					declarations = FindExtensionMethodDeclarations(expression, args, filterByArguments);
					if (declarations != null && declarations.Count > 0)
						return declarations;
				}
			}
			else if (expression is IThisReferenceExpression || expression is IBaseReferenceExpression)
			{
				// this and base yield at most one element, so the result holds zero or one item.
				IElement element = FindThisOrBaseReference(expression);
				if (element != null)
					result.Add(element);
				return result;
			}
			else if (expression is IMethodCallExpression)
			{
				IMethodCallExpression methodCall = (IMethodCallExpression)expression;
				// Any call source that is not a method reference gives an empty collection.
				IMethodReferenceExpression methodRef = methodCall.Source as IMethodReferenceExpression;
				if (methodRef == null)
					return result;

				// The whole hierarchy is searched (searchOnlyInCurrentClass false), with argument
				// filtering as requested.
				IElementCollection signatures = FindMethodDeclarations(methodRef, methodCall.Arguments, false, filterByArguments);
				if (signatures != null && signatures.Count > 0)
					return signatures;

				// If no signature fits, qualified lookup runs again on the method name alone
				// without argument filtering, so a call with mismatched arguments still finds its
				// candidates.
				return FindDeclarationForQualifiedExpression(methodRef, out sourceType);
			}
			else if (expression is IIndexerExpression)
			{
				IIndexerExpression indexerExpression = (IIndexerExpression)expression;
				IElement indexer = FindIndexerDeclaration(indexerExpression);
				if (indexer != null)
					result.Add(indexer);
				return result;
			}
			else if (expression is IMemberInitializerExpression)
			{
				// A member initializer names a member of the object being created. In new Point {
				// X = 1 }, X is looked up inside whatever the enclosing creation expression
				// resolves to, using the initializer's signature part.
				IObjectCreationExpression newExpression = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
				if (newExpression == null)
					return null;
				IElement declaration = Resolve(newExpression);
				if (declaration == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(expression);
				return FindDeclarationsInContext(declaration, expression, signature);
			}
			// Reached by every other kind, and also by reference expressions whose qualified and
			// extension searches found nothing. The latter get a second lookup through the
			// overload that takes no filtering flag.
			return FindDeclarationForQualifiedExpression(expression, out sourceType);
		}

		/// <summary>
		/// Every declaration of the element's type in the project's files (one in each file); the
		/// element alone without a project or when no file declares it. Passing null returns the
		/// shared empty collection.
		/// </summary>
		public IElementCollection FindAllPartialDeclarations(IElement element)
		{
			if (element == null)
				return IElementCollection.Empty;
			IElementCollection declarations = new IElementCollection();
			IProjectElement project = GetProject(element);

			// Top level type without project. No partial classes are possible.
			if (project == null)
			{
				declarations.Add(element);
				return declarations;
			}

			ISourceFileCollection files = project.GetAllFiles();
			for (int i = 0; i < files.Count; i++)
			{
				// Case sensitivity follows the element's language, so in a case-insensitive
				// language a declaration spelled with different casing in another file still
				// counts.
				IElement declaration = LiteModelUtils.FindTypeOrNamespaceByLocation(files[i], element.FullName, IsLanguageCaseSensitive(element));
				if (declaration != null)
					declarations.Add(declaration);
			}
			// A type that no file declares (read from an assembly) is its own declaration.
			if (declarations.Count == 0)
				declarations.Add(element);
			return declarations;
		}

		/// <summary>
		/// Takes the first declaration in whatever order FindDeclarationForExpression produced.
		/// Returns null when that call gives null or an empty collection.
		/// </summary>
		public IElement FindFirstDeclaration(IExpression expression)
		{
			IElementCollection declarations = FindDeclarationForExpression(expression);
			if (declarations == null || declarations.Count == 0)
				return null;
			return declarations[0];
		}

		/// <summary>
		/// These overloads all end in the four-argument form. Passing arguments turns argument
		/// filtering on through the three-argument form, and the form without arguments passes null
		/// and turns filtering off.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments)
		{
			return FindMethodDeclarations(element, arguments, false);
		}

		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass)
		{
			// The cast to IExpression is needed to bind the three-argument IExpression overload.
			// Without it, the call would bind to this same method and recurse without end.
			return FindMethodDeclarations(element as IExpression, arguments, searchOnlyInCurrentClass);
		}

		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass)
		{
			return FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
		}

		public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass)
		{
			return FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
		}

		/// <summary>
		/// Appends each element not already in keys and records it there. Duplicates, judged by the
		/// Hashtable's equality, are skipped across repeated calls as long as the caller keeps
		/// passing the same keys with the same coll. First-seen order is kept, and any null
		/// argument makes the call a no-op.
		/// </summary>
		private void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements)
		{
			if (coll == null || keys == null || elements == null)
				return;
			int count = elements.Count;
			for (int i = 0; i < count; i++)
			{
				IElement element = elements[i];
				if (keys.ContainsKey(element))
					continue;

				keys.Add(element, null);
				coll.Add(element);
			}
		}

		/// <summary>
		/// Instance and inherited members win. Extension methods are consulted only when no
		/// instance member is found, so an extension with the same name is never returned alongside
		/// an instance method.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			if (element == null)
				return null;
			IElementCollection result = FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
			if (result != null && result.Count > 0)
				return result;

			return FindExtensionMethodDeclarations(element, arguments, filterByArguments);
		}

		public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments)
		{
			if (element == null)
				return null;
			return FindMethodOrDelegateDeclarations(FindDeclarationForExpression(element), arguments);
		}

		/// <summary>
		/// Each non-method declaration whose resolved type is a delegate is replaced in place by
		/// that delegate, so a field or variable of delegate type is filtered by the delegate's
		/// parameters. The caller's collection is therefore modified. Null or empty input returns
		/// null.
		/// </summary>
		public IElementCollection FindMethodOrDelegateDeclarations(IElementCollection elements, IExpressionCollection arguments)
		{
			if (elements == null)
				return null;
			if (elements.Count == 0)
				return null;
			for (int i = 0; i < elements.Count; i++)
			{
				IElement declaration = elements[i];
				if (declaration is IMethodElement)
					continue;
				IElement type = ResolveElementType(declaration);
				if (type == null)
					continue;
				if (type is IDelegateElement)
					elements[i] = type;
			}
			return FilterMembers(elements, arguments);
		}

		public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments)
		{
			if (element == null)
				return null;
			// The creation expression resolves to the type being constructed, and that type's
			// constructors become the candidates.
			IElement type = element.Resolve(this);
			if (type == null)
				return null;
			IElementCollection constructors = GetConstructorsFromType(type);
			return FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments)
		{
			if (element == null)
				return null;
			ITypeElement type = null;
			// this(...) looks in the initializer's own class and base(...) in its base class. Any
			// other target leaves type null, so the method returns null.
			switch (element.Target)
			{
				case InitializerTarget.ThisClass:
					type = FindThisClass(element) as ITypeElement;
					break;
				case InitializerTarget.Ancestor:
					type = FindBaseClass(element) as ITypeElement;
					break;
			}
			if (type == null)
				return null;
			IElementCollection constructors = GetConstructorsFromType(type);
			return FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments)
		{
			if (type == null)
				return null;
			IElementCollection constructors = GetConstructorsFromType(type);
			return FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments)
		{
			if (reference == null)
				return null;
			// The reference itself must name a type; a namespace or anything else that is not an
			// ITypeElement gives null.
			ITypeElement type = FindTypeOrNamespace(reference) as ITypeElement;
			if (type == null)
				return null;
			IElementCollection constructors = GetConstructorsFromType(type);
			return FilterMembers(constructors, arguments);
		}

		/// <summary>
		/// True when target's member overrides declaration's member. Target's type must descend
		/// from declaration's type, and both members are first reduced to their base members, which
		/// must then match as declarations. Any null, a non-member, or a target type outside the
		/// hierarchy gives false.
		/// </summary>
		public bool IsDeclarationOverriden(IElement declaration, IElement target)
		{
			if (declaration == null || target == null)
				return false;
			if (!ElementFilters.IsMember(declaration))
				return false;
			IMemberElement sourceMember = declaration as IMemberElement;
			if (sourceMember == null)
				return false;

			IMemberElement targetMember = target as IMemberElement;
			if (targetMember == null)
				return false;
			ITypeElement sourceParentType = declaration.ParentType;
			ITypeElement targetParentType = target.ParentType;
			if (sourceParentType == null || targetParentType == null)
				return false;
			if (!targetParentType.DescendsFrom(sourceParentType))
				return false;

			// GetBaseMember returns null for a member marked new, so a hiding member never counts
			// as an override here.
			IMemberElement actualSourceMember = GetBaseMember(sourceMember);
			IMemberElement actualTargetMember = GetBaseMember(targetMember);
			if (actualSourceMember == null || actualTargetMember == null)
				return false;

			return LiteModelUtils.DeclarationsMatch(this, actualSourceMember, actualTargetMember, false);
		}

		/// <summary>
		/// Walks toward the member that starts the override chain. The order of checks matters: a
		/// member that passes the virtual check or is abstract is its own base, even if it is also
		/// marked new. A new member that is neither gives null, and a member with no parent type is
		/// its own base.
		/// </summary>
		public IMemberElement GetBaseMember(IMemberElement target)
		{
			if (target == null)
				return null;

			if (CheckBaseMemberVirtualModifier(target))
				return target;

			if (target.IsAbstract)
				return target;

			if (target.IsNew)
				return null;

			ITypeElement type = GetParentType(target);
			if (type == null)
				return target;

			// The search continues in the parent type's hierarchy through the two-argument
			// overload.
			return GetBaseMember(type, target);
		}

		public IElement FindMatchingMember(IElementCollection members, IMemberElement member)
		{
			return FindMatchingMember(members, member, false);
		}

		/// <summary>
		/// Returns the first member whose parameters match, in collection order.
		/// ignoreInterfaceName is handed to SignatureHelper, and entries that are not members are
		/// skipped.
		/// </summary>
		public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName)
		{
			if (members == null || members.Count == 0)
				return null;
			int count = members.Count;
			for (int i = 0; i < count; i++)
			{
				IMemberElement item = members[i] as IMemberElement;
				if (item == null)
					continue;
				if (SignatureHelper.SignaturesMatch(this, item as IWithParameters, member as IWithParameters, ignoreInterfaceName))
					return item;
			}
			return null;
		}

		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member)
		{
			return FindMatchingMembers(members, member, false);
		}

		/// <summary>
		/// Null or empty input gives null, while input with no match gives an empty collection.
		/// Members with parameters are compared by signature. The rest, such as fields, are
		/// compared by signature-part text, case-insensitively when the item's language is, so
		/// Count matches count in such a language.
		/// </summary>
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName)
		{
			if (members == null || members.Count == 0)
				return null;
			IElementCollection result = new IElementCollection();
			int count = members.Count;
			for (int i = 0; i < count; i++)
			{
				IMemberElement item = members[i] as IMemberElement;
				if (item == null)
					continue;
				IWithParameters withParamsFromMember = item as IWithParameters;
				IWithParameters withParamsFromAnotherMember = member as IWithParameters;
				if (withParamsFromMember != null && withParamsFromAnotherMember != null)
				{
					if (SignatureHelper.SignaturesMatch(this, withParamsFromMember, withParamsFromAnotherMember, ignoreInterfaceName))
						result.Add(item);
				}
				else
				{
					string signature = LiteModelUtils.GetSignaturePart(item);
					string compareSignature = LiteModelUtils.GetSignaturePart(member);
					if (String.Compare(signature, compareSignature, !IsLanguageCaseSensitive(item)) == 0)
						result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps only the interfaces among the direct base types from ResolveBaseTypes, in their
		/// original order. A null type or null bases give an empty list.
		/// </summary>
		public ArrayList ResolveAncestorInterfaces(ITypeElement type)
		{
			ArrayList result = new ArrayList();
			if (type == null)
				return result;
			ITypeElement[] bases = ResolveBaseTypes(type);
			if (bases == null)
				return result;
			int count = bases.Length;
			for (int i = 0; i < count; i++)
				if (bases[i] is IInterfaceElement)
					result.Add(bases[i]);
			return result;
		}

		/// <summary>
		/// Returns null for System.Object, which has no ancestor. Every enumeration's ancestor is
		/// System.Enum. If no ancestor is found, the result falls back to System.ValueType for a
		/// struct and to System.Object for any other type.
		/// </summary>
		public IElement ResolveTypeAncestor(ITypeElement type)
		{
			if (type == null)
				return null;
			if (IsSystemObject(type))
				return null;
			if (type is IEnumerationElement)
				return ResolveType(type, "System.Enum");
			IElement typeAncestor = null;
			// The declared primary ancestor is resolved directly first. If that fails and it has a
			// name, its full signature is resolved as a type name from this type's context.
			if (type.PrimaryAncestor != null)
				typeAncestor = type.PrimaryAncestor.Resolve(this);
			if(typeAncestor == null && type.PrimaryAncestor != null && type.PrimaryAncestor.Name != null && type.PrimaryAncestor.Name.Length > 0)
				typeAncestor = ResolveType(type, type.PrimaryAncestor.FullSignature);
			if (typeAncestor != null)
				return typeAncestor;

			// In C#, any type can have Ancestors. In VB ancestors can only exist in classes

			LiteTypeReferenceExpressionCollection ancestors = new LiteTypeReferenceExpressionCollection();
			// Without a primary ancestor, classes and structs search their secondary ancestors,
			// first as references and then by their full-signature strings. Interfaces take only
			// the reference search.
			if (type.ElementType == LanguageElementType.Class || type.ElementType == LanguageElementType.Struct)
			{
				ancestors.AddRange(type.SecondaryAncestors);
				typeAncestor = FindAncestorClassOrStruct(type, ancestors);
				if (typeAncestor == null)
					typeAncestor = FindAncestorClassOrStruct(type, GetReferenceFullSignatures(type.SecondaryAncestors));
				if (typeAncestor != null)
					return typeAncestor;
			}
			else if (type.ElementType == LanguageElementType.Interface)
			{
				ancestors.AddRange(type.SecondaryAncestors);
				typeAncestor = FindAncestorInterface(type, ancestors);
				if (typeAncestor != null)
					return typeAncestor;
			}
			// When nothing is found, the fallback ancestor depends on the kind of type:
			// System.ValueType for a struct, System.Object for anything else.
			if (type.ElementType == LanguageElementType.Struct)
				return ResolveSystemValueType(type);
			return ResolveSystemObject(type);
		}

		public ITypeElement[] ResolveBaseTypes(ITypeElement type)
		{
			// A null from the cache is treated as "not cached": base types are computed and stored
			// for the type, so later calls for the same type reuse the stored array.
			ITypeElement[] result = GetBaseTypesFromCache(type);
			if (result != null)
				return result;
			result = ResolveBaseTypesInternal(type);
			AddToBaseTypesCache(type, result);
			return result;
		}
		
		public ITypeElement[] ResolveAllBaseTypes(ITypeElement type)
		{
			ArrayList result = new ArrayList();
			// visited is handed to the recursive overload, which gathers base types beyond the
			// direct ones and uses it to track types already seen.
			Hashtable visited = new Hashtable();
			ResolveAllBaseTypes(result, visited, type);
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}

		public ArrayList ResolveList(IElement element, StringCollection simpleNames)
		{
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0)
				return result;
			// Blank names are skipped and names that fail to resolve are dropped. The result can
			// therefore be shorter than simpleNames, and its positions do not line up with the
			// input.
			for (int i = 0; i < simpleNames.Count; i++)
			{
				string simpleName = simpleNames[i];
				if (simpleName == null || simpleName.Length == 0)
					continue;
				IElement item = ResolveFirst(element, simpleName);
				if (item != null)
					result.Add(item);
			}
			return result;
		}

		public IElement ResolveFirst(IElement start, string fullName)
		{
			return ResolveFirst(start, fullName, false);
		}

		public IElement ResolveFirst(IElement start, string fullName, bool isNamespace)
		{
			// Keeps only the first of the matches, in the order Resolve returned them.
			ArrayList result = Resolve(start, fullName, isNamespace);
			if (result == null || result.Count == 0)
				return null;
			return (IElement)result[0];
		}

		public IElement ResolveElementType(IElement element)
		{
			if (element == null)
				return null;
			// A type or namespace is its own type. Anything else, such as a variable or member, is
			// mapped to its declared type by ResolveElementType internal lookup.
			if (LiteModelUtils.IsTypeDeclaration(element))
				return element;

			if (LiteModelUtils.IsNamespace(element))
				return element;

			return ResolveElementTypeInternal(element);
		}

		/// <summary>
		/// True when start is qualified by a reference that resolves to a type or namespace, such
		/// as Outer in Outer.Inner.
		/// </summary>
		private bool HasNamespaceOrTypeReferenceSource(IElement start)
		{
			if (start == null)
				return false;
			IReferenceExpression reference = start as IReferenceExpression;
			if (reference == null)
				return false;
			IReferenceExpression source = reference.Source as IReferenceExpression;
			if (source == null)
				return false;
			return ElementFilters.IsTypeOrNamespace(FindFirstElementDeclaration(source));
		}

		/// <summary>
		/// Decides whether start, which resolved to type, names the type itself rather than a
		/// member. A type-reference expression always does, and a local never does. For a type, the
		/// answer is true when the qualifier is a type or namespace, when no member has the same
		/// name, or when such a member is itself a type. Otherwise a member returning the type
		/// makes the name ambiguous, and the element accessed next decides.
		/// </summary>
		public bool IsTypeReference(IElement type, IElement start)
		{
			if (type == null || start == null)
				return false;
			if (start is ITypeReferenceExpression)
				return true;
			if (ElementFilters.IsLocal(type))
				return false;
			string signature = LiteModelUtils.GetSignaturePart(type);
			string parentReferenceExpressionName = GetParentReferenceExpressionName(start);

			// start resolved to a type. Visible members sharing its name are examined to see
			// whether one could be meant instead.
			if (ElementFilters.IsType(type))
			{
				if (HasNamespaceOrTypeReferenceSource(start))
					return true;
				IElementCollection members = FindAllMembersExceptConstructors(start, null, signature);
				if (members == null || members.Count == 0)
					return true;

				IElementCollection typeMembers = ElementFilters.Type.Apply(members);
				if (typeMembers != null && typeMembers.Count > 0)
					return true;

				// Only a same-named member whose return type is this type makes the name
				// ambiguous; without one the name is not treated as the type.
				IElement member = FindMemberByReturnType(members, type);

				if (member == null)
					return false;

				// With no accessed element after the name there is nothing to decide by, so false
				// is returned.
				if (parentReferenceExpressionName == null || parentReferenceExpressionName.Length == 0)
					return false;

				IElementCollection accessedElements = FindAllMembers(type, null, parentReferenceExpressionName);
				return ContainsTypeAccessedElement(accessedElements);
			}
			else
			{
				// start resolved to a member. It counts as a type reference only if the member's
				// type has the same name and the element accessed next is one
				// ContainsTypeAccessedElement accepts.
				IElement elementType = ResolveElementType(type);
				if (elementType == null)
					return false;
				bool isCaseSensitive = LiteModelUtils.IsCaseSensitive(start);
				if (!LiteModelUtils.NamesMatch(elementType, signature, isCaseSensitive))
					return false;
				if (parentReferenceExpressionName == null || parentReferenceExpressionName.Length == 0)
					return false;
				IElementCollection accessedElements = FindAllMembers(elementType, null, parentReferenceExpressionName);
				return ContainsTypeAccessedElement(accessedElements);
			}
		}

		/// <summary>
		/// Takes explicit case sensitivity. The public overload below derives it from the start
		/// element's language.
		/// </summary>
		private ITypeElement ResolveCoreType(string typeName, bool isCaseSensitive)
		{
			return FindElementInCoreAssembly(typeName, isCaseSensitive);
		}

		public ITypeElement ResolveCoreType(IElement start, string typeName)
		{
			return FindElementInCoreAssembly(typeName, IsLanguageCaseSensitive(start));
		}

		public ITypeElement ResolveSystemObject(IElement start)
		{
			return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object));
		}

		public ITypeElement ResolveSystemString(IElement start)
		{
			return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String));
		}

		public ITypeElement ResolveSystemArray(IElement start)
		{
			return ResolveCoreType(start, "System.Array");
		}

		public ITypeElement ResolveSystemValueType(IElement start)
		{
			return ResolveCoreType(start, "System.ValueType");
		}

		public ITypeElement ResolveSystemEnumType(IElement start)
		{
			return ResolveCoreType(start, "System.Enum");
		}

		public ITypeElement ResolveSystemDelegateType(IElement start)
		{
			return ResolveCoreType(start, "System.Delegate");
		}

		public ITypeElement ResolveSystemMultiCastDelegateType(IElement start)
		{
			return ResolveCoreType(start, "System.MulticastDelegate");
		}

		public ITypeElement ResolveSystemNullable(IElement start)
		{
			// Generic core types use metadata names with a backtick and arity, so Nullable<T> is
			// System.Nullable`1.
			return ResolveCoreType(start, "System.Nullable`1");
		}

		public ITypeElement ResolveSystemGenericIEnumerable(IElement start)
		{
			return ResolveCoreType(start, "System.Collections.Generic.IEnumerable`1");
		}

		public IElement ResolveType(ITypeReferenceExpression typeRef)
		{
			return ResolveExpression(typeRef);
		}

		/// <summary>
		/// If start is itself a type declaration with that name, start is returned. Otherwise the
		/// name is rewritten to its full form for start's language. Within a project, primitive
		/// names resolve from the core assembly and other names through alias, type and namespace
		/// lookup. Without a project, all names take the alias lookup.
		/// </summary>
		public IElement ResolveType(IElement start, string typeName)
		{
			if (start == null || typeName == null || typeName.Length == 0)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			if (LiteModelUtils.IsTypeDeclaration(start) && LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, isCaseSensitive))
				return start;
			IProjectElement project = GetProject(start);
			IElement result = null;
			string languageID = LanguageService.GetLanguageID(start);
			string correctTypeName = LanguageService.GetFullTypeName(typeName, languageID);
			if (project != null)
			{
				if (PrimitiveTypeUtils.IsPrimitiveType(correctTypeName))
					result = ResolveCoreType(correctTypeName, isCaseSensitive);
				else
					result = FindAliasOrTypeOrNamespace(start, correctTypeName);
			}
			else if (project == null)
			{
				result = FindAliasOrTypeOrNamespace(start, correctTypeName);
			}
			else
			{
				result = FindInProjectByFullName(start, correctTypeName, isCaseSensitive);
			}
			return result;
		}

		public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames)
		{
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0)
				return result;
			for (int i = 0; i < simpleNames.Count; i++)
			{
				string simpleName = simpleNames[i];
				if (simpleName == null || simpleName.Length == 0)
					continue;
				// Only resolutions that are type elements are kept; a name resolving to a
				// namespace is dropped.
				ITypeElement item = ResolveType(element, simpleName) as ITypeElement;
				if (item != null)
					result.Add(item);
			}
			return result;
		}

		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases)
		{
			ArrayList result = new ArrayList();
			if (element == null || bases == null || bases.Length == 0)
				return result;
			int count = bases.Length;
			for (int i = 0; i < count; i++)
			{
				ITypeReferenceExpression reference = bases[i];
				if (reference == null)
					continue;
				// ResolveExpression is tried first, then the reference's own Resolve. Unlike the
				// string overload, results are not filtered to type elements.
				IElement resolved = ResolveExpression(reference);
				if (resolved == null)
					resolved = reference.Resolve(this);
				if (resolved != null)
					result.Add(resolved);
			}
			return result;
		}

		/// <summary>
		/// Copies the collection into an array for the array overload. A null collection gives an
		/// empty list.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases)
		{
			if (bases == null)
				return new ArrayList();
			ITypeReferenceExpression[] baseArray = new ITypeReferenceExpression[bases.Count];
			for (int i = 0; i < bases.Count; i++)
			{
				baseArray[i] = bases[i];
			}
			return ResolveBaseTypesList(element, baseArray);
		}

		private IElement TryResolveMethodGroupType(IExpression expression)
		{
			if (expression == null)
				return null;
			// The method group itself only acts as a gate. The returned type is the delegate that
			// MemberWithParametersSearcher finds expected in the surrounding context.
			IElement methodGroup = ResolveMethodGroup(expression);
			if (methodGroup == null)
				return null;
			return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
		}

		/// <summary>
		/// A name used as a method group resolves to the delegate its context expects. Otherwise
		/// the declaration is found by qualified lookup, or by extension methods (filtered, with no
		/// arguments) when the qualifier resolved. The first declaration is then mapped to its
		/// type.
		/// </summary>
		public IElement Resolve(IElementReferenceExpression expression)
		{
			if (expression == null)
				return null;
			IElement methodGroupType = TryResolveMethodGroupType(expression);
			if (methodGroupType != null)
				return methodGroupType;
			IElement element = null;
			IElementCollection declarations = FindDeclarationForQualifiedExpression(expression, out element);
			if (declarations == null || declarations.Count == 0)
			{
				if (element != null)
					declarations = FindExtensionMethodDeclarations(expression, null, true);				
			}
			if (declarations == null || declarations.Count == 0)
				return null;
			IElement firstElement = declarations[0];
			// for example a namespace should be returned itself
			return ResolveElementType(firstElement);
		}

		public ArrayList Resolve(IElement start, string fullName)
		{
			return Resolve(start, fullName, false);
		}

		/// <summary>
		/// After SourceModelUtils.ReplaceAccessOperators, the name is split on dots and resolved
		/// part by part. For A.B.C, A is found from start, B inside A's declarations and C inside
		/// B's. If the chain ends empty or null, ResolveUsingFullName tries the whole name. A null
		/// or empty name gives null, not an empty list.
		/// </summary>
		public ArrayList Resolve(IElement start, string fullName, bool isNamespace)
		{
			if (fullName == null || fullName == String.Empty)
				return null;
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
			IElementCollection declarations = new IElementCollection();
			string[] parts = fullName.Split('.');
			string fullNamePart = String.Empty;
			for (int i = 0; i < parts.Length; i++)
			{
				fullNamePart = parts[i];
				if (i == 0)
					declarations = FindDeclarations(start, start as IExpression, fullNamePart, isNamespace);
				else
					declarations = FindDeclarationsInContext(declarations, start as IExpression, fullNamePart);
			}

			ArrayList result = null;
			if (declarations != null)
				result = new ArrayList(declarations);

			if (result == null || result.Count == 0)
				result = ResolveUsingFullName(start, fullName);
			return result;
		}

		/// <summary>
		/// The method at the root of the project's files (or in a root extern block) whose
		/// signature matches the prototype and whose name qualifier names the prototype's type.
		/// </summary>
		public IMethodElement FindRealization(IMethodPrototypeElement prototype)
		{
			if (prototype == null)
				return null;
			IProjectElement project = GetProject(prototype);
			if (project == null)
				return null;
			ITypeElement type = GetParentType(prototype);
			IElementCollection members = new IElementCollection();
			// Only files that FilterDiskFiles selects for the prototype's name are scanned,
			// collecting candidates by the prototype's signature part.
			foreach (FilteredSourceFile file in project.FilterDiskFiles(prototype.Name))
				CollectPrototypeMembers(members, file.File.Children, LiteModelUtils.GetSignaturePart(prototype));
			// Candidates must be methods. When the prototype has a parent type, a candidate's name
			// qualifier must equal that type's simple name exactly, compared case-sensitively.
			PredicateElementFilter realizations = new PredicateElementFilter(element => element.ElementType == LanguageElementType.Method && (type == null || (((IMemberElement)element).NameQualifier != null && ((IMemberElement)element).NameQualifier.Name == type.Name)));
			// Signature matching ignores interface names, and the first match in collection order
			// is returned.
			return FindMatchingMember(realizations.Apply(members), prototype, true) as IMethodElement;
		}

		/// <summary>
		/// The prototypes of a C++ definition: those in its namespace, else in the namespaces
		/// around it, else at the root of the project's files.
		/// </summary>
		public IMemberElement[] FindPrototypes(IMemberElement member)
		{
			// Search widens step by step and stops at the first scope that gives a non-empty
			// result.
			IMemberElement[] result = FindPrototypesInCurrentNamespace(member);
			if (result == null || result.Length == 0)
				result = FindPrototypesInParentNamespaces(member);
			if (result == null || result.Length == 0)
				result = FindPrototypesInDefaultNamespace(member);
			return result;
		}

		private ITypeElement FindAttributeDeclaration(IAttributeElement attribute, string name)
		{
			IElementCollection declarations = null;
			// An unqualified attribute is looked up from the attribute's own position. A qualified
			// one is looked up inside whatever its qualifier resolves to.
			IExpression qualifier = attribute.Qualifier;
			if (qualifier == null)
			{
				declarations = FindDeclarations(attribute, null, name);
				if (declarations == null || declarations.Count == 0)
					return null;
			}
			else
			{
				IElementCollection elements = FindDeclarationForExpression(qualifier);
				declarations = FindDeclarationsInContext(elements, qualifier, name);
				if (declarations == null || declarations.Count == 0)
					return null;
			}
			return GetAttributeDeclaration(declarations);
		}

		private ITypeElement GetAttributeDeclaration(IElementCollection coll)
		{
			if (coll == null || coll.Count == 0)
				return null;
			// Only the first declaration is checked. If it is not a type that Is System.Attribute,
			// the result is null even when a later declaration would qualify.
			ITypeElement type = coll[0] as ITypeElement;
			if (type == null || !type.Is("System.Attribute"))
				return null;
			return type;
		}

		public IElement FindAttributeDeclaration(IElement element)
		{
			if (element == null)
				return null;
			if (!(element is IAttributeElement))
				return null;
			IAttributeElement attr = (IAttributeElement)element;

			// Three spellings from FormAttributeName are tried in turn: the name as written, with
			// the suffix appended if absent, and with the suffix always appended. A later spelling
			// is skipped when it equals the name as written. This lets a short attribute name
			// reach a class whose name carries the suffix.
			string attributeName = FormAttributeName(attr, AttributeSyffixAppendOptions.DoNotAppend);
			ITypeElement declaration = FindAttributeDeclaration(attr, attributeName);
			if (declaration != null)
				return declaration;

			string attributeNameWithSuffix = FormAttributeName(attr, AttributeSyffixAppendOptions.AppendIfAbsent);
			if (attributeNameWithSuffix != attributeName)
			{
				declaration = FindAttributeDeclaration(attr, attributeNameWithSuffix);
				if (declaration != null)
					return declaration;
			}

			string attributeNameWithSuffixAlwaysAdded = FormAttributeName(attr, AttributeSyffixAppendOptions.Always);
			if (attributeNameWithSuffixAlwaysAdded == attributeName)
				return null;
			return FindAttributeDeclaration(attr, attributeNameWithSuffixAlwaysAdded);
		}

		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments)
		{
			// Forwards to the three-argument overload with its flag set to true.
			return FilterMembers(members, arguments, true);
		}

		public IElement Resolve(IAddressOfExpression expression)
		{
			if (expression == null)
				return null;
			IExpression e = expression.Expression;
			if (e == null)
				return null;
			// The operand's declared type is the base of the result.
			IElement element = e.Resolve(this);
			IElement elementType = ResolveElementType(element);
			ILanguageService languageService = ParserServices.LanguageService;
			// Without implicit pointers, the result is a new pointer-style type reference to the
			// operand's type, carrying const and volatile from the operand's declaration. With
			// implicit pointers, only value types are wrapped; other types are returned unchanged.
			if (!languageService.SupportsImplicitPointers())
			{
				ITypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(elementType, true, false);
				SetConstVolatileProperties(typeRef as LitePointerTypeReferenceExpression, e);
				return typeRef;
			}

			if (CodeAnalysis.DefaultValueGenerator.IsValueType(elementType as ITypeElement))
				return LiteModelUtils.CreateTypeReferenceExpression(elementType, true, false);

			return elementType;
		}

		/// <summary>
		/// Copies qualifiers from the operand's variable declaration onto the pointer reference;
		/// IsConstVolatile sets both. A non-pointer reference, a null operand or a declaration that
		/// is not a BaseVariable leaves everything unchanged.
		/// </summary>
		private void SetConstVolatileProperties(LitePointerTypeReferenceExpression pointerExp, IExpression innerExpression)
		{
			if (pointerExp == null || innerExpression == null)
				return;
			BaseVariable v = GetDeclaration(innerExpression) as BaseVariable;
			if (v == null)
				return;
			if (v.IsConst)
			{
				pointerExp.IsConst = true;
			}
			if (v.IsVolatile)
			{
				pointerExp.IsVolatile = true;
			}
			if (v.IsConstVolatile)
			{
				pointerExp.IsConst = true;
				pointerExp.IsVolatile = true;
			}
		}

		/// <summary>
		/// An element-type marker with no base type means the element type must be inferred from
		/// the initializers, as in an array creation written without an element type.
		/// </summary>
		private bool IsImplicitArrayType(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return false;
			return typeRef.HasElementType && typeRef.BaseType == null;
		}

		private IElement ResolveImplicitArrayType(IArrayCreateExpression expression)
		{
			if (expression == null)
				return null;
			IArrayInitializerExpression initializer = expression.Initializer;
			if (initializer == null)
				return null;
			IExpressionCollection initializers = initializer.Initializers;
			// The element type is the best common type of all initializer values. With no
			// initializer, or no common type, the result is null.
			TypeInference typeInference = new TypeInference();
			ITypeReferenceExpression bestType = typeInference.InferBestCommonType(initializers, this);

			if (bestType == null)
				return null;

			ITypeElement type = ResolveType(bestType) as ITypeElement;
			return CreateArrayType(expression, type);
		}

		private IElement CreateArrayType(IArrayCreateExpression expression, ITypeElement type)
		{
			if (type == null)
				return null;
			// Rank equals the number of dimension expressions: new int[2,3] has two and gives rank
			// 2. An array sized only by its initializer has none and gets rank 1.
			int rank = 1;
			IExpressionCollection dims = expression.Dimensions;
			if (dims != null && dims.Count > 0)
				rank = dims.Count;
			return LiteModelUtils.CreateArrayType(type, rank);
		}

		public IElement Resolve(IArrayCreateExpression expression)
		{
			if (expression == null)
				return null;
			IExpression exp = expression.BaseType;
			if (exp == null)
				return null;

			ITypeReferenceExpression typeRef;
			if (exp is ITypeReferenceExpression)
			{
				typeRef = (ITypeReferenceExpression)exp;
				// A base type already marked as an array element type or nullable is the result
				// itself, unless its element type still has to be inferred.
				if (typeRef.HasElementType || typeRef.IsNullable)
				{
					if (IsImplicitArrayType(typeRef))
						return ResolveImplicitArrayType(expression);
					return typeRef;
				}
			}
			ITypeElement type = exp.Resolve(this) as ITypeElement;
			return CreateArrayType(expression, type);
		}

		public IElement Resolve(IArgumentDirectionExpression expression)
		{
			if (expression == null)
				return null;
			IExpression e = expression.Expression;
			if (e == null)
				return null;
			IElement element = e.Resolve(this);
			return ResolveElementType(element);
		}

		public IElement Resolve(IAssignmentExpression expression)
		{
			if (expression == null)
				return null;
			// An assignment takes the type of its left side, not its right.
			IExpression leftSide = expression.LeftSide;
			if (leftSide == null)
				return null;
			IElement element = leftSide.Resolve(this);
			return ResolveElementType(element);
		}

		public IElement Resolve(ICheckedExpression expression)
		{
			if (expression == null)
				return null;
			IExpression exp = expression.Expression;
			if (exp == null)
				return null;
			IElement element = exp.Resolve(this);
			return ResolveElementType(element);
		}

		public IElement Resolve(IDefaultValueExpression expression)
		{
			if (expression == null)
				return null;
			ITypeReferenceExpression typeRef = expression.TypeReference;
			if (typeRef == null)
				return null;
			IElement type = typeRef.Resolve(this);
			return ResolveElementType(type);
		}

		/// <summary>
		/// Always returns null, so an array initializer on its own never resolves to a type.
		/// </summary>
		public IElement Resolve(IArrayInitializerExpression expression)
		{
			// not found in model
			return null;
		}

		public IElement Resolve(IAnonymousMethodExpression expression)
		{
			return ResolveLambdaType(expression);
		}

		public IElement Resolve(ILambdaExpression expression)
		{
			return ResolveLambdaType(expression);
		}

		public IElement Resolve(IConditionalExpression expression)
		{
			if (expression == null)
				return null;
			IExpression trueExp = expression.TrueExpression;
			IElement trueType = null;
			if (trueExp != null)
				trueType = trueExp.Resolve(this);
			IExpression falseExp = expression.FalseExpression;
			IElement falseType = null;
			if (falseExp != null)
				falseType = falseExp.Resolve(this);
			// When both branches resolve, the type is the one both convert to (the true branch's
			// when there is none); a branch that fails to resolve is skipped.
			if (trueType == null)
				return ResolveElementType(falseType);
			if (falseType == null)
				return ResolveElementType(trueType);
			return ResolveElementType(TypeInference.GetBestCommonType(this, trueType, falseType) ?? trueType);
		}

		public IElement Resolve(IUncheckedExpression expression)
		{
			if (expression == null)
				return null;
			IExpression exp = expression.Expression;
			if (exp == null)
				return null;
			IElement element = exp.Resolve(this);
			return ResolveElementType(element);
		}

		public IElement Resolve(ILogicalInversionExpression expression)
		{
			if (expression == null)
				return null;

			// A user-defined unary operator's result wins. Otherwise the result is the operand's
			// own type, and bool only when there is no operand.
			IElement result = ResolveUnaryOperatorExpression(expression);
			if (result != null)
				return result;

			IExpression leftExpression = expression.Expression;
			if (leftExpression == null)
				return Resolve(expression, PrimitiveType.Bool);

			return leftExpression.Resolve(this);
		}

		public IElement Resolve(ILogicalOperationExpression expression)
		{
			if (expression == null)
				return null;

			// A user-defined operator's result wins. Otherwise the left side's type is used, and
			// bool only when the left side is missing.
			IElement result = ResolveBinaryOperatorExpression(expression);
			if (result != null)
				return result;

			IExpression leftExpression = expression.LeftSide;
			if (leftExpression == null)
				return Resolve(expression, PrimitiveType.Bool);
			return leftExpression.Resolve(this);
		}

		public IElement Resolve(IRelationalOperationExpression expression)
		{
			if (expression == null)
				return null;

			// A user-defined operator's result wins; otherwise a relational operation is always
			// bool.
			IElement result = ResolveBinaryOperatorExpression(expression);
			if (result != null)
				return result;

			return Resolve(expression, PrimitiveType.Bool);
		}

		public IElement Resolve(IParenthesizedExpression expression)
		{
			if (expression == null)
				return null;
			IExpression exp = expression.Expression;
			if (exp == null)
				return null;
			IElement element = ResolveExpression(exp);
			return ResolveElementType(element);
		}

		/// <summary>
		/// Builds a property for an anonymous type, named after the expression. A member
		/// initializer is typed by its value. Any other expression, as in a projection initializer,
		/// is typed by itself. The resolved type is recorded on the wrapper alongside the created
		/// type reference.
		/// </summary>
		private LiteMemberElement GetAnonymousTypeMember(IExpression expression)
		{
			if (expression == null)
				return null;
			string name = expression.Name;

			IElement memberType = null;
			IMemberInitializerExpression initializer = expression as IMemberInitializerExpression;
			if (initializer != null)
			{
				IExpression value = initializer.Value;
				if (value != null)
					memberType = ResolveExpression(value);
			}
			else
				memberType = ResolveExpression(expression);

			LiteTypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(memberType) as LiteTypeReferenceExpression;
			LiteTypeReferenceExpressionWrapper typeRefWrapper = new LiteTypeReferenceExpressionWrapper(typeRef);
			typeRefWrapper.ResolvedType = memberType;
			return new LitePropertyElement(name, typeRefWrapper);
		}
		#endregion
	}
}
