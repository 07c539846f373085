/*
 * Looks up the element that a name refers to by trying scopes in turn: enclosing namespaces, the
 * project's default namespace, namespaces brought in by file usings or project imports, global
 * using clauses, type parameters of enclosing generic declarations, and members of the current
 * type, its partial parts, its base types and its outer types. Most lookups start from an element,
 * read its project, its first file and its language's case sensitivity, and return null or an
 * empty collection on a miss, so callers can chain them and stop at the first hit. Member lookups
 * share one pipeline: gather name matches (including accessors of indexed properties), filter by
 * generic arity, activate generics against the expression, then narrow by call arguments. Private
 * and internal visibility depend on where the expression sits and on friend assembly lists, and
 * module member results can be held in a resolving cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Resolves any element in a source tree.
    /// </summary>
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        #region FindInParentNamespacesAndNestedUsings
        /// <summary>
        /// Returns null for a missing start, an empty name or no project; otherwise the project's
        /// own walk through the enclosing namespaces decides the result.
        /// </summary>
        private IElement FindInParentNamespacesAndNestedUsings(IProjectElement project, IElement start, string name)
        {
            if (start == null || string.IsNullOrEmpty(name))
                return null;
            if (project == null)
                return null;
            return project.FindElementInsideParentNamespace(start, name);
        }
        #endregion
        #region FindInDefaultNamespace
        private IElement FindInDefaultNamespace(IElement element)
        {
            if (element == null)
                return null;
            // The element's signature part serves as the name, so the lookup uses the text the
            // element carries rather than a name passed in.
            return FindInDefaultNamespace(element, LiteModelUtils.GetSignaturePart(element));
        }
        /// <summary>
        /// Searches the project's default namespace first, then falls back to a type-or-namespace
        /// search from the start element's first file; an element with no project skips straight to
        /// the file fallback.
        /// </summary>
        private IElement FindInDefaultNamespace(IElement start, string name)
        {
            if (start == null || name == null || name == string.Empty)
                return null;
            IProjectElement project = GetProject(start);
            IElement result = null;
            // One case-sensitivity flag, taken from the start element's language, is passed to
            // both searches so they match names the same way.
            bool caseSensitive = IsLanguageCaseSensitive(start);
            if (project != null)
                result = FindInDefaultNamespace(project, name, caseSensitive);
            if (result != null)
                return result;
            // The fallback needs at least one file to search from; with none the lookup ends with
            // null.
            if (start.Files == null || start.Files.Count == 0)
                return null;
            ISourceFile file = start.Files[0];
            return LiteModelUtils.FindTypeOrNamespace(file, name, false, caseSensitive);
        }
        #endregion
        #region FindInReferencedNamespaces
        private IElement FindInReferencedNamespaces(IElement element)
        {
            if (element == null)
                return null;
            return FindInReferencedNamespaces(element, LiteModelUtils.GetSignaturePart(element));
        }
        /// <summary>
        /// Tries the full name built from each enclosing namespace, the import and the name, from
        /// the innermost namespace outward, so an import written relative to an enclosing namespace
        /// still resolves. For example, inside namespace A.B it tries the combination for A.B
        /// first, then for A, and stops at the first element found.
        /// </summary>
        private IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive)
        {
            INamespaceElement ns = GetParentNamespace(start);
            while (ns != null)
            {
                string full = GetFullName(ns.FullName, import, name);
                IElement foundElement = FindElementByFullName(project, full, isCaseSensitive);
                if (foundElement != null)
                    return foundElement;
                // The walk ends at the first parent that is not a namespace element.
                ns = ns.Parent as INamespaceElement;
            }
            return null;
        }
        /// <summary>
        /// Walks the imports from last to first, so a later import wins when two supply the same
        /// name. Each import is tried first as written and then relative to the enclosing
        /// namespaces. A hit must be visible from imports and allow nested search; with
        /// skipNamespace set, namespace hits are dropped outright. With checkTypesFirst set,
        /// namespace hits are held back so a type found through any import wins, and a namespace is
        /// returned only when no type turns up.
        /// </summary>
        private IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace, bool checkTypesFirst)
        {
            List<IElement> namespaces = new List<IElement>();
            IElement element;
            for (int i = imports.Count - 1; i >= 0; i--)
            {
                string importExpression = imports[i];
                string full = GetFullName(importExpression, name);
                element = FindElementByFullName(project, full, isCaseSensitive);
                if (element == null)
                {
                    element = FindInParentReferencedNamespaces(project, start, importExpression, name, isCaseSensitive);
                }
                if (element != null)
                {
                    // A namespace hit with skipNamespace set is passed over, and the loop goes on
                    // to the next import.
                    if (!(element is INamespaceElement && skipNamespace))
                    {
                        if (IsVisibleFromImports(project, element) && SupportsNestedSearch(element))
                        {
                            // Completion runs on every accepted hit, including namespaces held
                            // back for later, before anything is returned.
                            CompleteElementIfNeeded(element);
                            if ((element is INamespaceElement) && checkTypesFirst)
                            {
                                namespaces.Add(element);
                                continue;
                            }
                            return element;
                        }
                    }
                }
            }
            // Because the loop runs backward, namespaces[0] is the namespace found through the
            // import nearest the end of the list.
            if (checkTypesFirst && namespaces.Count > 0)
                return namespaces[0];
            return null;
        }
        /// <summary>
        /// Searches only inside used assemblies, again from the last import to the first, and a hit
        /// must still be visible from imports. Unlike the overload above there is no
        /// relative-namespace fallback and no preference for types over namespaces.
        /// </summary>
        private IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name)
        {
            IElement element = null;
            for (int i = imports.Count - 1; i >= 0; i--)
            {
                string importExpression = imports[i];
                element = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(importExpression, name));
                if (element != null && IsVisibleFromImports(project, element))
                {
                    CompleteElementIfNeeded(element);
                    return element;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends every string from collection to target without removing duplicates; a null
        /// target or a null or empty source leaves target unchanged.
        /// </summary>
        private void AddStrings(StringCollection target, StringCollection collection)
        {
            if (target == null || collection == null || collection.Count == 0)
                return;
            foreach (string s in collection)
                target.Add(s);
        }
        /// <summary>
        /// Combines the project's imports for the file with the ASP imported namespaces when the
        /// project allows them. Returns null only when there is no project; otherwise the
        /// collection can be empty.
        /// </summary>
        private StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode)
        {
            if (project == null)
                return null;
            StringCollection imports = new StringCollection();
            StringCollection fileImports = project.GetFileImportedNamespaces(fileNode);
            AddStrings(imports, fileImports);
            if (project.CanUseAspImportedNamespaces)
            {
                ISourceModelService sourceModelService = ParserServices.SourceModelService;
                StringCollection aspImports = sourceModelService.GetAspImportedNamespaces(project as ProjectElement);
                AddStrings(imports, aspImports);
            }
            // In web site projects a file whose extension is .vb also gets Microsoft.VisualBasic
            // unless an import already supplies it; the extension compare ignores case, so Page.VB
            // counts as well.
            const string visualBasic = "Microsoft.VisualBasic";
            if (!imports.Contains(visualBasic) && project is ProjectElement && ((ProjectElement)project).IsWebSite)
            {
                string name = fileNode.Name;
                string ext = Path.GetExtension(name);
                if (!string.IsNullOrEmpty(ext))
                {
                    if (string.Compare(ext, ".vb", true) == 0)
                    {
                        imports.Add(visualBasic);
                    }
                }
            }
            return imports;
        }
        /// <summary>
        /// Resolution order: the file's using list, searched in used assemblies and then in the
        /// project, followed by the project imports for the file searched the same two ways. So
        /// assembly hits beat project hits for one import set, and file usings beat project
        /// imports. Without a file or project the result is null.
        /// </summary>
        private IElement FindInReferencedNamespaces(IElement start, string name)
        {
            if (start == null || string.IsNullOrEmpty(name))
                return null;
            if (start.Files == null || start.Files.Count == 0)
                return null;
            ISourceFile file = start.Files[0];
            IProjectElement project = GetProject(start);
            if (project == null)
                return null;
            // These three language-dependent flags are read once and passed to every project
            // search below.
            bool skipNamespace = CheckSkipNamespaces(start);
            bool caseSensitive = IsLanguageCaseSensitive(start);
            bool checkTypesFirst = CheckTypesFirst(start);
            IElement result = null;
            SourceFile sourceFile = file as SourceFile;
            if (sourceFile != null)
            {
                StringCollection usings = new StringCollection();
                // UsingList is a sorted list whose values are the using texts; they are copied in
                // index order, and since the searches walk backward, the last entry in sorted
                // order is tried first.
                SortedList list = sourceFile.UsingList;
                if (list != null)
                    for (int i = 0; i < list.Count; i++)
                        usings.Add((string)list.GetByIndex(i));
                if (usings != null && usings.Count > 0)
                {
                    // The assembly search runs before the project search, so a name in a used
                    // assembly is found before one declared in the project under the same import.
                    result = FindInReferencedNamespaces(project, file, usings, name);
                    if (result != null)
                        return result;
                    result = FindInReferencedNamespaces(project, start, usings, name, caseSensitive, skipNamespace, checkTypesFirst);
                    if (result != null)
                        return result;
                }
            }
            // Project imports are searched only when the file usings produced nothing, including
            // when the start's file is not a SourceFile.
            StringCollection fileImports = GetFileImportedNamespaces(project, file);
            if (fileImports != null && fileImports.Count > 0)
            {
                result = FindInReferencedNamespaces(project, file, fileImports, name);
                if (result != null)
                    return result;
                result = FindInReferencedNamespaces(project, start, fileImports, name, caseSensitive, skipNamespace, checkTypesFirst);
                if (result != null)
                    return result;
            }
            return null;
        }
        #endregion
        #region FindInGlobalNamespaces
        /// <summary>
        /// Handles using clauses that begin with "global". Each such clause is looked up as a child
        /// of the file by its text, and if that child is a namespace reference, its global
        /// namespace name becomes an import. These imports then go through the same
        /// assembly-then-project search as ordinary usings. Without a project, a SourceFile, or any
        /// usings, the result is null.
        /// </summary>
        private IElement FindInGlobalNamespaces(IElement start, string name)
        {
            if (start == null || string.IsNullOrEmpty(name))
                return null;
            if (start.Files == null || start.Files.Count == 0)
                return null;
            ISourceFile file = start.Files[0];
            IProjectElement project = GetProject(start);
            SourceFile sourceFile = file as SourceFile;
            if (project == null || sourceFile == null)
                return null;
            IElement result = null;
            SortedList list = sourceFile.UsingList;
            if (list == null || list.Count == 0)
                return null;
            StringCollection imports = new StringCollection();
            for (int i = 0; i < list.Count; i++)
            {
                string usingClause = (string)list.GetByIndex(i);
                // The prefix check ignores case, so a clause starting with "Global" is handled
                // too.
                if (usingClause.StartsWith("global", StringComparison.OrdinalIgnoreCase))
                {
                    INamespaceReference nsRef = sourceFile.FindChildByName(usingClause) as INamespaceReference;
                    if (nsRef != null)
                    {
                        string globalName = LiteModelUtils.GetGlobalNamespaceName(nsRef);
                        // A clause whose global name comes back null or empty adds no import.
                        if (!string.IsNullOrEmpty(globalName))
                            imports.Add(globalName);
                    }
                }
            }
            if (imports != null && imports.Count > 0)
            {
                result = FindInReferencedNamespaces(project, file, imports, name);
                if (result != null)
                    return result;
                // The language flags are read only once the assembly search has failed, since they
                // are needed only by the project search.
                bool caseSensitive = IsLanguageCaseSensitive(start);
                bool checkTypesFirst = CheckTypesFirst(start);
                bool skipNamespace = CheckSkipNamespaces(start);
                result = FindInReferencedNamespaces(project, start, imports, name, caseSensitive, skipNamespace, checkTypesFirst);
                if (result != null)
                    return result;
            }
            return null;
        }
        #endregion
        #region FindThisClass
        private IElement FindThisClass(IElement start)
        {
            return FindThisClass(start, null);
        }
        private bool IsClassInstanceKeyword(IElement start, string name)
        {
            return LanguageService.IsClassInstanceKeyword(LanguageService.GetLanguageID(start), name);
        }
        /// <summary>
        /// With no name the enclosing type is returned directly; with a name it is returned only
        /// when that name is the class instance keyword of the start element's language, and null
        /// otherwise.
        /// </summary>
        private IElement FindThisClass(IElement start, string name)
        {
            if (start != null)
            {
                if (name == null || IsClassInstanceKeyword(start, name))
                    return GetParentType(start);
            }
            return null;
        }
        #endregion
        #region FindBaseClass
        private IElement FindBaseClass(IElement start)
        {
            return FindBaseClass(start, null);
        }
        private bool IsBaseInstanceKeyword(IElement start, string name)
        {
            return LanguageService.IsBaseInstanceKeyword(LanguageService.GetLanguageID(start), name);
        }
        /// <summary>
        /// Works like FindThisClass but returns the ancestor resolved from the enclosing type. It
        /// returns null for a name that is not the language's base instance keyword, or when there
        /// is no enclosing type.
        /// </summary>
        private IElement FindBaseClass(IElement start, string name)
        {
            if (start == null || (name != null && !IsBaseInstanceKeyword(start, name)))
                return null;
            ITypeElement typeElement = GetParentType(start);
            if (typeElement == null)
                return null;
            return ResolveTypeAncestor(typeElement);
        }
        #endregion
        #region FindThisReference
        /// <summary>
        /// A this-reference resolves to the type that encloses the expression.
        /// </summary>
        private IElement FindThisReference(IThisReferenceExpression element)
        {
            if (element == null)
                return null;
            return GetParentType(element);
        }
        #endregion
        #region FindBaseReference
        /// <summary>
        /// A base-reference resolves to the ancestor of the enclosing type, or null when the
        /// expression sits in no type.
        /// </summary>
        private IElement FindBaseReference(IBaseReferenceExpression element)
        {
            if (element == null)
                return null;
            ITypeElement typeElement = GetParentType(element);
            if (typeElement == null)
                return null;
            return ResolveTypeAncestor(typeElement);
        }
        #endregion
        #region FindThisOrBaseReference
        /// <summary>
        /// An element that is neither a this-reference nor a base-reference yields null, as does
        /// one whose handler finds nothing.
        /// </summary>
        private IElement FindThisOrBaseReference(IElement element)
        {
            IElement result = null;
            if (element is IThisReferenceExpression)
            {
                result = FindThisReference((IThisReferenceExpression)element);
                if (result != null)
                    return result;
            }
            if (element is IBaseReferenceExpression)
            {
                result = FindBaseReference((IBaseReferenceExpression)element);
                if (result != null)
                    return result;
            }
            return result;
        }
        #endregion
        #region FindLocalVariable
        /// <summary>
        /// Both overloads pass their arguments on to FindLocalDeclaration unchanged.
        /// </summary>
        private IElement FindLocalVariable(IElement element)
        {
            return FindLocalDeclaration(element);
        }
        private IElement FindLocalVariable(IElement element, string name)
        {
            return FindLocalDeclaration(element, name);
        }
        #endregion
        #region FindTypeParameter
        /// <summary>
        /// Picks the nearest element that can carry access modifiers: the start itself if it is a
        /// member, else its parent method, property or event in that order, else its enclosing
        /// type.
        /// </summary>
        private IMemberElement GetAccessSpecifiedElement(IElement start)
        {
            if (start == null)
                return null;
            if (start is IMemberElement)
                return (IMemberElement)start;
            IMethodElement method = start.ParentMethod;
            if (method != null)
                return method;
            IPropertyElement property = start.ParentProperty;
            if (property != null)
                return property;
            IEventElement evt = start.ParentEvent;
            if (evt != null)
                return evt;
            return GetParentType(start);
        }
        /// <summary>
        /// Climbs from member to parent member until one is generic. For example, from a statement
        /// in a non-generic method M of a generic class C&lt;T&gt;, the first step yields M, which
        /// is not generic, and the next step from M's parent yields C&lt;T&gt;.
        /// </summary>
        private IGenericElement GetClosestGenericElement(IElement start)
        {
            if (start == null)
                return null;
            IElement current = start;
            IMemberElement memberElement = GetAccessSpecifiedElement(current);
            IGenericElement generic = memberElement as IGenericElement;
            if (generic != null)
                return generic;
            // The climb ends with null once no member element is found above the current one.
            while (memberElement != null)
            {
                current = memberElement.Parent;
                memberElement = GetAccessSpecifiedElement(current);
                generic = memberElement as IGenericElement;
                if (generic != null)
                    return generic;
            }
            return null;
        }
        /// <summary>
        /// The first parameter's language sets case sensitivity for the whole collection, and the
        /// first parameter whose name matches is returned.
        /// </summary>
        private ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name)
        {
            if (parameters == null || name == null || name.Length == 0)
                return null;
            int count = parameters.Count;
            if (count == 0)
                return null;
            bool caseSensitive = IsLanguageCaseSensitive(parameters[0]);
            for (int i = 0; i < count; i++)
            {
                ITypeParameter parameter = parameters[i];
                if (LiteModelUtils.NamesMatch(parameter.Name, name, caseSensitive))
                    return parameter;
            }
            return null;
        }
        /// <summary>
        /// Searches type parameters from the innermost generic declaration outward, so a method's T
        /// shadows its class's T. After a generic element is checked the search resumes from its
        /// parent, and a generic element with null TypeParameters stops the search with null.
        /// </summary>
        private IElement FindTypeParameter(IElement start, string name)
        {
            if (start == null || name == null || name.Length == 0)
                return null;
            ITypeParameter parameter = null;
            IElement parent = start;
            while (parent != null)
            {
                IGenericElement generic = GetClosestGenericElement(parent);
                if (generic == null)
                    break;
                // parent moves to the generic element found, so the next step starts above it and
                // never checks the same declaration twice.
                parent = generic;
                ITypeParameterCollection parameters = generic.TypeParameters;
                if (parameters == null)
                    break;
                parameter = FindTypeParameter(parameters, name);
                if (parameter != null)
                    return parameter;
                parent = parent.Parent;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Collects the get and set methods of indexed properties whose names match; the properties
        /// themselves and all other members are left out. Returns an empty collection when no
        /// accessor matches, and null only for null members.
        /// </summary>
        private IElementCollection FindGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
        {
            if (members == null)
                return null;
            IElementCollection methods = new IElementCollection();
            foreach (IMemberElement item in members)
            {
                IPropertyElement property = item as IPropertyElement;
                if (property != null && property.IsIndexed)
                {
                    IMethodElement getMethod = property.GetMethod;
                    if (getMethod != null && LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
                        methods.Add(getMethod);
                    IMethodElement setMethod = property.SetMethod;
                    if (setMethod != null && LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
                        methods.Add(setMethod);
                }
            }
            return methods;
        }
        /// <summary>
        /// A member matching by name is added itself, and its accessors are not examined.
        /// Otherwise, for an indexed property, any accessor whose name matches is added instead, so
        /// a name can resolve to an accessor even when the property's own name differs.
        /// </summary>
        private IElementCollection FindMembersOrGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments)
        {
            if (members == null)
                return null;
            IElementCollection matches = new IElementCollection();
            foreach (IMemberElement item in members)
            {
                if (LiteModelUtils.NamesMatch(item, name, caseSensitive, useTypeArguments))
                {
                    matches.Add(item);
                    continue;
                }
                IPropertyElement property = item as IPropertyElement;
                if (property != null && property.IsIndexed)
                {
                    IMethodElement methodGetter = property.GetMethod;
                    if (methodGetter != null && LiteModelUtils.NamesMatch(methodGetter, name, caseSensitive, useTypeArguments))
                        matches.Add(methodGetter);
                    IMethodElement methodSetter = property.SetMethod;
                    if (methodSetter != null && LiteModelUtils.NamesMatch(methodSetter, name, caseSensitive, useTypeArguments))
                        matches.Add(methodSetter);
                }
            }
            return matches;
        }
        /// <summary>
        /// Returns null for a non-type element or a type without members, unlike the empty
        /// collection returned when members exist but none match.
        /// </summary>
        private IElementCollection FindMembersOrGetSetMethods(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
        {
            if (element == null)
                return null;
            IMemberElementCollection members = element.Members;
            if (members == null || members.Count == 0)
                return null;
            return FindMembersOrGetSetMethods(members.GetEnumerable(), name, caseSensitive, useTypeArguments);
        }
        #region FindMembers
        private IElementCollection FindMembers(IElement element, IExpression expr, string name)
        {
            return FindMembers(element, expr, name, true);
        }
        /// <summary>
        /// A generic name separator in the name turns on matching with type arguments. Case
        /// sensitivity follows the expression's language when there is an expression, otherwise the
        /// element's.
        /// </summary>
        private IElementCollection FindMembers(IElement element, IExpression expr, string name, bool filterByArguments)
        {
            ITypeElement type = element as ITypeElement;
            bool useTypeArgs = LiteModelUtils.HasGenericNameSeparator(name);
            bool caseSensitive = IsLanguageCaseSensitive(expr ?? element);
            IElementCollection itemsWithMatchingName = FindMembersOrGetSetMethods(type, name, caseSensitive, useTypeArgs);
            return ActivateAndFilterByArguments(itemsWithMatchingName, expr, filterByArguments);
        }
        /// <summary>
        /// Arity filtering runs before activation, so only generic types with the right number of
        /// type parameters are activated, and argument filtering then sees the activated members.
        /// </summary>
        private IElementCollection ActivateAndFilterByArguments(IElementCollection members, IExpression expr, bool filterByArguments)
        {
            IElementCollection membersWithMatchingArity = FilterGenericTypesByTypeParameterCounts(members, expr);
            IElementCollection itemsFound = GenericElementActivator.ActivateGenericElements(this, membersWithMatchingArity, expr);
            return FilterMembersByParameters(itemsFound, expr, filterByArguments);
        }
        /// <summary>
        /// Applies only when expr is a generic expression. Non-type members pass unchanged; a type
        /// passes only if its generic flag and type-parameter count both equal the expression's.
        /// For example, a reference with two type arguments drops a same-named type that has one
        /// type parameter.
        /// </summary>
        private IElementCollection FilterGenericTypesByTypeParameterCounts(IElementCollection members, IExpression expr)
        {
            if (members == null || expr == null)
                return members;
            IGenericExpression genericExpr = expr as IGenericExpression;
            if (genericExpr == null)
                return members;
            IElementCollection result = new IElementCollection();
            foreach (IElement element in members)
            {
                ITypeElement item = element as ITypeElement;
                if (item == null)
                    result.Add(element);
                else
                {
                    if (genericExpr.IsGeneric == item.IsGeneric && genericExpr.TypeArguments.Count == item.TypeParameters.Count)
                        result.Add(element);
                }
            }
            return result;
        }
        /// <summary>
        /// Inside a call on a method reference, candidates are split: fields and properties of
        /// delegate type are kept outright, and the rest go through a parameter filter built from
        /// the call's arguments, with the delegate-style entries placed first in the result. In any
        /// other case members are filtered by context, and only when expr leads to a method-group
        /// reference and the candidates form a method group.
        /// </summary>
        private IElementCollection FilterMembersByParameters(IElementCollection members, IExpression expr, bool filterByArguments)
        {
            if (members == null || members.Count == 0 || expr == null)
                return members;
            // Only a method call expression or statement parenting expr counts as a call context,
            // and only then are its arguments read.
            bool inCallContext = expr.Parent is IMethodCallExpression || expr.Parent is IMethodCallStatement;
            IExpressionCollection arguments = null;
            if (inCallContext)
            {
                IWithArguments parentCall = expr.Parent as IWithArguments;
                if (parentCall != null)
                    arguments = parentCall.Args;
            }
            if (!(expr is IMethodReferenceExpression) || !inCallContext)
            {
                IExpression methodRef = GetMethodGroupReference(expr);
                if (methodRef == null)
                    return members;
                if (!IsMethodGroup(members))
                    return members;
                return MemberWithParametersSearcher.FilterByContext(this, expr, members);
            }
            IElementCollection delegateMethods = new IElementCollection();
            MemberWithParametersFilter filter = new MemberWithParametersFilter(this, arguments, filterByArguments);
            // The same flag sets ArgumentCanBeUnresolved, so argument checking and this setting
            // switch on and off together.
            filter.ArgumentCanBeUnresolved = filterByArguments;
            IElementCollection membersWithVariableTypes = new IElementCollection();
            for (int i = 0; i < members.Count; i++)
            {
                IElement member = members[i];
                IHasType typed = member as IHasType;
                // Members with no declared type cannot be tested as delegates or indexers, so they
                // go straight to the parameter filter.
                if (typed == null || typed.Type == null)
                {
                    membersWithVariableTypes.Add(member);
                    continue;
                }
                IElement memberTypeElement = ResolveType(typed.Type);
                // Fields and properties whose type is a delegate are kept without argument checks,
                // since the call goes through the delegate; a method returning one is still filtered.
                if (memberTypeElement is IDelegateElement && !(member is IMethodElement))
                {
                    delegateMethods.Add(member);
                    continue;
                }
                // In Basic, a parameterless member whose type has an indexer matching the
                // arguments, or whose type reference is an array indexable by them, is kept as
                // callable. It still goes on to the parameter filter as well.
                if (ParserServices.LanguageService.IsBasic)
                {
                    IWithParameters withParams = member as IWithParameters;
                    if (withParams == null || withParams.Parameters == null || withParams.Parameters.Count == 0)
                    {
                        if (memberTypeElement is ITypeElement)
                        {
                            IElement defaultMember = FindIndexer((ITypeElement)memberTypeElement, arguments);
                            if (defaultMember != null)
                            {
                                delegateMethods.Add(member);
                            }
                        }
                        else if (memberTypeElement is ITypeReferenceExpression && IsArrayIndexer((ITypeReferenceExpression)memberTypeElement, arguments))
                        {
                            delegateMethods.Add(member);
                        }
                    }
                }
                membersWithVariableTypes.Add(member);
            }
            // Members kept by the parameter filter are appended after the delegate-style entries.
            IElementCollection result = filter.Apply(membersWithVariableTypes);
            if (result != null && result.Count > 0)
                delegateMethods.AddRange(result);
            return delegateMethods;
        }
        #endregion
        private bool IsConstField(IMemberElement member)
        {
            if (member == null)
                return false;
            IFieldElement field = member as IFieldElement;
            if (field == null)
                return false;
            return field.IsConst;
        }
        /// <summary>
        /// Keeps static members, const fields and nested types; elements that are not members are
        /// dropped, and a null input gives an empty collection.
        /// </summary>
        private IElementCollection FilterConstStaticMembersOrTypes(IElementCollection elements)
        {
            IElementCollection result = new IElementCollection();
            if (elements == null)
                return result;
            for (int i = 0; i < elements.Count; i++)
            {
                IMemberElement element = elements[i] as IMemberElement;
                if (element != null)
                {
                    if (element.IsStatic || IsConstField(element) || element is ITypeElement)
                        result.Add(element);
                }
            }
            return result;
        }
        /// <summary>
        /// First searches with the const-static filter and the last flag false. If nothing is
        /// found, it retries with NonPrivate set and the flag true. The matches are copied into an
        /// element collection and activated against expr.
        /// </summary>
        private IElementCollection FindConstStaticMembersOrTypes(ITypeElement type, IExpression expr, string name)
        {
            if (type == null || expr == null || string.IsNullOrEmpty(name))
                return null;
            ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
            IMemberElementCollection members = LiteModelUtils.FindMembers(this, type, name, filter, false);
            if (members == null || members.Count == 0)
            {
                filter.NonPrivate = true;
                members = LiteModelUtils.FindMembers(this, type, name, filter, true);
            }
            IElementCollection found = new IElementCollection();
            foreach (IElement element in members)
            {
                found.Add(element);
            }
            return GenericElementActivator.ActivateGenericElements(this, found, expr);
        }
        /// <summary>
        /// Compares the project's assembly name against each friend name, ignoring case; a project
        /// without an assembly name never counts as a friend.
        /// </summary>
        private static bool IsFriendProject(string[] friendAssemblies, IProjectElement project)
        {
            if (friendAssemblies == null || project == null)
                return false;
            string assemblyName = project.AssemblyName;
            if (string.IsNullOrEmpty(assemblyName))
                return false;
            for (int i = 0; i < friendAssemblies.Length; i++)
            {
                if (string.Compare(assemblyName, friendAssemblies[i], true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A project always sees its own internals; otherwise it must appear in the active
        /// project's friend list.
        /// </summary>
        private static bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project)
        {
            if (active == null || project == null)
                return false;
            if (active == project)
                return true;
            return IsFriendProject(active.FriendAssemblyNames, project);
        }
        /// <summary>
        /// Source elements check their own project, while elements from referenced assemblies check
        /// their assembly model's friend list; with no model they count as not visible.
        /// </summary>
        private static bool InternalsAreVisibleToProject(IElement element, IProjectElement project)
        {
            if (element == null || project == null)
                return false;
            if (!element.InReferencedAssembly)
                return InternalsAreVisibleToProject(element.Project, project);
            IAssemblyModel assemblyModel = element.AssemblyModel;
            if (assemblyModel == null)
                return false;
            return IsFriendProject(assemblyModel.FriendAssemblyNames, project);
        }
        /// <summary>
        /// Private members are always excluded. Internal members are also excluded when there is no
        /// expression or the expression's project cannot see the element's internals. The inversion
        /// turns this list of hidden visibilities into a keep filter.
        /// </summary>
        private IElementFilter GetMemberVisibilityFilter(IElement element, IExpression expr)
        {
            List<MemberVisibility> visibilities = new List<MemberVisibility>();
            visibilities.Add(MemberVisibility.Private);
            if (expr == null || !InternalsAreVisibleToProject(element, expr.Project))
                visibilities.Add(MemberVisibility.Internal);
            MemberVisibilityFilter filter = new MemberVisibilityFilter(visibilities);
            return new InversionFilter(filter);
        }
        private IElementCollection GetVisibleMembers(IElement element, IElementFilter filter)
        {
            ITypeElement typeElement = element as ITypeElement;
            if (typeElement == null)
                return null;
            return ElementCollector.Filter(typeElement.Members, filter);
        }
        /// <summary>
        /// Maps each member name to the first member found with that name, so later overloads are
        /// not stored; a non-type element yields an empty table.
        /// </summary>
        private Hashtable DumpMembers(IElement element)
        {
            Hashtable htMembers = new Hashtable();
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return htMembers;
            IMemberElementCollection members = type.Members;
            foreach (IMemberElement member in members)
            {
                if (!htMembers.ContainsKey(member.Name))
                    htMembers.Add(member.Name, member);
            }
            return htMembers;
        }
        private IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name)
        {
            return FindNonPrivateMembers(element, expr, name, true);
        }
        /// <summary>
        /// Searches each declaration of the type for visible members by name, and the first
        /// declaration with a hit decides. Name matches are activated, filtered for generic
        /// constructors, then narrowed by arguments. Failing that, matching indexed-property
        /// accessors are returned after activation but without argument filtering.
        /// </summary>
        private IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name, bool filterByArguments)
        {
            if (element == null || name == null || name == string.Empty)
                return null;
            IElementCollection elements = GetElementDeclarations(element);
            if (elements == null)
                return null;
            bool caseSensitive = IsLanguageCaseSensitive(expr ?? element);
            IElementFilter filter = GetMemberVisibilityFilter(element, expr);
            for (int i = 0; i < elements.Count; i++)
            {
                IElement type = elements[i];
                // The generic-separator check depends only on the name, so it gives the same value
                // for every declaration.
                bool useTypeArgs = LiteModelUtils.HasGenericNameSeparator(name);
                IElementCollection members = GetVisibleMembers(type, filter);
                IElementCollection itemsWithMatchingName = LiteModelUtils.FindElements(members, name, caseSensitive, useTypeArgs);
                if (itemsWithMatchingName != null && itemsWithMatchingName.Count > 0)
                {
                    itemsWithMatchingName = GenericElementActivator.ActivateGenericElements(this, itemsWithMatchingName, expr);
                    itemsWithMatchingName = FilterGenericConstructors(itemsWithMatchingName, expr);
                    return FilterMembersByParameters(itemsWithMatchingName, expr, filterByArguments);
                }
                if (members != null && members.Count > 0)
                {
                    itemsWithMatchingName = FindGetSetMethods(members.GetEnumerable(), name, caseSensitive, useTypeArgs);
                    if (itemsWithMatchingName != null && itemsWithMatchingName.Count > 0)
                        return GenericElementActivator.ActivateGenericElements(this, itemsWithMatchingName, expr);
                }
            }
            return null;
        }
        /// <summary>
        /// Drops constructors whose type's generic flag differs from the reference's, so a generic
        /// reference does not pick a non-generic type's constructor of the same name. Other members
        /// pass unchanged, and without an element reference expression nothing is filtered.
        /// </summary>
        private IElementCollection FilterGenericConstructors(IElementCollection members, IExpression expr)
        {
            IElementReferenceExpression elementRef = expr as IElementReferenceExpression;
            if (members == null || elementRef == null)
                return members;
            IElementCollection result = new IElementCollection();
            foreach (IElement element in members)
            {
                IMethodElement method = element as IMethodElement;
                if (method != null && method.IsConstructor)
                {
                    ITypeElement parent = method.ParentType;
                    if (parent != null && parent.IsGeneric != elementRef.IsGeneric)
                        continue;
                }
                result.Add(element);
            }
            return result;
        }
        #region FindMembersInTheCurrentType
        /// <summary>
        /// Activated generics, types with an assembly model and LiteElement types are returned as
        /// they are. Any other type is looked up again by its full name, and the declaration found
        /// in the model replaces it; that lookup can give null.
        /// </summary>
        private ITypeElement GetTypeElementDeclaration(ITypeElement type)
        {
            if (type == null)
                return null;
            if (type.IsActivatedGeneric)
            {
                return type;
            }
            if (type.AssemblyModel != null)
            {
                return type;
            }
            if (type is LiteElement)
                return type;
            return FindElementByFullName(type, type.FullName) as ITypeElement;
        }
        private ITypeElement GetParentOrCurrentType(IElement element)
        {
            if (element == null)
                return null;
            if (element is ITypeElement)
                return GetTypeElementDeclaration((ITypeElement)element);
            return GetParentType(element);
        }
        /// <summary>
        /// Returns an empty collection, never null, when the element has no parent or current type.
        /// </summary>
        private IElementCollection GetElementDeclarations(IElement element)
        {
            IElementCollection elements = new IElementCollection();
            ITypeElement parentType = GetParentOrCurrentType(element);
            // A source type gives each of its partial declarations, so members of every part are found.
            if (parentType is LanguageElement)
                elements.AddRange(FindAllPartialDeclarations(parentType));
            else if (parentType != null)
                elements.Add(parentType);
            return elements;
        }
        /// <summary>
        /// A type with a null or empty name counts as nameless; non-type members never do.
        /// </summary>
        private bool IsNamelessType(IMemberElement member)
        {
            ITypeElement type = member as ITypeElement;
            if (type == null)
                return false;
            string name = type.Name;
            if (name == null || name.Length == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Searches nameless nested types for matching fields and recurses into nameless types
        /// nested inside them; the first hit wins. Named nested types are not entered.
        /// </summary>
        private IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, string name)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return null;
            bool useTypeArgs = LiteModelUtils.HasGenericNameSeparator(name);
            bool caseSensitive = IsLanguageCaseSensitive(expr);
            IMemberElementCollection members = type.Members;
            IElementCollection itemsWithMatchingName;
            foreach (IMemberElement member in members)
            {
                if (IsNamelessType(member))
                {
                    ITypeElement nestedType = member as ITypeElement;
                    itemsWithMatchingName = LiteModelUtils.FindFields(nestedType, name, caseSensitive, useTypeArgs);
                    if (itemsWithMatchingName != null && itemsWithMatchingName.Count > 0)
                    {
                        return GenericElementActivator.ActivateGenericElements(this, itemsWithMatchingName, expr);
                    }
                    itemsWithMatchingName = FindFieldsInNestedTypes(nestedType, expr, name);
                    if (itemsWithMatchingName != null && itemsWithMatchingName.Count > 0)
                        return itemsWithMatchingName;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches by name among the delegate's own methods and passes the hits to
        /// ActivateDelegateMembersIfNeeded along with the delegate.
        /// </summary>
        private IElementCollection FindDelegateMembers(IDelegateElement delegateElement, IExpression expr, string name)
        {
            if (delegateElement == null)
                return null;
            IElementCollection delegateMethods = delegateElement.DelegateMethods;
            if (delegateMethods == null)
                return null;
            IElementCollection itemsFound = LiteModelUtils.FindElements(delegateMethods, name);
            if (itemsFound == null)
                return null;
            return GenericElementActivator.ActivateDelegateMembersIfNeeded(delegateElement, itemsFound);
        }
        /// <summary>
        /// For each declaration in turn it tries the declared members, then delegate methods, then
        /// fields of nameless nested types when the language supports root members, then module
        /// members. Every step runs on one declaration before the next declaration is tried, and
        /// the first non-empty result wins.
        /// </summary>
        private IElementCollection FindMembersInTheCurrentType(IElement start, IExpression expr, string name, bool filterByArguments)
        {
            if (start == null || name == null || name == string.Empty)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            IElementCollection elements = GetElementDeclarations(start);
            for (int i = 0; i < elements.Count; i++)
            {
                IElement declaration = elements[i];
                IElementCollection itemsFound = FindMembers(declaration, expr, name, filterByArguments);
                if (itemsFound != null && itemsFound.Count > 0)
                    return itemsFound;
                IDelegateElement delegateElement = declaration as IDelegateElement;
                if (delegateElement != null)
                {
                    itemsFound = FindDelegateMembers(delegateElement, expr, name);
                    if (itemsFound != null && itemsFound.Count > 0)
                        return itemsFound;
                }
                if (languageService.SupportsRootMembers())
                {
                    itemsFound = FindFieldsInNestedTypes(declaration, expr, name);
                    if (itemsFound != null && itemsFound.Count > 0)
                        return itemsFound;
                }
                itemsFound = FindModuleMembers(declaration, name, IsLanguageCaseSensitive(expr));
                if (itemsFound != null && itemsFound.Count > 0)
                    return itemsFound;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Interfaces and type parameters allow interface bases to be searched; for other types,
        /// interface bases are skipped during the hierarchy walk.
        /// </summary>
        private bool CanCheckInterfaces(IElement current)
        {
            if (current is IInterfaceElement)
                return true;
            ITypeElement type = current as ITypeElement;
            if (type != null && type.IsTypeParameter)
                return true;
            return false;
        }
        /// <summary>
        /// An element is inside a scope if it is parented by it, or else if its first name range
        /// lies within any of the scope's ranges.
        /// </summary>
        private bool IsLocatedInside(IElement element, IElement scope)
        {
            if (element == null || scope == null)
                return false;
            if (element.IsParentedBy(scope))
                return true;
            TextRange firstNameRange = element.FirstNameRange;
            SourceRange firstNameSourceRange = firstNameRange.ToSourceRange();
            ITextRangeCollection scopeRanges = scope.Ranges;
            if (scopeRanges == null || scopeRanges.Count == 0)
                return false;
            for (int i = 0; i < scopeRanges.Count; i++)
            {
                if (scopeRanges[i].ToSourceRange().Contains(firstNameSourceRange))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Each search starts with a fresh visited table, and the interface decision is made once
        /// from the starting type and kept through the recursion.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(IElement start, IExpression expr, string name, bool filterByArguments)
        {
            Hashtable types = new Hashtable();
            IElement parentOrCurrentType = GetParentOrCurrentType(start);
            bool canCheckInterfaces = CanCheckInterfaces(parentOrCurrentType);
            return FindMembersInHierarchy(types, start, expr, name, canCheckInterfaces, filterByArguments);
        }
        /// <summary>
        /// Walks base types depth first: each unvisited base is searched, then its own bases,
        /// before the next sibling base. The types table stops any type from being visited twice,
        /// so shared interfaces are searched once. Private members count only when the current type
        /// is nested in the base or expr lies inside it; otherwise only non-private members are
        /// searched. Returns an empty collection rather than null on a miss.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(Hashtable types, IElement start, IExpression expr, string name, bool canCheckInterfaces, bool filterByArguments)
        {
            #region Inputs check
            if (start == null || name == null || name == string.Empty)
                return null;
            #endregion
            IElementCollection result;
            ITypeElement parentOrCurrentType = GetParentOrCurrentType(start);
            ITypeElement[] baseOrInterfaceList = ResolveBaseTypes(parentOrCurrentType);
            for (int i = 0; i < baseOrInterfaceList.Length; i++)
            {
                ITypeElement type = baseOrInterfaceList[i];
                if (type != null)
                {
                    if (canCheckInterfaces || !(type is IInterfaceElement))
                    {
                        if (!types.ContainsKey(type))
                        {
                            types.Add(type, type);
                            // Being nested in the base or written inside its ranges grants access
                            // to its private members, so the unfiltered member search is used.
                            if ((parentOrCurrentType.IsParentedBy(type)) || (IsLocatedInside(expr, type)))
                                result = FindMembers(type, expr, name, filterByArguments);
                            else
                                result = FindNonPrivateMembers(type, expr, name, filterByArguments);
                            if (result != null && result.Count > 0)
                                return result;
                            result = FindMembersInHierarchy(types, type, expr, name, canCheckInterfaces, filterByArguments);
                            if (result != null && result.Count > 0)
                                return result;
                        }
                    }
                }
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Walks enclosing types outward from the nearest. In each one it tries static and const
        /// members or nested types, then module members, and the innermost type with a hit wins.
        /// </summary>
        private IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, string name)
        {
            if (start == null || expr == null || string.IsNullOrEmpty(name))
                return null;
            bool caseSensitive = IsLanguageCaseSensitive(start);
            for (ITypeElement outerType = GetParentType(start); outerType != null; outerType = GetParentType(outerType))
            {
                IElementCollection constItems = FindConstStaticMembersOrTypes(outerType, expr, name);
                if (constItems != null && constItems.Count > 0)
                    return constItems;
                IElementCollection items = FindModuleMembers(outerType, name, caseSensitive);
                if (items != null && items.Count > 0)
                    return items;
            }
            return null;
        }
        /// <summary>
        /// Uncached lookup over the modules of parent; the cached wrapper below delegates here on a
        /// miss.
        /// </summary>
        private IElementCollection FindModuleMembersInternal(IElement parent, string name, bool caseSensitive)
        {
            if (name == null || name.Length == 0)
                return null;
            return FindMembersInModules(GetModules(parent), name, caseSensitive);
        }
        /// <summary>
        /// Caches results by parent, name and case sensitivity, and stores the result whether or
        /// not anything was found, so a repeat miss is served from the cache too. With no cache
        /// available the search runs every time.
        /// </summary>
        private IElementCollection FindModuleMembers(IElement parent, string name, bool caseSensitive)
        {
            if (name == null || name.Length == 0)
                return null;
            IResolvingCache cache = GetResolvingCache();
            if (cache == null)
                return FindModuleMembersInternal(parent, name, caseSensitive);
            if (cache.ContainsModuleMembers(parent, name, caseSensitive))
                return cache.GetModuleMembers(parent, name, caseSensitive);
            IElementCollection result = FindModuleMembersInternal(parent, name, caseSensitive);
            cache.AddModuleMembers(parent, name, caseSensitive, result);
            return result;
        }
    }
}
