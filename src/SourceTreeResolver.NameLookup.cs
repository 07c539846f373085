/*
 * Looks up declarations for names in a parsed source tree. The names can be module members, using
 * and extern aliases, types or namespaces, members of a type and its relatives, indexers,
 * attribute arguments and master-page elements. FindDeclaration is the general entry point: it
 * tries narrow cases first (this/base references, attributes, attribute argument names, type
 * references) before the general member search. FindTypeOrNamespace and FindAliasOrTypeOrNamespace
 * walk a fixed list of scopes and return the first hit, so an earlier scope hides a later one.
 * ConvertExpression and ResolveInContext temporarily give an expression a different parent and
 * restore the old parent in a finally block. Case sensitivity is taken from the language of the
 * element the search starts from.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using EnvDTE;
    using System.Collections;
    using System.Collections.Specialized;
    using DevExpress.Xml;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Core;
    public partial class SourceTreeResolver : ISourceTreeResolver {

        /// <summary>
        /// Returns null for a null module list, an empty name or zero modules; otherwise returns a
        /// collection, possibly empty, of the matches from every module in list order. The
        /// caseSensitive argument is not read; the language of the first module decides instead.
        /// </summary>
        IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive) {
            if (modules == null) return null;
            if (name == null || name.Length == 0) return null;

            // Computed once for the name and passed to every per-module FindMembers call.
            bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);
            int count = modules.Count;
            if (count == 0) return null;
            // Only the first module is asked for its language, and its answer is applied to all
            // modules in the list.
            bool isCaseSensitive = IsLanguageCaseSensitive(modules[0]);
            IElementCollection members = new IElementCollection();
            for (int i = 0; i < count; i++) {
            	ITypeElement module = modules[i] as ITypeElement;
                // Called before FindMembers so that the member search sees the module as it is
                // after completion.
                CompleteElementIfNeeded(module);
                // A module that is not an ITypeElement reaches here as null after the as-cast.
                IElementCollection moduleMembers = LiteModelUtils.FindMembers(module, name, isCaseSensitive, hasGenericNameSeparator);
                if (moduleMembers != null && moduleMembers.Count > 0)
                    members.AddRange(moduleMembers);
            }

            return members;
        }
        /// <summary>
        /// A null element gives false; otherwise true exactly when no parent namespace is found.
        /// </summary>
        bool IsInDefaultNamespace(IElement element) {
            return element != null && GetParentNamespace(element) == null;
        }
        /// <summary>
        /// Never returns null. Fetches every module member named name in the project once, then
        /// filters that list level by level, from the namespace nearest start outward. For example,
        /// from start in namespace A.B the levels are "A.B", then "A", then the default namespace.
        /// The walk stops at the first level with any match, so a nearer namespace hides farther
        /// ones.
        /// </summary>
        IElementCollection FindModuleMembersInParentNamespaces(IElement start, string name) {
            IElementCollection members = new IElementCollection();
            if (start == null) return members;
            if (name == null || name.Length == 0) return members;
            IProjectElement project = GetProject(start);
            if (project == null) return members;

            // Returns empty early when the project has no module member of that name, so the level
            // walk never runs.
            IElementCollection allMembers = project.GetModuleMembers(name);
            if (allMembers == null || allMembers.Count == 0)
                return members;

            IElement current = start;
            while (current != null) {
                bool isDefaultNamespace = false;
                IElement parentNamespace = GetParentNamespace(current);
                if (parentNamespace == null) isDefaultNamespace = true;
                // Guards against a namespace that reports itself as its own parent, which would
                // loop forever. Reaching here means no earlier level matched, so the collection
                // returned is empty.
                if (parentNamespace == current)
                    return members;

                // current moves up one namespace before matching; on the first pass it becomes
                // start's own namespace, not start itself.
                current = parentNamespace;
                // The default-namespace level takes only modules outside any namespace; a namespace
                // level only modules of exactly that namespace.
                string namespaceText = string.Empty;
                // At the default level namespaceText stays empty and current is null, and the loop
                // ends after this pass.
                if (!isDefaultNamespace)
                    namespaceText = current.FullName;

                for (int i = 0; i < allMembers.Count; i++) {
                    IElement element = allMembers[i];
                    if (element != null) {
                        if (isDefaultNamespace && IsInDefaultNamespace(element))
                            members.Add(element);
                        else {
                            // Compares full names with C# string equality, which is ordinal and so
                            // case-sensitive whatever the source language.
                            if (GetParentNamespace(element) != null && GetParentNamespace(element).FullName == namespaceText)
                                members.Add(element);
                        }
                    }
                }
                // Outer levels are not searched once any level produced a match.
                if (members.Count > 0)
                    break;
            }

            return members;
        }
        /// <summary>
        /// Handles an expression that assigns a member inside an attribute's arguments. It finds
        /// the attribute's declaring type and looks the member name up in that type, then in its
        /// hierarchy, with argument filtering on. It returns null whenever a step fails or nothing
        /// matches, so callers never get an empty collection from it.
        /// </summary>
        IElementCollection FindAttributeMemberDeclaration(IElement element) {
            if (element == null) return null;

            if (!(element is IExpression)) return null;
            IExpression expr = (IExpression)element;
            if (!IsAttributeMemberAssignment(expr)) return null;

            // The attribute is the nearest enclosing element of kind Attribute; an expression
            // outside any attribute stops here.
            IAttributeElement attr = element.GetParent(LanguageElementType.Attribute) as IAttributeElement;
            if (attr == null) return null;

            IElement attributeDeclaration = FindAttributeDeclaration(attr);
            if (attributeDeclaration == null) return null;

            string name = LiteModelUtils.GetSignaturePart(element);
            if (name == null || name.Length == 0) return null;

            // search in current type
            IElementCollection result = FindMembersInTheCurrentType(attributeDeclaration, expr, name, true);
            if (result != null && result.Count != 0) return result;

            // search in hierarchy
            result = FindMembersInHierarchy(attributeDeclaration, expr, name, true);
            if (result != null && result.Count != 0) return result;

            return null;
        }
        /// <summary>
        /// Same lookup with argument filtering enabled.
        /// </summary>
        IElementCollection FindDeclaration(IElement element) {
        	return FindDeclaration(element, true);
        }
        /// <summary>
        /// Tries, in order, a this/base reference, an attribute's declaration, an attribute
        /// argument name, a type reference, and the general declaration search. It returns at the
        /// first step that yields anything. A null element gives an empty collection.
        /// </summary>
        IElementCollection FindDeclaration(IElement element, bool filterByArguments) {
            IElementCollection result = new IElementCollection();
            if (element == null) return result;

            // A this/base match and an attribute declaration each come back as a single element,
            // wrapped here in a one-item collection.
            IElement declaration = FindThisOrBaseReference(element);
            if (declaration != null) {
                result.Add(declaration);
                return result;
            }
            declaration = FindAttributeDeclaration(element);
            if (declaration != null) {
                result.Add(declaration);
                return result;
            }
            // result may become null here. If the element then has no name part, that null is
            // returned from the next check.
            result = FindAttributeMemberDeclaration(element);
            if (result != null && result.Count != 0) return result;

            string name = LiteModelUtils.GetSignaturePart(element);
            if (name == null || name.Length == 0) return result;

            // For a type reference, an empty answer from the type lookup does not end the search;
            // it falls through to the general FindDeclarations call.
            if (element is ITypeReferenceExpression) {
                IElementCollection typeRefResult = FindDeclarationsForTypeReference(element, name);
                if (typeRefResult != null && typeRefResult.Count > 0) return typeRefResult;
            }

            return FindDeclarations(element, element as IExpression, filterByArguments, name);
        }

        /// <summary>
        /// Uses the reference's signature name part as the alias name.
        /// </summary>
        IElement FindAlias(IElementReferenceExpression element) {
            if (element == null) return null;

            return FindAlias(element, LiteModelUtils.GetSignaturePart(element));
        }
        /// <summary>
        /// Reduces the expression while its parent is temporarily set to file, then puts the old
        /// parent back in finally, even when reduction throws. An expression that is not an
        /// IElementModifier is reduced with its parent unchanged. The result is null when the
        /// reduced object is not an IExpression.
        /// </summary>
        IExpression ConvertExpression(ISourceFile file, IExpression expression) {
            if (expression == null) return null;

            // Saved before re-parenting so that the finally block can restore the exact previous
            // parent, including null.
            IElement lParentBackup = expression.Parent;

            IElementModifier lElementModifier = expression as IElementModifier;
            if (lElementModifier != null)
                lElementModifier.SetParent(file);

            try {
                return LiteModelUtils.ReduceToCommonType(expression) as IExpression;
            } finally {
                if (lElementModifier != null)
                    lElementModifier.SetParent(lParentBackup);
            }
        }
        /// <summary>
        /// Converts the expression against the file first, then re-parents the converted expression
        /// under context while ResolveExpression runs. Name lookups made during resolution
        /// therefore start from context's scope. The previous parent is restored afterwards.
        /// </summary>
        IElement ResolveInContext(ISourceFile file, IElement context, IExpression expression) {
            if (file == null || expression == null) return null;

            IExpression lConvertedExpression = ConvertExpression(file, expression);
            IElement lParentBackup = lConvertedExpression.Parent;

            IElementModifier lElementModifier = lConvertedExpression as IElementModifier;
            if (lElementModifier != null)
                lElementModifier.SetParent(context);

            try {
                return ResolveExpression(lConvertedExpression);
            } finally {
                if (lElementModifier != null)
                    lElementModifier.SetParent(lParentBackup);
            }
        }
        /// <summary>
        /// A null element gives an empty sequence. For a source file, when the caller is not
        /// working with full LanguageElements, the file's root lite elements are used instead of
        /// AllChildren, and a null list of roots becomes empty.
        /// </summary>
        System.Collections.Generic.IEnumerable<IElement> GetChildren(IElement element, bool isLanguageElement) {
            if (element == null)
                return IElementCollection.Empty;

            if (element is ISourceFile && !isLanguageElement) {
                var lChildRoots = GetFileRootLiteElements((ISourceFile)element);
                return lChildRoots == null ? IElementCollection.Empty : lChildRoots;
            }

            return element.AllChildren;
        }

        /// <summary>
        /// Accepts either a namespace reference or a using statement that wraps one. An alias
        /// declaration is built only when IsMatchingAlias accepts it for start and name.
        /// </summary>
        IElement GetAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child) {
            INamespaceReference nsRef = child as INamespaceReference;
            if (nsRef == null && (child is IUsingDeclarationStatement))
                nsRef = ((IUsingDeclarationStatement)child).NamespaceReference;
            if (nsRef != null && IsMatchingAlias(nsRef, start, name, isCaseSensitive))
                return ConvertToAliasDeclaration(nsRef, start);
            return null;
        }
        /// <summary>
        /// Matches an extern alias by name with the given case sensitivity, then turns it into a
        /// declaration bound to its assembly.
        /// </summary>
        IElement GetExternAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child) {
            IExternAlias externAlias = child as IExternAlias;
            if (externAlias != null && LiteModelUtils.NamesMatch(externAlias, name, isCaseSensitive))
                return ConvertToExternAliasDeclaration(externAlias, start);
            return null;
        }
        /// <summary>
        /// Walks outward from start's parent. In each scope it checks every child for a matching
        /// using alias and then a matching extern alias, and returns the first hit. It returns null
        /// for a null start, an empty name, or a start with no files.
        /// </summary>
        IElement FindAlias(IElement start, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IFileCollection files = start.Files;
            if (files == null || files.Count == 0)
                return null;

            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            IElement lParent = start.Parent;
            // Decides how source-file children are enumerated in GetChildren during the walk.
            bool lIsLanguageElement = start is LanguageElement;
            while (lParent != null) {
                // Within one child the using alias is checked before the extern alias, and earlier
                // children win over later ones.
                foreach (IElement child in GetChildren(lParent, lIsLanguageElement)) {
                    IElement lElement = GetAliasDeclaration(start, name, isCaseSensitive, child);
                    if (lElement != null)
                        return lElement;
                    lElement = GetExternAliasDeclaration(start, name, isCaseSensitive, child);
                    if (lElement != null)
                        return lElement;
                }
                // When the next step would reach a project from something other than a source
                // file, the walk jumps to start's first file instead, so the file's own top-level
                // declarations are scanned. From the file it then continues up through its
                // parents.
                if (lParent.Parent is IProjectElement && !(lParent is ISourceFile))
                    lParent = start.FirstFile;
                else
                    lParent = lParent.Parent;
            }
            return null;
        }

        /// <summary>
        /// Returns null unless the reference has a name expression, a target expression and a
        /// start. With Options.ResolveAliases set, it returns an unresolved AliasDeclaration
        /// carrying the alias name and target. Otherwise it returns the resolved target element
        /// itself.
        /// </summary>
        IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start) {
            if (reference == null) return null;
            if (reference.NameExpression == null) return null;
            if (reference.Expression == null) return null;
            if (start == null) return null;

            if (Options.ResolveAliases)
                return new AliasDeclaration(reference.NameExpression.Name, reference.Expression) { NameRange = (SourceRange)reference.NameExpression.FirstNameRange };

            IElement result;
            // The alias target is resolved where the alias is declared (its file or namespace). If
            // that fails, it is looked up as a full name from the start element.
            result = ResolveInContext(start.Files[0], reference.Parent, reference.Expression);

            if (result == null)
                result = FindElementByFullName(start, reference.Expression.Name);
            // The alias target expression is passed in so that generic activation can use what
            // that expression says, and not what the name alone says.
            if (result != null)
                result = GenericElementActivator.ActivateGenericElementIfNeeded(result, reference.Expression);
            return result;
        }
        /// <summary>
        /// Returns null for a null alias or an alias with no project; otherwise asks the project
        /// for the assembly registered under the alias name.
        /// </summary>
        AssemblyReference FindAssemblyByAlias(IExternAlias alias) {
            if (alias == null)
                return null;

            IProjectElement lProject = GetProject(alias);
            if (lProject == null)
                return null;

            return lProject.FindAssemblyByAlias(alias.Name);
        }

        /// <summary>
        /// Requires a non-empty alias name and an assembly the project knows under that name. The
        /// declaration's name range is taken from the alias's first name range.
        /// </summary>
        IElement ConvertToExternAliasDeclaration(IExternAlias alias, IElement start) {
            if (alias == null)
                return null;

            if (string.IsNullOrEmpty(alias.Name))
                return null;

            AssemblyReference assemblyReference = FindAssemblyByAlias(alias);
            if (assemblyReference == null)
                return null;

            return new ExternAliasDeclaration(alias.Name, assemblyReference) { NameRange = (SourceRange)alias.FirstNameRange };
        }
        /// <summary>
        /// Accepts only alias-form namespace references declared in the same file as start. Files
        /// are compared by Name with ordinal string comparison. The alias name must match name
        /// under the given case rule, and the target expression must have a non-empty first name
        /// range.
        /// </summary>
        bool IsMatchingAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive) {
            if (alias == null) return false;
            if (!alias.IsAlias) return false;
            if (alias.NameExpression == null) return false;
            if (string.IsNullOrEmpty(name)) return false;
            if (alias.FirstFile == null || start.FirstFile == null || alias.FirstFile.Name != start.FirstFile.Name)
                return false;
            if (!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
                return false;
            IExpression expr = alias.Expression;
            if (expr == null || expr.FirstNameRange.IsEmpty)
                return false;
            return true;
        }
        /// <summary>
        /// Looks the full name up by location in the file, using the file's own language for case
        /// sensitivity.
        /// </summary>
        IElement FindElementByFullName(ISourceFile fileNode, string fullName) {
            if (fileNode == null) return null;
            return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
        }
        /// <summary>
        /// Scans every known assembly in collection order and returns the first match. It returns
        /// null when there are no assemblies or none contains the name.
        /// </summary>
        IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive) {
            AssemblyReferenceCollection assemblies = GetAllAssemblies();
            if (assemblies == null || assemblies.Count == 0)
                return null;
            IElement result = null;
            for (int i = 0, count = assemblies.Count; i < count; ++i) {
                AssemblyReference assembly = assemblies[i];
                if (assembly != null) {
                    result = assembly.FindElementByFullName(fullName, true, isCaseSensitive);
                    if (result != null)
                        return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Searches the assemblies listed for the file. SortedList yields values in key order, so
        /// the first assembly in that order that contains the full name wins.
        /// </summary>
        IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName) {
            if (file == null || fullName == null)
                return null;

            IElement result = null;
            SortedList list = file.AssemblyList;
            foreach (string path in list.Values) {
                result = FindElementByFullNameInsideAssembly(project, path, fullName);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Loads or reuses the assembly for the path and searches it, with case sensitivity taken
        /// from the project's language.
        /// </summary>
        IElement FindElementByFullNameInsideAssembly(IProjectElement project, string assemblyPath, string fullName) {
            if (assemblyPath == null || assemblyPath.Length == 0) return null;
            if (fullName == null || fullName.Length == 0) return null;

            return GetAssembly(assemblyPath).FindElementByFullName(fullName, /* get namespace */ true, project.IsCaseSensitiveLanguage);
        }

        /// <summary>
        /// Returns null for a null start or an empty name; otherwise uses start's language for case
        /// sensitivity.
        /// </summary>
        IElement FindElementByFullName(IElement start, string fullName) {
            if (start == null || string.IsNullOrEmpty(fullName)) return null;
            return FindElementByFullName(start, fullName, IsLanguageCaseSensitive(start));
        }
        /// <summary>
        /// Resolves start's project and passes it on; a null project selects the project-less path
        /// below.
        /// </summary>
        IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive) {
            if (start == null) return null;
            return FindElementByFullName(start, fullName, isCaseSensitive, GetProject(start));
        }
        /// <summary>
        /// With a project, the search goes to the project-level lookup. Without one, start's first
        /// file is used when it exists. If start has no file, start's assembly model is tried, then
        /// every assembly. The file branch does not fall back to assemblies.
        /// </summary>
        IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive, IProjectElement project) {
            if (start == null) return null;
            IElement result = null;
            // short-circuit - no files & assembly available
            if (project == null) {
                ISourceFile fileNode = null;
                if (start.Files != null && start.Files.Count > 0)
                    fileNode = start.Files[0];
                if (fileNode != null)
                    result = FindElementByFullName(fileNode, fullName);
                else {
                    // Used only when start has no source file to search by location.
                    IAssemblyModel assemblyModel = start.AssemblyModel;
                    if (assemblyModel != null)
                        result = assemblyModel.FindElementByFullName(fullName, isCaseSensitive);
                    if (result == null)
                        result = FindElementByFullNameInAllAssemblies(fullName, isCaseSensitive);
                }

                if (result != null)
                    return result;
            } else {
                result = FindElementByFullName(project, fullName, isCaseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// A new() or class constraint resolves to System.Object, and a struct constraint to
        /// System.ValueType. Any other constraint must be an INamedTypeParameterConstraint, because
        /// the cast below throws InvalidCastException otherwise.
        /// </summary>
        IElement ResolveConstraint(IElement start, ITypeParameterConstraint constraint) {
            if (start == null || constraint == null) return null;
            if (constraint is INewTypeParameterConstraint) return ResolveSystemObject(start);
            if (constraint is IClassTypeParameterConstraint) return ResolveSystemObject(start);
            if (constraint is IStructTypeParameterConstraint) return ResolveSystemValueType(start);
            INamedTypeParameterConstraint namedConstraint = (INamedTypeParameterConstraint)constraint;
            return ResolveType(namedConstraint.TypeReference);
        }

        /// <summary>
        /// Finds the type parameter named name visible from start and returns a synthesized type
        /// element standing for it, or null when there is no such parameter.
        /// </summary>
        IElement FindTypeForTypeParameter(IElement start, string name) {
            if (start == null || name == null || name.Length == 0) return null;
            IElement param = FindTypeParameter(start, name);
            if (param == null)
                return null;
            return CreateTypeParameterType((ITypeParameter)param);
        }
        /// <summary>
        /// Builds a lite type element named after the parameter. The first kind-deciding constraint
        /// fixes whether it is a class or a struct, and named bounds become ancestors. For example,
        /// "where T : struct, IComparable" yields a struct T with IComparable as its primary
        /// ancestor. "where T : Base, IDisposable" yields a class T with primary ancestor Base and
        /// secondary ancestor IDisposable.
        /// </summary>
        IElement CreateTypeParameterType(ITypeParameter param) {
            if (param == null)
                return null;

            LiteTypeElement lTypeParameterType = null;

            ITypeParameterConstraintCollection lConstraints = param.Constraints;
            for (int i = 0, count = lConstraints.Count; i < count; ++i) {
                ITypeParameterConstraint lConstraint = lConstraints[i];
                if (lConstraint != null) {
                    // A class constraint only creates the element; if a named bound already
                    // created a class, nothing changes.
                    if (lConstraint is IClassTypeParameterConstraint) {
                        if (lTypeParameterType == null)
                            lTypeParameterType = new LiteClassElement(param.Name);
                    } else if ((lConstraint is IStructTypeParameterConstraint) && lTypeParameterType == null) {
                        if (lTypeParameterType == null)
                            lTypeParameterType = new LiteStructElement(param.Name);
                    } else if (lConstraint is INamedTypeParameterConstraint) {
                        INamedTypeParameterConstraint lNamedConstraint = (INamedTypeParameterConstraint)lConstraint;
                        ITypeReferenceExpression lBound = lNamedConstraint.TypeReference;
                        // A bound that does not reduce to a LiteTypeReferenceExpression is
                        // skipped, and it neither creates the element nor adds an ancestor.
                        LiteTypeReferenceExpression lNamedBound = LiteModelUtils.ReduceToCommonType(lBound) as LiteTypeReferenceExpression;
                        if (lNamedBound != null) {
                            if (lTypeParameterType == null)
                                lTypeParameterType = new LiteClassElement(param.Name);
                            // The first accepted bound becomes the primary ancestor and each later
                            // one is added as a secondary ancestor, in constraint order.
                            if (lTypeParameterType.PrimaryAncestor == null) {
                                lTypeParameterType.SetPrimaryAncestor(lNamedBound);
                            } else
                                lTypeParameterType.AddSecondaryAncestor(lNamedBound);
                        }
                    }
                }
            }
            // With no usable constraints the parameter is treated as a class.
            if (lTypeParameterType == null)
                lTypeParameterType = new LiteClassElement(param.Name);
            lTypeParameterType.IsTypeParameter = true;
            // Parenting to the parameter's parent places the synthesized type in the declaring
            // scope, so lookups starting from it walk the same parents.
            lTypeParameterType.SetParent(param.Parent);
            return lTypeParameterType;
        }
        /// <summary>
        /// Same lookup without resolving the namespaces named in using declarations.
        /// </summary>
        IElement FindInUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInUsingDeclaration(start, expr, name, /* resolveUsingNamespace */ false);
        }
        /// <summary>
        /// Returns null when the current language service does not support root members. Otherwise
        /// a new UsingDeclarationResolver resolves name at start itself.
        /// </summary>
        IElement FindInUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if (start == null) return null;
            ILanguageService lLanguageService = ParserServices.LanguageService;

            if (!lLanguageService.SupportsRootMembers())
                return null;

            UsingDeclarationResolver lResolver = new UsingDeclarationResolver() { ResolveUsingNamespace = resolveUsingNamespace };
            return lResolver.Resolve(start, expr, name);
        }
        IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInParentLevelUsingDeclaration(start, expr, name, /* resolveUsingNamespace */ false);
        }
        /// <summary>
        /// Starts at start's parent, not at start, and asks one resolver at each enclosing element
        /// in turn up to the root. The nearest enclosing scope with a match wins.
        /// </summary>
        IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if (start == null) return null;
            ILanguageService lLanguageService = ParserServices.LanguageService;
            if (!lLanguageService.SupportsRootMembers())
                return null;

            UsingDeclarationResolver lResolver = new UsingDeclarationResolver() { ResolveUsingNamespace = resolveUsingNamespace };
            IElement lParentLevelScope = start.Parent;
            while (lParentLevelScope != null) {
                IElement lResolved = lResolver.Resolve(lParentLevelScope, expr, name);
                if (lResolved != null)
                    return lResolved;
                lParentLevelScope = lParentLevelScope.Parent;
            }
            return null;
        }
        IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInFileLevelUsingDeclaration(start, expr, name, /* resolveUsingNamespace */ false);
        }
        /// <summary>
        /// Same language gate as the other using lookups, but delegates to the resolver's
        /// file-level pass.
        /// </summary>
        IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if (start == null) return null;
            ILanguageService lLanguageService = ParserServices.LanguageService;
            if (!lLanguageService.SupportsRootMembers())
                return null;

            UsingDeclarationResolver lResolver = new UsingDeclarationResolver() { ResolveUsingNamespace = resolveUsingNamespace };
            return lResolver.ResolveFileLevel(start, expr, name);
        }
        /// <summary>
        /// Returns the first non-null result from a fixed sequence of scopes. The order runs from
        /// XAML and ASPX special cases and usings at start, through type parameters, the current
        /// and enclosing types, enclosing usings and namespaces, project and file-level usings, and
        /// finally referenced, included and global scopes. An earlier scope hides any same-named
        /// element in a later one. Null start or empty name gives null.
        /// </summary>
        IElement FindTypeOrNamespace(IElement start, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IElement result = null;

            // Computed once and used only by the two project-wide lookups.
            bool lIsLanguageCaseSensitive = IsLanguageCaseSensitive(start);

            // These two checks take only start, not name, and run before any name-based search.
            result = FindIfXamlFile(start);
            if (result != null)
                return result;

            result = FindAspxDeclaration(start);
            if (result != null)
                return result;

            // 0
            result = FindInUsingDeclaration(start, start as IExpression, name);
            if (result != null)
                return result;

            // 1
            result = FindTypeForTypeParameter(start, name);
            if (result != null)
                return result;
            result = FindInTheCurrentType(start, name);
            if (result != null)
                return result;
            result = FindInTheParentTypes(start, name);
            if (result != null)
                return result;

            // This first pass over enclosing usings does not resolve using namespaces; the pass
            // after the namespace searches does.
            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
            if (result != null)
                return result;

            // 2
            result = FindInTheCurrentNamespace(start, name);
            if (result != null)
                return result;
            result = FindInParentNamespaces(start, name);
            if (result != null)
                return result;

            // Namespaces named by enclosing usings are resolved only here, after the enclosing
            // namespaces, so a type in an enclosing namespace hides a type brought in this way.
            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name, /* resolveUsingNamespace */ true);
            if (result != null)
                return result;

            result = FindInProjectByFullName(start, name, lIsLanguageCaseSensitive);
            if (result != null)
                return result;

            result = FindInFileLevelUsingDeclaration(start, start as IExpression, name, /* resolveUsingNamespace */ true);
            if (result != null)
                return result;

            // 3
            result = FindInDefaultNamespace(start, name);
            if (result != null)
                return result;
            result = FindInReferencedNamespaces(start, name);
            if (result != null)
                return result;
            result = FindInReferencedToThisAssemblyNamespaces(start, name);
            if (result != null)
                return result;
            result = FindInsideIncludedFiles(start, name);
            if (result != null)
                return result;

            // The simple-name search of the project comes near the end, after every full-name and
            // reference-based scope.
            result = FindInProjectBySimpleName(start, name, lIsLanguageCaseSensitive);
            if (result != null)
                return result;
            result = FindInGlobalNamespaces(start, name);
            if (result != null)
                return result;

            return null;
        }
        /// <summary>
        /// Keeps only those project-imported namespaces that the project resolves to an
        /// INamespaceElement, without duplicates. It then searches them for name, passing false as
        /// the final option. Returns null for a null start, an empty name, or a start with no files
        /// or project.
        /// </summary>
        IElement FindInReferencedToThisAssemblyNamespaces(IElement start, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IFileCollection files = start.Files;
            if (files == null || files.Count == 0) return null;
            IProjectElement project = GetProject(start);
            if (project == null) return null;
            bool skipNamespaces = CheckSkipNamespaces(start);
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            StringCollection importedNamespaces = project.ImportedNamespaces;
            StringCollection realImportedNamespaces = new StringCollection();
            foreach (string importedNamespaceItem in importedNamespaces) {
                // An imported name that resolves to something other than a namespace, or to
                // nothing, is dropped here.
                INamespaceElement namespaceElement = project.FindElementByFullName(importedNamespaceItem) as INamespaceElement;
                if (namespaceElement != null && !realImportedNamespaces.Contains(importedNamespaceItem)) {
                    realImportedNamespaces.Add(importedNamespaceItem);
                }
            }

            return FindInReferencedNamespaces(project, start, realImportedNamespaces, name, isCaseSensitive, skipNamespaces, false);
        }
        /// <summary>
        /// Names the project classifies as built-in types are mapped to their full type name and
        /// looked up by full name only. Other names go through the scope chain with aliases, then
        /// FindTypeOrNamespace, and finally a full-name lookup as the last resort.
        /// </summary>
        IElement FindAliasOrTypeOrNamespace(IElement start, string name) {
            IElement result = null;
            IProjectElement project = GetProject(start);
            if (project != null && project.IsBuiltInType(start, name)) {
                name = project.GetFullTypeName(start, name);
                return FindElementByFullName(start, name);
            }
            // The enclosing types and namespaces are searched before the aliases, so a type there
            // hides an alias of the same name; an alias hides what the rest of the search finds.
            result = FindInTheCurrentType(start, name) ?? FindInTheParentTypes(start, name) ?? FindInTheCurrentNamespace(start, name) ?? FindInParentNamespaces(start, name) ?? FindAlias(start, name);
            if (result != null)
                return result;
            result = FindTypeOrNamespace(start, name);
            if (result != null)
                return result;
            return FindElementByFullName(start, name);
        }

        /// <summary>
        /// Runs the normal member search, then keeps every element the constructor filter rejects,
        /// so constructors are removed.
        /// </summary>
        IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name) {
            IElementCollection result = FindAllMembers(start, expr, name);
            InversionFilter filter = new InversionFilter(new ConstructorFilter());
            return ElementCollector.CollectElements(result, filter);
        }
        /// <summary>
        /// Walks the file's imported names in order and searches members only of those that resolve
        /// to a type, not a namespace. It returns the first non-empty match set. Null comes back
        /// when start, name, files or project are missing; an empty collection comes back when
        /// nothing matches.
        /// </summary>
        IElementCollection FindMembersInImportedTypes(IElement start, IExpression expr, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IProjectElement project = GetProject(start);
            IFileCollection files = start.Files;
            if (files == null || files.Count == 0) return null;
            ISourceFile file = files[0];
            // Checked after the file is taken, so a start without files returns null even when a
            // project exists.
            if (project == null) return null; // for first assembly project

            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
            if (importedNamespaces == null || importedNamespaces.Count == 0)
                return IElementCollection.Empty;

            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            for (int i = 0, count = importedNamespaces.Count; i < count; i++) {
                string namespaceName = importedNamespaces[i];
                IElement importedElement = FindElementByFullName(project, namespaceName, isCaseSensitive);
                if (importedElement is ITypeElement) {
                    // members of the type
                    IElementCollection result = FindMembers(importedElement, expr, name);
                    if (result != null && result.Count > 0)
                        return result;
                }
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Unlike FindMembersInImportedTypes, this loop runs from the last imported namespace to
        /// the first, so a later import wins. Only names that resolve to an INamespaceElement are
        /// searched for module members.
        /// </summary>
        IElementCollection FindModuleMembersInReferencedNamespaces(IElement start, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IProjectElement project = GetProject(start);
            IFileCollection files = start.Files;
            if (files == null || files.Count == 0) return null;
            ISourceFile file = files[0];
            if (project == null) return null; // for first assembly project

            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
            if (importedNamespaces == null || importedNamespaces.Count == 0)
                return IElementCollection.Empty;

            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            for (int i = importedNamespaces.Count - 1; i >= 0; i--) {
                string namespaceName = importedNamespaces[i];
                IElement namespaceElement = FindElementByFullName(project, namespaceName, isCaseSensitive);
                if (namespaceElement != null) {
                    IElementCollection namespaceElementMembers = null;
                    if (namespaceElement is INamespaceElement)
                        namespaceElementMembers = FindModuleMembers(namespaceElement, name, isCaseSensitive);
                    if (namespaceElementMembers != null && namespaceElementMembers.Count > 0)
                        return namespaceElementMembers;
                }
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Defaults: not a namespace search, and argument filtering on.
        /// </summary>
        IElementCollection FindAllMembers(IElement start, IExpression expr, string name) {
            return FindAllMembers(start, expr, name, false, true);
        }
        IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool filterByArguments) {
            return FindAllMembers(start, expr, name, false, filterByArguments);
        }
        /// <summary>
        /// Returns false when expr, its parent member or that member's name qualifier is null.
        /// </summary>
        bool IsInsideNameQualifier(IExpression expr) {
            if (expr == null) return false;
            IMemberElement parentMember = expr.ParentMember;
            if (parentMember == null) return false;
            IExpression nameQualifier = parentMember.NameQualifier;
            if (nameQualifier == null) return false;
            // A reference comparison: true when expr is the member's name qualifier or lies inside
            // it.
            return expr == nameQualifier || expr.IsParentedBy(nameQualifier);
        }
        /// <summary>
        /// Searches the current type, then the type hierarchy, then outer types, and returns the
        /// first non-empty result. When all three are empty, the outer-type result is returned as
        /// is, which may be null or empty. The isNamespace flag is not read.
        /// </summary>
        IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArguments) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;
            IElementCollection result = new IElementCollection();

            // 2) For all the types in the current type and namespace
            // members of the current type

            result = FindMembersInTheCurrentType(start, expr, name, filterByArguments);
            if (result != null && result.Count != 0) return result;

            // 3) For all the base types in hierarchy

            result = FindMembersInHierarchy(start, expr, name, filterByArguments);
            if (result != null && result.Count != 0)
                return result;

            // 3a) for possible outer type search case
            result = FindMembersInOuterTypes(start, expr, name);
            if (result != null && result.Count != 0)
                return result;

            return result;
        }

        /// <summary>
        /// Wraps the included-file lookup so that a generic element found there is activated
        /// against expr.
        /// </summary>
        IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name) {
            IElement element = FindInsideIncludedFiles(start, name);
            if (element != null)
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
            return null;
        }
        /// <summary>
        /// A start with no project falls back to the active project only for C++. A start with no
        /// files is searched with an empty file name; otherwise the first file's name is used.
        /// </summary>
        IElement FindInsideIncludedFiles(IElement start, string name) {
            if (start == null) return null;
            if (name == null || name == string.Empty) return null;

            // 5) For includes in files (native C++ only)
            IProjectElement project = GetProject(start);
            if (project == null)
                if (ParserServices.LanguageService.IsCPlusPlus)
                    project = ParserServices.SourceModelService.ActiveProject;
            if (project == null) return null;

            IFileCollection files = start.Files;

            if (files == null || files.Count == 0)
                return project.FindElementInsideIncludes(string.Empty, name); // to lookup stdlib.h

            ISourceFile file = files[0];
            return project.FindElementInsideIncludes(file.Name, name);
        }
        /// <summary>
        /// True when the member's name is one the language service calls qualified for the member's
        /// language; a null or empty name gives false.
        /// </summary>
        bool IsInterfaceMember(IMemberElement member) {
            if (member == null) return false;
            string name = member.Name;
            if (name == null || name.Length == 0) return false;
            return LanguageService.IsQualifiedName(name, LanguageService.GetLanguageID(member));
        }

        /// <summary>
        /// Copies the type's members into a collection, keeps properties that pass argument
        /// filtering with overload resolution enabled, and then picks one indexer from them.
        /// </summary>
        IElement FindIndexerInCurrentType(ITypeElement type, IExpressionCollection arguments) {
            if (type == null) return null;
            if (arguments == null) return null;

            ICollection members = LiteModelUtils.GetMembers(type);
            IElementCollection col = new IElementCollection();
            col.AddRange(members);
            members = FilterIndexers(col, arguments, true, false);
            return FindIndexer(members, arguments);
        }
        /// <summary>
        /// Keeps only properties, then optionally applies the parameter filter for the arguments.
        /// skipOverloadResolution is passed straight to that filter.
        /// </summary>
        IElementCollection FilterIndexers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution) {
            // filter by Kind == IndexerProperty
            members = ElementFilters.Property.Apply(members);

            // filter by arguments
            if (filterByArguments) {
                IElementCollectionFilter filter = new MemberWithParametersFilter(this, arguments, true) { SkipOverloadResolution = skipOverloadResolution };
                members = filter.Apply(members);
            }
            return members;
        }
        /// <summary>
        /// Returns the first member, in enumeration order, that is an indexed property with an
        /// unqualified name and whose parameter count and directions fit the arguments.
        /// </summary>
        IElement FindIndexer(ICollection members, IExpressionCollection arguments) {
            if (arguments == null) return null;
            if (members == null || members.Count == 0) return null;
            ParamsCountAndDirectionFilter filter = new ParamsCountAndDirectionFilter(arguments);
            IEnumerator enumerator = members.GetEnumerator();
            while (enumerator.MoveNext()) {
                IPropertyElement property = enumerator.Current as IPropertyElement;
                if (property != null && property.IsIndexed) {
                    if (!IsInterfaceMember(property)) {
                        if (filter.Apply(property))
                            return property;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Begins at the ancestor of the type that contains or is the given element, so the
        /// element's own type is not searched. It then moves from ancestor to ancestor until one
        /// yields an indexer or none remains.
        /// </summary>
        IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments) {
            if (type == null) return null;
            if (arguments == null) return null;
            IElement result = null;
            ITypeElement currentType = GetParentOrCurrentType(type);
            ITypeElement typeAncestor = ResolveTypeAncestor(currentType) as ITypeElement;
            while (typeAncestor != null) {
                result = FindIndexerInCurrentType(typeAncestor, arguments);
                if (result != null)
                    return result;

                typeAncestor = ResolveTypeAncestor(typeAncestor) as ITypeElement;
            }
            return null;
        }

        /// <summary>
        /// Returns at most one element: a type parameter of that name if one exists, otherwise the
        /// alias, type or namespace found by FindAliasOrTypeOrNamespace. Otherwise the collection
        /// is empty.
        /// </summary>
        IElementCollection FindDeclarationsForTypeReference(IElement start, string name) {
            IElementCollection declarations = new IElementCollection();
            IElement result = null;
            result = FindTypeParameter(start, name);
            if (result != null) {
                declarations.Add(result);
                return declarations;
            }
            result = FindAliasOrTypeOrNamespace(start, name);
            if (result != null) {
                declarations.Add(result);
                return declarations;
            }
            return declarations;
        }
        /// <summary>
        /// Applies only to an expression whose parent is a field with a node link, in a file that
        /// is a SourceFile. It reads the MasterPageFile attribute of that file's Page directive,
        /// turns it into a full path through the project, and searches the master file's snapshot
        /// elements for name. Any missing step gives null.
        /// </summary>
        IElement FindMasterDeclaration(IExpression expr, string name) {
            if (expr == null) return null;
            if (name == null || name.Length == 0) return null;
            IFileCollection files = expr.Files;
            if (files == null || files.Count == 0) return null;

            SourceFile lAspxFile = files[0] as SourceFile;
            if (lAspxFile == null) return null;

            IFieldElement field = expr.Parent as IFieldElement;
            if (field == null) return null;

            if (field.NodeLink == null) return null;

            PageDirective pageDirective = lAspxFile.FindChildByElementType(LanguageElementType.Page) as PageDirective;
            if (pageDirective == null) return null;
            HtmlAttribute masterPageFileAttribute = pageDirective.Attributes["MasterPageFile"];
            if (masterPageFileAttribute == null) return null;
            string masterPageFile = masterPageFileAttribute.Value;

            ProjectElement project = lAspxFile.Project;
            if (project == null) return null;
            masterPageFile = project.GetFullPath(masterPageFile);

            IElementCollection fileSnapshotList = project.SourceModel.GetFileSnapshotList(masterPageFile);
            return LiteModelUtils.FindElement(fileSnapshotList, name, IsLanguageCaseSensitive(expr));
        }
        /// <summary>
        /// Returns false only in two cases: the expression sits in an ASPX tag variable that is not
        /// run at server, or it sits in an HTML attribute whose element has no runat attribute.
        /// Every other case, including having no such parent, allows member search.
        /// </summary>
        bool CheckMemberSearchInTags(IExpression expr) {
            if (expr == null) return false;
            IElement parentAspxVariableOrHtmlAttribute = GetParentAspxVariableOrHtmlAttribute(expr);
            if (parentAspxVariableOrHtmlAttribute == null) return true;
            IBaseVariable aspxVariable = parentAspxVariableOrHtmlAttribute as IBaseVariable;
            HtmlAttribute htmlAttribute = parentAspxVariableOrHtmlAttribute as HtmlAttribute;
            if (aspxVariable == null && htmlAttribute == null) return true;
            if (aspxVariable != null && !aspxVariable.IsAspxTag) return true;
            if (aspxVariable != null && aspxVariable.IsRunAtServer) return true;
            if (htmlAttribute != null) {
                HtmlElement htmlElement = htmlAttribute.Parent as HtmlElement;
                if (htmlElement == null) return true;
                if (htmlElement.Attributes["runat"] != null) return true;
            }
            return false;
        }
        /// <summary>
        /// Refuses member search when tag rules forbid it or when expr lies inside one of its
        /// type's base type references. For example, in "class C : B" the name B is not looked up
        /// among C's own members. An expression with no enclosing type may always search.
        /// </summary>
        bool CanSearchMembers(IExpression expr) {
            if (expr == null) return false;
            if (!CheckMemberSearchInTags(expr))
                return false;
            ITypeElement type = expr.ParentType;
            if (type == null) return true;
            if (IsBaseTypeReference(type.PrimaryAncestor, expr)) return false;
            ITypeReferenceExpressionCollection secondaryAncestors = type.SecondaryAncestors;
            if (secondaryAncestors != null) {
                for (int i = 0, count = secondaryAncestors.Count; i < count; ++i) {
                    if (IsBaseTypeReference(secondaryAncestors[i], expr))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Matches by reference: expr is the base type reference itself or lies inside it.
        /// </summary>
        bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr) {
            if (typeRef == null) return false;
            if (expr == typeRef || expr.IsParentedBy(typeRef))
                return true;
            return false;
        }
        /// <summary>
        /// Returns the input unchanged when it is null or empty or when expr is null; otherwise
        /// delegates activation of every element to GenericElementActivator.
        /// </summary>
        IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr) {
            if (elements == null || elements.Count == 0) return elements;
            if (expr == null) return elements;
            return GenericElementActivator.ActivateGenericElements(this, elements, expr);
        }
    }
}
