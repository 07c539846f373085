/*
 * Resolves a name or expression to the declarations it refers to. The FindDeclarations overloads
 * take a lock on the resolver and, when no expression is given and a declarations cache exists,
 * consult that cache before calling SearchForDeclarations. SearchForDeclarations tries a fixed
 * sequence of lookups and stops at the first that yields anything: aliases, this/base, locals,
 * using declarations, type parameters, members, namespaces, included files, modules and imported
 * types. Qualified expressions are handled by FindQualifiedExpressionDeclaration, which resolves
 * the qualifier to a context and searches it with FindDeclarationsInContext. Further helpers find
 * inherited parameterless constructors, method prototypes, the declared type of an element, and
 * implicit element types, which are memoized in _ImplicitElements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using VSLangProj;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		#region Methods

		#region search

		/// <summary>
		/// Returns null for a null start or a null or empty name; otherwise it returns a
		/// collection, possibly empty, from the first step that finds anything. Because the steps
		/// are ordered, earlier ones shadow later ones. For example, a local variable wins over a
		/// class member of the same name, and a class member wins over a type in the current
		/// namespace.
		/// </summary>
		private IElementCollection SearchForDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArguments)
		{
            // A missing name gives null rather than an empty collection, and callers going through
            // FindDeclarations see that null.
            if (start == null || name == null || name == string.Empty)
                return null;

			// This empty collection is what gets returned when no step matches and the
			// query-expression fallback at the end does not apply. Steps 9 to 11 can replace it
			// with null.
			IElementCollection result = new IElementCollection();
			IElement resultElement = null;

            // 1. Try to find alias or built-in type or namespace
            if ((start.Parent is ISourceFile) || (start.Parent is INamespaceReference))
            {
                // This early alias/type/namespace lookup runs only when start sits directly in a
                // source file or a namespace reference. A name in such a place is resolved before
                // any local or member lookup is tried.
                resultElement = FindAliasOrTypeOrNamespace(start, name);
                if (resultElement != null)
                {
                    // Every single-element hit is passed through the generic activator together
                    // with expr before it is wrapped in the result. The later steps follow the
                    // same pattern.
                    resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
                    result.Add(resultElement);
                    return result;
                }
            }

            // 2. Try to find this / base references
            if ((expr is IBaseReferenceExpression) || (expr is IThisReferenceExpression))
            {
                // For this/base expressions, the containing class is tried before the base class.
                // The search falls through to the ordinary steps if neither is found.
                resultElement = FindThisClass(start, name);
                if (resultElement != null)
                {
                    resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
                    result.Add(resultElement);
                    return result;
                }
                resultElement = FindBaseClass(start, name);
                if (resultElement != null)
                {
                    resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
                    result.Add(resultElement);
                    return result;
                }
            }

			// 3. Try to find local declaration
			resultElement = FindLocalVariable(start, name);
			// A local whose match is start itself is ignored, so an element never resolves to
			// itself here, and the search goes on to the later steps.
			if (resultElement != null && resultElement != start)
			{
                GenericElementActivator.ActivateGenericElementIfNeeded(resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			// 4. Try to find using declaration
			resultElement = FindInUsingDeclaration(start, expr, name);
			if (resultElement != null)
			{
                resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			//5. Try to find generic type parameter
			resultElement = FindTypeParameter(start, name);
			if (resultElement != null)
			{
                resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			//6. Try to find master declaration
			resultElement = FindMasterDeclaration(expr, name);
			if (resultElement != null)
			{
                resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			// 7. Find members
			IElementCollection members = null;
			// Member lookup is attempted only when CanSearchMembers accepts expr. Otherwise the
			// search goes straight to the namespace steps.
			bool searchMembers = CanSearchMembers(expr);

			if (searchMembers)
			{
				// 7.1 Find in the current class
				ITypeElement type = expr as ITypeElement;
				// When expr is itself a type element, that type is the scope for the member
				// search. Otherwise the type enclosing start is used.
				if (type == null)
					type = GetParentType(start);

                members = FindAllMembers(type, expr, name, isNamespace, filterByArguments);
                // If the first member is rejected by the checks below, the members are discarded.
                // Control then continues into the namespace steps instead of returning.
                if (members != null && members.Count != 0)
                {
                    IElement elem = members[0];
                    // A type reference can only bind to a type or namespace, so a member hit whose
                    // first element is anything else is ignored and the search continues; so is a
                    // constructor, whose name is its class's and which no name binds to.
                    if (expr as ITypeReferenceExpression != null)
                    {
						if (ElementFilters.IsTypeOrNamespace(elem))
							return members;
					}
                    else if (!ElementFilters.IsConstructor(elem))
						return members;
				}

			}

			// A namespace search skips steps 7.2 to 7.4 and steps 9 to 11. Only alias, type and
			// namespace lookups, included files and file-level usings are tried for it.
			if (!isNamespace)
			{
				// 7.2 Find in the current namespace
				members = FindMembersInTheCurrentNamespace(start, name);
				if (members != null && members.Count != 0)
				{
                    // Multi-element results from namespace lookups are activated and filtered by
                    // arguments as a whole collection, not one element at a time.
                    return ActivateAndFilterByArguments(members, expr, filterByArguments);
				}
				members = FindMembersInParentNamespaces(start, name);
				if (members != null && members.Count != 0)
				{
					return ActivateAndFilterByArguments(members, expr, filterByArguments);
				}
				// 7.3 Find in the namespaces used in the current file
				resultElement = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
				if (resultElement != null)
				{
					resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
					result.Add(resultElement);
					return result;
				}
				// 7.4 Find in the default namespace
				members = FindMembersInTheDefaultNamespace(start, name);
				if (members != null && members.Count != 0)
				{
					return ActivateAndFilterByArguments(members, expr, filterByArguments);
				}
			}
			// 8. Try to find namespace or type

			// 8.1. Try to find alias
			resultElement = FindAliasOrTypeOrNamespace(start, name);
			// This repeats the step-1 lookup for a start of any kind. Step 1 only covered starts
			// parented by a source file or namespace reference, and here it runs after locals and
			// members have had their chance.
			if (resultElement != null)
			{
				resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			// Declarations brought in through included files are searched before the file-level
			// using declarations.
			resultElement = FindInsideIncludedFiles(start, expr, name);

			if (resultElement != null)
			{
				resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			// 8.2. Find in top file level
			resultElement = FindInFileLevelUsingDeclaration(start, expr, name);
			if (resultElement != null)
			{
				resultElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resultElement, expr);
				result.Add(resultElement);
				return result;
			}

			// When expr lies inside a name qualifier, the module and imported-type steps below are
			// skipped, so only the full qualified path can match.
			bool fullSignatureFound = IsInsideNameQualifier(expr);
			if (!isNamespace && !fullSignatureFound)
			{
                // 9. Module declarations within file
                result = FindModuleMembersInParentNamespaces(start, name);
				// result is reassigned by each of the three calls below. After this block it may
				// therefore be null instead of the empty collection created at the top.
				if (result != null && result.Count != 0)
				{
                    // Module members found in enclosing namespaces are activated as a collection
                    // using expr.
                    return GenericElementActivator.ActivateGenericElements(this, result, expr);
				}
                // 10. Find in types added through using clause
                result = FindMembersInImportedTypes(start, expr, name);
                if (result != null && result.Count != 0)
                {
                    return result;
                }

                // 11. Find in Referenced Namespaces
                result = FindModuleMembersInReferencedNamespaces(start, name);
                if (result != null && result.Count != 0)
                {
                    return GenericElementActivator.ActivateGenericElements(this, result, expr);
				}

			}
			// This is the fallback for query expressions. When nothing is found and expr sits
			// inside a query expression that has a translation, the matching expression in the
			// translation is resolved instead.
			if (result == null || result.Count == 0)
			{
				// Each guard below returns the current empty or null result unchanged.
				if(expr == null)
					return result;
				IQueryExpression parentQuery = expr.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
				if(parentQuery == null)
					return result;
				IExpression translation = parentQuery.Translation;
				if(translation == null)
					return result;
				// An expression that is already part of the translation has no further
				// counterpart, and stopping here avoids resolving it a second time.
				if(expr.IsParentedBy(translation)) // Query expression is translated
					return result;
				// The counterpart is located by the name range of expr's first name within the
				// translation.
				IExpression translationMember = FindChildByNameRange(translation, expr.FirstNameRange) as IExpression;
				// If the lookup finds expr itself under the same parent, resolving it again would
				// just repeat this same search, so the result is returned as is.
				if((translationMember == null)
					|| (translationMember == expr && translationMember.Parent == expr.Parent))
					return result;
				// The translated counterpart goes through the general expression resolution, not
				// back into this method directly.
				return FindDeclarationForExpression(translationMember);
			}
			return result;
		}

		#endregion search

		/// <summary>
		/// Defaults: no namespace restriction, and candidates are filtered by arguments.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name)
		{
			return FindDeclarations(start, expr, name, false, true);
		}
		/// <summary>
		/// Here the bool comes before the name so this overload's signature differs from the
		/// isNamespace overload below.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, bool filterByArguments, string name)
		{
			return FindDeclarations(start, expr, name, false, filterByArguments);
		}

        /// <summary>
        /// Argument filtering stays on and only isNamespace is set by the caller.
        /// </summary>
        private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace)
        {
            return FindDeclarations(start, expr, name, isNamespace, true);
        }

        /// <summary>
        /// All overloads end here. The lock on this is shared with
        /// FindQualifiedExpressionDeclaration and ResolveImplicitElementType, and it is re-entrant
        /// on the same thread, so the recursive resolution those methods do does not deadlock.
        /// </summary>
        private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArguments)
        {
            lock (this)
            {
				// Searches that have an expression bypass the cache. The cache is keyed only by
				// start and name, which cannot capture expression-specific generic activation or
				// argument filtering.
				if (expr != null)
				{
					return SearchForDeclarations(start, expr, name, isNamespace, filterByArguments);
				}
				if (_DeclarationsCache != null)
				{
					IProjectElement project = GetProject(start);
					// Case is ignored only when a project exists and reports case-insensitivity
					// for start. Without a project, the cache lookup is case-sensitive.
					bool ignoreCase = project != null && !project.IsCaseSensitive(start);
					IElementCollection result;
					if (_DeclarationsCache.GetDeclarations(start, name, ignoreCase, out result))
						return result;

					result = SearchForDeclarations(start, expr, name, isNamespace, filterByArguments);
					// The computed result is handed to the cache whatever it is, including null or
					// empty. A later call with the same start and name may then be answered from
					// the cache.
					_DeclarationsCache.PutDeclarations(start, name, result);
					return result;
				}
				else
				{
					return SearchForDeclarations(start, expr, name, isNamespace, filterByArguments);
				}
			}
        }

		/// <summary>
		/// Elements that are not type reference expressions are returned unchanged. A reference
		/// with an element type that is not nullable resolves to that element type's declaration. A
		/// nullable reference goes through ResolveNullable, and any other reference is returned as
		/// is.
		/// </summary>
		private IElement ResolveTypeReferenceElementType(IElement type)
		{
			if (type == null)
				return null;
			ITypeReferenceExpression typeReferenceExpression = type as ITypeReferenceExpression;
			if (typeReferenceExpression == null)
				return type;

			if (typeReferenceExpression.HasElementType && !typeReferenceExpression.IsNullable)
			{
				ITypeReferenceExpression elementType = typeReferenceExpression.GetElementType();
				return ResolveElementType(elementType);
			}

			// This is reached for nullable references, because the branch above excludes them even
			// when they have an element type.
			if (typeReferenceExpression.IsNullable)
				return ResolveNullable(typeReferenceExpression);

			return type;
		}
		
	
		/// <summary>
		/// Returns true only for Basic code, when name equals "new" ignoring case, and the
		/// expression is not named with the bracketed form of that name.
		/// </summary>
		private bool IsConstructorReference(IExpression expression, string name)
		{
			if(name == null || name.Length == 0)
				return false;

            if (!ParserServices.LanguageService.IsBasic)
                return false;


            // Example: for name "New" this builds "[New]". An expression named "[New]" matches it,
            // so it is treated as an ordinary identifier and the method returns false. An
            // expression named "New" does not match, so it counts as a constructor reference.
            string keywordIdName = GetKeywordIdName(name);

			string expressionName = GetExpressionName(expression);
            // The comparison ignores case, matching Basic's case-insensitive identifiers.
            if (string.Compare(expressionName, keywordIdName, true) == 0)
                return false;

			return string.Compare(name, "new", true) == 0;
		}

		/// <summary>
		/// This never returns null, which lets the string comparison above work when the expression
		/// is missing or unnamed.
		/// </summary>
		private string GetExpressionName(IExpression expression)
		{
			if(expression == null || string.IsNullOrEmpty(expression.Name))
				return string.Empty;
			return expression.Name;
		}
		private string GetKeywordIdName(string name)
		{
			return string.Format("[{0}]", name);
		}

        /// <summary>
        /// Only the base types are searched, never the type itself. Each call starts from a fresh
        /// visited set.
        /// </summary>
        private IElement GetDefaultConstructor(IElement type)
		{
			if(type == null)
				return null;
			ITypeElement typeElement = GetElementType(type);
            if (typeElement == null)
                return null;
            return GetBaseDefaultConstructor(new Hashtable(), typeElement);

		}

        /// <summary>
        /// Searches depth-first. For each base type, its own parameterless constructor is checked
        /// before recursing into its ancestors, and only then is the next base type tried. The
        /// first one found is returned.
        /// </summary>
        private IElement GetBaseDefaultConstructor(Hashtable checkedTypes, ITypeElement type)
        {
            if (type == null)
                return null;

            // Test infinitive loop of classes
            if (checkedTypes.Contains(type))
                return null;
            // Recording the type before recursing means that a cyclic inheritance chain meets this
            // type again, returns null at the check above, and does not loop forever.
            checkedTypes.Add(type, type);

            ITypeElement[] baseTypes = ResolveBaseTypes(type);
            if (baseTypes == null)
                return null;
            foreach (ITypeElement baseType in baseTypes)
            {
                IElementCollection constructors = GetConstructorsFromType(baseType);
                IElement defaultConstructor = GetDefaultConstructor(constructors);
                if (defaultConstructor != null)
                    return defaultConstructor;

                defaultConstructor = GetBaseDefaultConstructor(checkedTypes, baseType);
                if (defaultConstructor != null)
                    return defaultConstructor;
            }
            return null;
        }

        /// <summary>
        /// A default constructor here is a constructor exposing IWithParameters whose parameter
        /// list is null or empty. A constructor without IWithParameters does not count.
        /// </summary>
        private bool IsDefaultConstructor(IElement element)
		{
			if(element == null)
				return false;
			if(!ElementFilters.IsConstructor(element))
				return false;
			IWithParameters withParameters = element as IWithParameters;
			if(withParameters == null)
				return false;
			ParameterDeclarationCollection parameters = withParameters.Parameters;
			return (parameters == null || parameters.Count == 0);
		}

		/// <summary>
		/// Returns the first parameterless constructor in collection order, or null if there is
		/// none or the collection is null.
		/// </summary>
		private IElement GetDefaultConstructor(IElementCollection constructors)
		{
			if(constructors == null)
				return null;
			foreach(IElement element in constructors)
			{
				if(IsDefaultConstructor(element))
					return element;
			}
			return null;
		}

		private IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name)
		{
			return FindDeclarationsInContext(context, expr, name, true);
		}
		/// <summary>
		/// Never returns null for a null context; it returns an empty collection instead. Namespace
		/// contexts and type contexts follow separate paths.
		/// </summary>
		private IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name, bool filterByArguments)
		{
			IElementCollection result = new IElementCollection();
			if (context == null)
				return result;
			// The context is completed before its children are searched, so that a partially
			// loaded element exposes its members.
			CompleteElementIfNeeded(context);
			if(context is INamespaceElement)
			{
				INamespaceElement currentNamespace = (INamespaceElement)context;
                bool caseSensitive = IsLanguageCaseSensitive(expr);
                // In a namespace, a nested type or namespace with that name is tried first. Then
                // follow a full-name lookup, module members, and finally namespace-level globals.
                IElement member = LiteModelUtils.FindTypeOrNamespace(currentNamespace, name, false, caseSensitive);
                if (member != null)
                {
                    CompleteElementIfNeeded(member);
                    member = GenericElementActivator.ActivateGenericElementIfNeeded(this, member, expr);
                    result.Add(member);
                    return result;
                }
				// Support of T:Namespace.Type.Method(System.Int32,System.String) syntax 
				// that is used in documentation comments
				if(expr != null)
					member = FindElementByFullName(context, GetFullName(new string[]{context.FullName, name}), IsLanguageCaseSensitive(expr), expr.Project);
				else
					member = FindElementByFullName(context, GetFullName(new string[]{context.FullName, name}), IsLanguageCaseSensitive(expr));
				// The full name is the context's full name joined with the simple name. This also
				// matches documentation-comment references such as a method with a parameter list.
				if(member != null)
				{
					result.Add(member);
					return result;
				}
				// Find module member
				IElementCollection modules = FindModuleMembers(context, name, caseSensitive);
				// A non-null module collection is returned as soon as it comes back, even if it is
				// empty.
				if(modules != null)
				{
					result.AddRange(modules);
					return result;
				}

				// result is replaced here and may come back null from FindNamespaceGlobals.
				result = FindNamespaceGlobals(LiteModelUtils.GetScopeChildren(currentNamespace), name);
				if(result != null)
					CompleteElementsIfNeeded((IElement[])result.ToArray(typeof(IElement)));
				return result;
			}
            // For non-namespace contexts, the context's type is resolved first. A type reference
            // is then unwrapped to its element type, or to the nullable's underlying type, before
            // members are searched.
            IElement elementType = ResolveElementType(context);
            if (elementType == null)
                return result;
            elementType = ResolveTypeReferenceElementType(elementType);


			// A Basic "New" reference resolves to the constructors of the context type, filtered
			// by the call's arguments when it is a method reference.
			if ((expr as IReferenceExpression) != null && IsConstructorReference(expr, name))
			{
                IExpressionCollection arguments = null;
				IMethodReferenceExpression method =  (expr as IMethodReferenceExpression);
				if(method != null)
					arguments = GetArguments(method);
                IElementCollection constructors = GetConstructorsFromType(elementType);
                // The inherited parameterless constructor is used only when the call has no
                // arguments and the type declares no constructors of its own.
                if (arguments == null || arguments.Count == 0)
                {
                    if (constructors == null || constructors.Count == 0)
                    {
                        IElement defaultConstructor = GetDefaultConstructor(elementType);
                        if (defaultConstructor != null)
                            return new IElementCollection { defaultConstructor };
                    }
                }
                // When expr is not a method reference, arguments stays null and the constructors
                // are passed to FilterMembers without arguments.
                return FilterMembers(constructors, arguments);
            }


            // Members declared in the type itself take precedence over inherited ones. Only when
            // both are empty do the interface and MyForms fallbacks below run.
            IElementCollection members = FindMembersInTheCurrentType(elementType, expr, name, filterByArguments);
			if(members != null && members.Count != 0)
				return members;

            IElementCollection hierarchyMembers = FindMembersInHierarchy(elementType, expr, name, filterByArguments);
			if(hierarchyMembers != null && hierarchyMembers.Count != 0)
				return hierarchyMembers;

            // Finding members of System.Object for interfaces
            if ((elementType as IInterfaceElement) != null)
            {
                ITypeElement systemObjectType = ResolveSystemObject(expr);
                result = FindMembersInTheCurrentType(systemObjectType, expr, name, filterByArguments);
                if (result != null && result.Count != 0)
                    return result;
            }

            // Check MyForms property
            if ((result == null || result.Count == 0))
            {
                result = MyFormsResolver.ResolveMyFormsProperty(this, elementType, name);
                if (result != null && result.Count != 0)
                    return result;
            }
            // Whatever remains, which may be an empty or null collection, is completed before
            // being returned.
            if (result != null)
                CompleteElementsIfNeeded((IElement[])result.ToArray(typeof(IElement)));
            return result;
		}

		private IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name)
		{
			return FindDeclarationsInContext(contexts, expr, name, true);
		}
		/// <summary>
		/// Results from all contexts are concatenated in order, without removing duplicates. A
		/// context that yields null is skipped.
		/// </summary>
		private IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name, bool filterByArguments)
		{
			IElementCollection result = new IElementCollection();

			// An empty name or an empty context list yields an empty collection, not null.
			if (name == string.Empty || contexts == null || contexts.Count == 0)
				return result;

			for (int i = 0; i < contexts.Count; i++)
			{
				IElementCollection members = FindDeclarationsInContext(contexts[i], expr, name, filterByArguments);
				if (members == null)
					continue;
				result.AddRange(members);
			}
			return result;
		}

		/// <summary>
		/// Recognises an expression that sits directly inside a namespace reference. The parent is
		/// checked both by element type and by interface.
		/// </summary>
		private bool IsAliasImport(IExpression expression)
		{
			if(expression == null)
				return false;

			IElement parent = expression.Parent;
			if(parent == null)
				return false;
			return (parent.ElementType == LanguageElementType.NamespaceReference) || (parent is INamespaceReference);
		}

        /// <summary>
        /// Returns the System.Array type only for type reference expressions that are array types.
        /// For anything else it returns null.
        /// </summary>
        private IElement ResolveSystemArrayType(IExpression expression)
        {
            if (!(expression is ITypeReferenceExpression))
                return null;
            ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)expression;
            if (!typeReferenceExpression.IsArrayType)
                return null;
            return ResolveSystemArray(typeReferenceExpression);
        }

        /// <summary>
        /// Builds an array type of source using the rank of the array reference, for example rank 2
        /// for a two-dimensional array. It returns null when the expression is not an array type
        /// reference.
        /// </summary>
        private IElement ResolveArrayTypeElement(ITypeElement source, IExpression expression)
        {
            if (source == null)
                return null;
            if (!(expression is ITypeReferenceExpression))
                return null;
            ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)expression;
            if (!typeReferenceExpression.IsArrayType)
                return null;
            return LiteModelUtils.CreateArrayType(source, typeReferenceExpression.Rank);
        }

        /// <summary>
        /// Treats any element-typed reference except property, array and nullable references as
        /// pointer-like, so member access goes through the pointed-to type.
        /// </summary>
        private bool IsComplexPointer(IElement element)
        {
            if ((element == null) || !(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)element;
            return (typeReferenceExpression.TypeReferenceType != TypeReferenceType.Property &&
                        typeReferenceExpression.TypeReferenceType != TypeReferenceType.Array &&
                        typeReferenceExpression.TypeReferenceType != TypeReferenceType.Nullable);
        }

        /// <summary>
        /// True only for type reference expressions whose reference kind is Array.
        /// </summary>
        private bool IsArray(IElement element)
        {
            if ((element == null) || !(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)element;
            return (typeReferenceExpression.TypeReferenceType == TypeReferenceType.Array);
        }

        /// <summary>
        /// True only for type reference expressions marked nullable.
        /// </summary>
        private bool IsNullable(IElement element)
        {
            if ((element == null) || !(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression typeReferenceExpression = (ITypeReferenceExpression)element;
            return typeReferenceExpression.IsNullable;
        }

		/// <summary>
		/// Null-safe wrapper: a null source resolves to null without calling ResolveExpression.
		/// </summary>
		private IElement ResolveSource(IExpression source)
		{
			if(source == null)
				return null;
			return ResolveExpression(source);
		}

		/// <summary>
		/// For a global alias, the expression's signature is looked up by full name. For an extern
		/// alias, the lookup goes through the alias's assembly reference. Every failure returns
		/// null rather than an empty collection.
		/// </summary>
		private IElementCollection FindExpressionDeclarationInAlias(IQualifiedAliasExpression alias, IExpression expression)
		{
			if (alias == null || expression == null)
				return null;

			IElement element = null;
			IElementCollection result = null;

			string signature = LiteModelUtils.GetSignaturePart(expression);
			if (alias.IsGlobal)
			{
				element = FindElementByFullName(expression, signature);
				if (element == null)
					return null;
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				result = new IElementCollection();
				result.Add(element);
				return result;
			}

			// A non-global alias is only usable when it resolves to an extern alias declaration
			// with an assembly reference.
			ExternAliasDeclaration externAlias = FindAlias(expression, alias.Name) as ExternAliasDeclaration;
			if (externAlias == null)
				return null;

			AssemblyReference reference = externAlias.Reference;
			if (reference == null)
				return null;

			// Case sensitivity follows the expression's language, so Basic code matches names
			// regardless of case.
			bool caseSensitive = IsLanguageCaseSensitive(expression);

			element = reference.FindElementByFullName(signature, true, caseSensitive);

			if(element != null)
			{
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);

				result = new IElementCollection();
				result.Add(element);
				return result;
			}

			return null;
		}

        /// <summary>
        /// Resolves a qualified expression by resolving its source (the qualifier) to a type and
        /// then looking the simple name up in it. While this runs, _ActiveProject is swapped to the
        /// expression's project and restored in the finally block, even on early returns. sourceType
        /// receives the resolved qualifier, or null when resolution stops before that point.
        /// </summary>
        private IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, out IElement sourceType, bool filterByArguments)
		{
			IElementCollection result;
			lock(this)
			{
				sourceType = null;
				result = new IElementCollection();
				if (expression == null)
					return result;
				// The active project is saved as a WeakReference and replaced only when the
				// expression has a project. The finally block puts the saved reference back,
				// whichever return path is taken.
				WeakReference savedProject = _ActiveProject;
				IProjectElement expressionProject = expression.Project;
				if (expressionProject != null)
					_ActiveProject = new WeakReference(expressionProject);
				try
				{
					IExpression source;
					if (expression is IWithSource)
					{
						source = ((IWithSource)expression).Source;
						// An unqualified expression goes through the ordinary lookup for its own
						// level.
						if (source == null) //For simple expression find member on current level
							return FindDeclaration(expression, filterByArguments);

						// C# Style
						IQualifiedAliasExpression alias;
						alias = source as IQualifiedAliasExpression;
						if (alias != null)
						{
							// If the alias lookup finds nothing, resolution continues with the
							// ordinary qualifier handling below.
							IElementCollection aliasMembers = FindExpressionDeclarationInAlias(alias, expression);
							if(aliasMembers != null && aliasMembers.Count > 0)
								return aliasMembers;
						}

						IReferenceExpression reference = expression as IReferenceExpression;
						// When a reference carries a name qualifier, that qualifier replaces
						// Source as the thing to resolve.
						if (reference != null && reference.NameQualifier != null)
						{
							// C# Style
							source = reference.NameQualifier;
						}
						IReferenceExpression nameQualifier = source as IReferenceExpression;
                        // A global-qualified reference is resolved by full signature only. It
                        // yields an empty collection or exactly one element, and never falls
                        // through to member lookup.
                        if (SourceModelUtils.IsGlobalReferenceExpression(nameQualifier))
						{
							// C# Style
							string globalSignature = LiteModelUtils.GetSignaturePart(expression);
							IElement globalMember = FindElementByFullName(expression, globalSignature);
							IElementCollection globalResult = new IElementCollection();
							if (globalMember == null)
								return globalResult;
							globalResult.Add(globalMember);
							return globalResult;
						}

						// Handle Multiple operator for VB
						if (reference != null && reference.IsMulOperator)
						{
							string methodName = LiteModelUtils.GetSignaturePart(expression);
							// The operator's signature part is used as a plain name and looked up
							// from the expression's own position.
							return FindDeclarations(expression, expression, methodName);
						}

						// Proceed with probable component resolution
						IElement sourceElementType = ResolveSource(source);
						if (sourceElementType == null)
							return result; // Stop resolution here
						sourceType = sourceElementType;

						// C# Style
						IElement pointedType = null;
						// For pointer-like qualifiers, the element type the reference points to
						// becomes the lookup context in place of the reference itself.
						if (IsComplexPointer(sourceElementType))
						{
							ITypeReferenceExpression elementType = ((ITypeReferenceExpression)sourceElementType).GetElementType();
							if (elementType != null)
								pointedType = ResolveType(elementType);
						}

						if (pointedType != null)
							result.Add(pointedType);
						// C# Style
						// look for operator ( [] in C# )
						else
						{
							// A qualifier that is an array type element uses System.Array as the
							// context, so array members resolve there.
							if (sourceElementType is IArrayTypeElement)
							{
								IElement operatorType = ResolveSystemArray(expression);
								if (operatorType != null)
									result.Add(operatorType);
							}
							else
							{
								// If the qualifier is an array type reference, System.Array
								// becomes the context. Otherwise, when the expression itself is an
								// array type reference, System.Array is returned immediately
								// without any member lookup. In every other case the qualifier
								// itself is the context.
								IElement operatorType = ResolveSystemArrayType(sourceElementType as IExpression);
								if (operatorType != null)
									result.Add(operatorType);
								else if (sourceElementType != null)
								{
									operatorType = ResolveSystemArrayType(expression);
									if (operatorType != null)
									{
										result.Add(operatorType);
										return result;
									}
									result.Add(sourceElementType);
								}
							}
						}


						// An empty context list means there is nothing to search the name in.
						if (result.Count == 0)
							return result; // Stop resolution here)

						// Try resolve from low-level expression
						string exprName = GetSimpleName(expression);
						// The simple name is looked up in each context. For namespace contexts
						// only, a full-name lookup follows as a second chance.
						IElementCollection declarations = FindDeclarationsInContext(result, expression, exprName, filterByArguments);
						if (declarations != null && declarations.Count > 0)
							return declarations;

						// Try find declaration by full name
						return FindDeclarationsInContextByFullName(result, expression, exprName);
					}
				}
				finally
				{
					_ActiveProject = savedProject;
				}
			}
			// This is reached only for expressions without a source, and it returns the empty
			// collection.
			return result;
		}

		/// <summary>
		/// Only namespace contexts are used here. Each one contributes at most one element, found
		/// by joining its full name with the simple name.
		/// </summary>
		private IElementCollection FindDeclarationsInContextByFullName(IElementCollection contexts, IElement expression, string name)
		{
			IElementCollection result = new IElementCollection();

			if (expression == null || string.IsNullOrEmpty(name) || contexts == null || contexts.Count == 0)
				return result;

			foreach (IElement element in contexts)
			{
				INamespaceElement context = element as INamespaceElement;
				if (context == null)
					continue;
				IElement member = FindElementByFullName(expression, GetFullName(new string[]{context.FullName, name}));
				if(member != null)
					result.Add(member);
			}
			return result;
		}

		private IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType)
		{
			return FindDeclarationForQualifiedExpression(expression, out sourceType, true);
		}
		/// <summary>
		/// Three fallbacks are tried in order. First the qualified lookup. Then, for references
		/// with clean qualifiers, a full-signature match that must be a type or namespace. Finally
		/// a Basic event expression, accepted only when exactly one event is found.
		/// </summary>
		private IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType, bool filterByArguments)
		{
			IElementCollection result = FindQualifiedExpressionDeclaration(expression, out sourceType, filterByArguments);
			if(result != null && result.Count > 0)
				return result;

			result = new IElementCollection();
			if (expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression))
			{
				IReferenceExpression reference = (IReferenceExpression)expression;
				string fullName = reference.FullSignature;
				IElement type = FindElementByFullName(expression, fullName);
				if(type != null && ElementFilters.IsTypeOrNamespace(type))
					result.Add(type);
			}
			if (result.Count == 0 && LanguageService.IsBasicEventExpression(expression))
			{
				IElementCollection eventMembers = FindDeclarations(expression, expression, LanguageService.GetBasicEventName(expression));
				if (eventMembers != null && eventMembers.Count == 1 && eventMembers[0] is IEventElement)
					result.AddRange(eventMembers);
			}
			return result;
		}

		#region indexer resolution

		/// <summary>
		/// Indexers declared on the type itself win over those found in its hierarchy. A null type
		/// or a null argument list yields null.
		/// </summary>
		private IElement FindIndexer(ITypeElement type, IExpressionCollection arguments)
		{
			if(type == null || arguments == null)
				return null;
			IElement result = FindIndexerInCurrentType(type, arguments);
			if (result != null)
				return result;
			result = FindIndexerInHierarchy(type, arguments);
			if (result != null)
				return result;
			return null;
		}
		#endregion indexer resolution

		/// <summary>
		/// Matching compares references, so a member matches only when its resolved type is the
		/// very same element instance as type. The first match is returned.
		/// </summary>
		private IElement FindMemberByReturnType(IElementCollection members, IElement type)
		{
			if(type == null)
				return null;

			for (int i = 0; i < members.Count; i++)
			{
				IElement memberType = ResolveElementTypeInternal(members[i]);
				if (memberType == type)
					return members[i];
			}
			return null;
		}

		/// <summary>
		/// Walks from the file to its project, then to the project's disk file, then to the source
		/// model's cache entry for that file. Null at any step gives null.
		/// </summary>
		private IEnumerable<IElement> GetFileRootLiteElements(ISourceFile file)
		{
			if(file == null)
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return null;
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache projectCache = project.SourceModel;
			if(projectCache == null || projectCache.FileTables == null)
				return null;
			FileReferencesCache fileReferencesCache = projectCache.FileTables[file] as FileReferencesCache;
			if(fileReferencesCache == null)
				return null;
			return fileReferencesCache.LiteElements;
		}

		/// <summary>
		/// Without a project, the file's own children are searched directly. With a project, the
		/// same cache chain as GetFileRootLiteElements is used, and any missing link gives null.
		/// </summary>
		private IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member)
		{
			if(file == null || member == null)
				return null;
			IProjectElement project = file.Project;
			if (project == null)
				return FindPrototypes(file.Children, member);
			file = project.FindDiskFile(file);
			if (file == null)
				return null;
			ProjectSourceModelCache projectCache = project.SourceModel;
			if (projectCache == null || projectCache.FileTables == null)
				return null;
			FileReferencesCache fileReferencesCache = projectCache.FileTables[file] as FileReferencesCache;
			if (fileReferencesCache == null)
				return null;
			return FindPrototypes(fileReferencesCache.LiteElements, member);
		}

		/// <summary>
		/// Members found under extern directives are appended before the root-level matches. Both
		/// lists are added into the caller's collection.
		/// </summary>
		private void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			CollectPrototypeMembersFromExterns(members, children, signature);
			CollectRootPrototypeMembers(members, children, signature);
		}

		private void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature)
		{
			// Only extern directive entries among the children are taken, and their own children
			// are searched by signature.
			var externs = new ElementTypeFilter(LanguageElementType.ExternDirective);
			IElementCollection externEntries = externs.Apply(children);
			if (externEntries == null)
				return;
			for (int i = 0; i < externEntries.Count; i++)
			{
				IElement externEntry = externEntries[i];
				IElementCollection externMembers = LiteModelUtils.FindElements(externEntry.Children, signature);
				if (externMembers != null && externMembers.Count > 0)
					members.AddRange(externMembers);
			}
		}

		private void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			IElementCollection rootMembers = LiteModelUtils.FindElements(children, signature);
			if (rootMembers != null && rootMembers.Count > 0)
				members.AddRange(rootMembers);
		}

		/// <summary>
		/// Candidates are collected by the member's signature and reduced to method prototypes and
		/// extern members. They are then matched against the member itself. Returns null when
		/// either stage comes up empty.
		/// </summary>
		private IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member)
		{
			if (children == null || children.Count == 0 || member == null)
				return null;
			string signature = LiteModelUtils.GetSignaturePart(member);
			// Find members
			IElementCollection members = new IElementCollection();
			CollectPrototypeMembers(members, children, signature);
			if (members.Count == 0)
				return null;
			// Must contains any extern references
			var byElementType = new PredicateElementFilter(element => (element.ElementType == LanguageElementType.MethodPrototype) || ElementFilters.IsExternMember(element));
			members = byElementType.Apply(members);
			// Find matching members
			IElementCollection result = FindMatchingMembers(members, member);
			if (result == null)
				return null;
			return (IMemberElement[])result.ToArray(typeof(IMemberElement));
		}

		private IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member)
		{
			if (member == null)
				return null;
			INamespaceElement currentNamespace = GetParentNamespace(member);
			if (currentNamespace == null)
				return null;
			return FindPrototypes(currentNamespace.Children, member);
		}

		private IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member)
		{
			if (member == null)
				return null;
			// Walks outward through the enclosing namespaces and returns the first non-empty set
			// of prototypes. Outer namespaces are not merged into it.
			for (INamespaceElement currentNamespace = GetParentNamespace(member); currentNamespace != null; currentNamespace = GetParentNamespace(currentNamespace))
			{
				IMemberElement[] members = FindPrototypes(currentNamespace.Children, member);
				if (members != null && members.Length > 0)
					return members;
			}
			return null;
		}

		/// <summary>
		/// Unlike the other prototype searches, this one returns an empty array rather than null
		/// when the project's files yield nothing. Without a project, only the member's first file
		/// is searched.
		/// </summary>
		private IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member)
		{
			if (member == null)
				return null;
			IProjectElement project = GetProject(member);
			if (project == null)
				return FindPrototypesInFile(member.FirstFile, member);
			IElementCollection result = new IElementCollection();
			// Only the disk files that the project filters by the member's name are searched, and
			// their matches are merged.
			FilteredSourceFile[] files = project.FilterDiskFiles(member.Name);
			if (files != null && files.Length > 0)
			{
				foreach (FilteredSourceFile wrapper in files)
				{
					ISourceFile file = wrapper.File;
					IMemberElement[] members = FindPrototypesInFile(file, member);
					if (members != null && members.Length > 0)
						result.AddRange(members);
				}
			}
			return (IMemberElement[])result.ToArray(typeof(IMemberElement));
		}

		/// <summary>
		/// When languageElement is a const, volatile or const-volatile member, a clone of the lite
		/// member is returned with the matching flag set. The original is left unchanged. In every
		/// other case liteElement is returned as is.
		/// </summary>
		private IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement)
		{
			LiteMemberElement liteMember = liteElement as LiteMemberElement;
			Member member = languageElement as Member;
			if (liteMember == null || member == null)
				return liteElement;
			LanguageElementType memberType = member.ElementType;
			if (memberType != LanguageElementType.ConstVolatile &&
				memberType != LanguageElementType.Const &&
				memberType != LanguageElementType.Volatile)
				return liteElement;
			LiteMemberElement memberToReturn = liteMember.Clone() as LiteMemberElement;
			if (memberToReturn == null)
				return liteElement;
			switch (memberType)
			{
				case LanguageElementType.Const:
					memberToReturn.IsConst = true;
					break;
				case LanguageElementType.Volatile:
					memberToReturn.IsVolatile = true;
					break;
				case LanguageElementType.ConstVolatile:
					memberToReturn.IsConstVolatile = true;
					break;
			}
			// The clone is placed under the original's parent so that it sits where the original
			// did in the tree.
			IElement parent = liteElement.Parent;
			if(parent != null)
				memberToReturn.SetParent(parent);
			return memberToReturn;
		}

		/// <summary>
		/// Tries several sources in order. An enum member resolves to its parent enum. A type
		/// reference with an element type is returned itself. Then come generic or ordinary
		/// reference resolution, the Basic untyped property rule, lookup by simple type name,
		/// implicit types and typedefs. Each resolved type gets the const and volatile flags of
		/// element.
		/// </summary>
		private IElement ResolveElementTypeDeclaration(IElement element)
		{
			if (element == null)
				return null;
			if (element is IEnumElement)
				return element.Parent;
			ITypeReferenceExpression typeReference = LiteModelUtils.GetElementType(element);
			if ((typeReference != null) && (typeReference.HasElementType))
				return typeReference;	// Return the element type
			IElement resolved = null;
			if (typeReference != null && typeReference.IsGeneric)
			{
				// Try to resolve using source model
				resolved = ResolveExpression(typeReference);
				return AddFlagsIfNeeded(resolved, element);
			}
			IElement resolvePoint = element;
			// Name-based resolution starts from the type reference's resolve point when there is
			// one, and from the element itself otherwise.
			if (typeReference != null)
				resolvePoint = GetResolvePoint(typeReference);
			if (typeReference != null)
				resolved = ResolveExpression(typeReference);
			if (resolved != null)
			{
				return AddFlagsIfNeeded(resolved, element);
			}
			// An untyped Basic property resolves to System.Object, and no name-based lookup is
			// attempted.
			if (typeReference == null && element is IPropertyElement && ParserServices.LanguageService.GetLanguageID(element) == DevExpress.SolriNex.Core.LanguageService.Basic)
				return ResolveCoreType(element, "System.Object");

			string typeName = LiteModelUtils.GetSimpleElementTypeName(element);
			resolved = ResolveType(resolvePoint, typeName);
			if (resolved != null)
			{
				return AddFlagsIfNeeded(resolved, element);
			}
			resolved = ResolveImplicitElementType(element);
			if (resolved != null)
			{
				return AddFlagsIfNeeded(resolved, element);
			}
			resolved = ResolveTypeDefType(typeReference);
			return AddFlagsIfNeeded(resolved, element);
		}

		/// <summary>
		/// Results are memoized per element in _ImplicitElements, null results included, so a
		/// failed resolution is not retried. Variable inference is tried first, then lambda
		/// parameters, then query identifiers. Nothing is cached when the dictionary is null.
		/// </summary>
		private IElement ResolveImplicitElementType(IElement element)
		{
			lock (this)
			{
                if (element == null)
                    return null;

				if(_ImplicitElements != null && _ImplicitElements.ContainsKey(element))
					return _ImplicitElements[element] as IElement;
				IElement result = ResolveImplicitVariableType(element);
				if(result == null)
					result = ResolveImplicitLambdaParameterType(element);
				if(result == null)
					result = ResolveQueryIdent(element);

				if (_ImplicitElements != null)
					_ImplicitElements.Add(element, result);
				
				return result;
			}
		}

        /// <summary>
        /// For a foreach-style declaration, the element type is derived from the resolved type of
        /// its iteration expression. Null is returned when there is no iteration expression or it
        /// cannot be resolved.
        /// </summary>
        private IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local)
        {
            if (local == null)
                return null;
			if(!local.HasIterationExpression)
				return null;
			IExpression iterationExpr = local.IterationExpression;
			if(iterationExpr == null)
				return null;
			IElement iterationElementType = ResolveExpression(iterationExpr);
			if(iterationElementType == null)
				return null;
			return ResolveIterationElementType(iterationElementType);
        }

		#endregion Methods
	}
}
