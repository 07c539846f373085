/*
 * Works out the type or declaration that each kind of expression stands for, such as object
 * creations, casts, operators, method calls, member access, queries and XML literals, and returns
 * it as an element. Each Resolve overload handles one expression kind and calls back into
 * ResolveExpression for its subexpressions. ResolveExpression wraps every call to
 * expression.Resolve(this) in a resolving cache. It stores null under the key before resolving, so
 * a recursive request for the same key returns null instead of looping. ResolveMethodGroup uses
 * the same guard. Nested caches for declaration lookups and local variables, together with helpers
 * for full names, attribute names, file lookup and visibility, support the rest of the resolver.
 */
using EnvDTE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.General;
namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		/// <summary>
		/// Caches declaration lookups per start element and name, since what a name binds to
		/// depends on where it is looked up. Only elements with a scope (an enclosing type, else a
		/// namespace, else a XAML file) are cached.
		/// </summary>
		class ResolverDeclarationsCache
		{
			/// <summary>
			/// Maps each start element to a HybridObjectStorage of name-keyed declaration
			/// collections. Clear sets it to null.
			/// </summary>
			private Hashtable _Cache;

			public ResolverDeclarationsCache()
			{
				_Cache = new Hashtable();
			}
			
			/// <summary>
			/// Looks up the storage of the start element first and then the name, honouring
			/// ignoreCase. The result is true whenever the name is present, and the caller then
			/// gets whatever collection was stored under it.
			/// </summary>
			private bool GetDeclarations(Hashtable cache, IElement start, string name, bool ignoreCase,  out IElementCollection declarations)
			{
				declarations = null;

				object objStorage = cache[start];
				HybridObjectStorage storage = null;
				if (objStorage != null)
				{
					storage = (HybridObjectStorage)objStorage;

					string key = name;
					if (key != null)
					{
						if (storage.Contains(key, ignoreCase))
						{
							declarations = (IElementCollection)storage.Get(key, ignoreCase);
							return true;
						}
					}					
				}
				
				return false;			
			}

			/// <summary>
			/// Creates the storage of the start element on first use; a null name adds nothing,
			/// though the empty storage stays registered.
			/// </summary>
			private void PutDeclarations(Hashtable cache, IElement start, string name, IElementCollection declarations)
			{
				object objStorage = cache[start];
				HybridObjectStorage storage = null;
				if (objStorage != null)
				{
					storage = (HybridObjectStorage)objStorage;
				}
				
				if (storage == null)
				{
					storage = new HybridObjectStorage();
					cache.Add(start, storage);
				}

				string key = name;
				if (key != null)
				{
					storage.Add(key, declarations);
				}
			}

			/// <summary>
			/// The scope is only a gate for caching; the cache key is always the start element
			/// itself. The file check lowercases the full name, so "Main.XAML" and "main.xaml" both
			/// qualify, while any file without that ending leaves the scope null.
			/// </summary>
			private IElement GetScope(IElement start)
			{
			
				IElement scope = start.ParentType;
				if(scope == null)
					scope = start.ParentNamespace;
				if(scope == null)
					if(start.FirstFile != null)
						if(start.FirstFile.FullName.ToLower().EndsWith("xaml"))
							scope = start.FirstFile;
				return scope;
			}
			
			/// <summary>
			/// A start element with no scope always misses, so its lookups are recomputed each
			/// time.
			/// </summary>
			public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations)
			{
				declarations = null;
				IElement scope = GetScope(start);

				if (scope == null)
				{
					return false;
				}				

				return GetDeclarations(_Cache, start, name, ignoreCase, out declarations);
			}

			/// <summary>
			/// Applies the same scope gate as the public lookup, so nothing is written that
			/// GetDeclarations could never read back.
			/// </summary>
			public void PutDeclarations(IElement start, string name, IElementCollection declarations)
			{
				IElement scope = GetScope(start);
				if (scope == null)
				{
					return;
				}

				PutDeclarations(_Cache, start, name, declarations);
			}

			public void Clear()
			{
				if (_Cache != null)
				{
					_Cache.Clear();
				}

				_Cache = null;
			}
		}

		/// <summary>
		/// Groups local declarations by signature name so that FindDeclaration can pick, among
		/// same-named locals, the one that is both declared before a use and enclosing it. Case
		/// sensitivity follows the flag given by the caller.
		/// </summary>
		class LocalDeclarationCache
		{
			private Hashtable _Locals;

			public LocalDeclarationCache(IElementCollection locals, bool isCaseSensitive)
			{
				_Locals = HashtableUtils.CreateHashtable(isCaseSensitive);

				if (locals == null || locals.Count == 0)
				{
					return;
				}

				foreach (IElement element in locals)
				{
					// Locals with a null signature part are skipped. Same-named locals are
					// appended in the order of the input collection, and FindDeclaration relies on
					// that order.
					string name = LiteModelUtils.GetSignaturePart(element);
					if (name != null)
					{
						IElementCollection declarations = null;
						if (_Locals.ContainsKey(name))
						{
							declarations = _Locals[name] as IElementCollection;
						}
						else
						{
							declarations = new IElementCollection();
							_Locals.Add(name, declarations);
						}
						declarations.Add(element);
					}
				}
			}

			/// <summary>
			/// Compares only the start points of the first name ranges. A missing element, or
			/// missing name ranges on either side, yields false, so such a declaration is never
			/// excluded for position.
			/// </summary>
			private bool StartsAfter(IElement declaration, IElement element)
			{
				if (declaration == null || element == null)
				{
					return false;
				}

				if (declaration.NameRanges == null || declaration.NameRanges.Count == 0)
				{
					return false;
				}

				if (element.NameRanges == null || element.NameRanges.Count == 0)
				{
					return false;
				}

				TextRange declarationRange = declaration.NameRanges[0];
				TextRange elementRange = element.NameRanges[0];

				SourcePoint declarationPoint = declarationRange.Start;
				SourcePoint elementPoint = elementRange.Start;

				// For example, a declaration whose name starts after the use's name is rejected,
				// while one starting at or before it passes.
				return declarationPoint > elementPoint;
			}

			/// <summary>
			/// An unknown name yields an empty collection instead of null, so FindDeclaration
			/// returns null for it through its empty check.
			/// </summary>
			private IElementCollection GetLocals(string name)
			{
				IElementCollection declarations = new IElementCollection();
				if (!_Locals.ContainsKey(name))
				{
					return declarations;
				}

				return _Locals[name] as IElementCollection;
			}

			public IElement FindDeclaration(IElement start, string name)
			{
				IElementCollection declarations = GetLocals(name);
				if (declarations == null || declarations.Count == 0)
				{
					return null;
				}

				int count = declarations.Count;
				// Walks from the last collected declaration backwards, so the latest matching
				// declaration wins. For example, with x declared in two sibling blocks, the one
				// whose parent does not contain the use is skipped by the parent check.
				for (int i = count - 1; i >= 0; i--)
				{
					IElement element = declarations[i];
					if (!StartsAfter(element, start))
					{
						IElement parent = SourceModelUtils.GetParent(element);
						if (parent != null)
						{
							// The use must lie inside the element that owns the declaration; a
							// declaration from a block that has already closed is not matched even
							// if it comes earlier in the text.
							if (start.IsParentedBy(parent))
							{
								return element;
							}
						}
					}
				}
                return null;
			}
		}

		#region helpers for resolving anonymous types

		/// <summary>
		/// The anonymous type is parented to the enclosing query expression when there is one, else
		/// to the initializer itself.
		/// </summary>
		private IElement GetParentForObjectInitializer(IObjectInitializerExpression init)
		{
			if (init == null)
				return null;
			IElement parent = init.GetParent(LanguageElementType.QueryExpression);
			if (parent != null)
				return parent;
			return init;
		}

		/// <summary>
		/// Builds a fresh anonymous type on every call, adding one member for each non-null
		/// initializer for which GetAnonymousTypeMember returns a member. Reuse across calls comes
		/// only from the cache in ResolveExpression.
		/// </summary>
		private IElement ResolveAnonymousType(IObjectInitializerExpression init)
		{
			if (init == null)
				return null;

			LiteAnonymousTypeElement anonType = new LiteAnonymousTypeElement();
			IElement parent = GetParentForObjectInitializer(init);
			anonType.SetParent(parent);

			IExpressionCollection initializers = init.Initializers;
			for (int i = 0, count = initializers.Count; i < count; i++)
			{
				IExpression expr = initializers[i];
				if (expr == null)
					continue;
				LiteMemberElement member = GetAnonymousTypeMember(expr);
				if (member != null)
					anonType.AddMember(member);
			}
			return anonType;
		}

		/// <summary>
		/// Treats a call whose source is a plain reference named like a built-in type as a
		/// conversion to that type. This applies only in languages whose service supports root
		/// members. Any other call returns null here.
		/// </summary>
		private IElement ResolveMethodCallTypeCast(IMethodCallExpression expression)
		{
			if (expression == null)
				return null;
			IReferenceExpression reference = expression.Source as IReferenceExpression;
			if (reference == null)
				return null;
			ILanguageService langService = ParserServices.LanguageService;
			if (!langService.SupportsRootMembers())
				return null;

			string refName = reference.Name;
			if (langService.IsBuiltInType(refName))
			{
				string fullTypeName = langService.GetFullTypeName(refName);
				return this.ResolveType(expression, fullTypeName);
			}
			return null;
		}

		#endregion
		#region IExpressionResolver Members

		/// <summary>
		/// Creation without an object type but with an initializer is an anonymous type; creation
		/// with neither resolves to null.
		/// </summary>
		public IElement Resolve(IObjectCreationExpression expression)
		{
			if (expression == null)
				return null;

			IExpression typeRefExpr = expression.ObjectType;
			if (typeRefExpr == null)
			{
				IObjectInitializerExpression init = expression.ObjectInitializer;
				if (init != null)
				{
					return ResolveAnonymousType(init);
				}
				return null;
			}

			// Resolves the created type through the cached path; an unresolved type ends
			// resolution with null.
			IElement typeRefElement = ResolveExpression(typeRefExpr);
			if (typeRefElement == null)
				return null;

			ILanguageService langService = ParserServices.LanguageService;
			bool byReference = true;
			if (langService.IsCPlusPlus)
			{
				// VSNET compiler codemodel (for cpp project) does not support ByReference result.
				// just in case this changed in the future...
				if (!(expression is ManagedObjectCreationExpression) && !(expression is LiteElement))
					byReference = false;
			}
			// In languages without implicit pointers the result is wrapped in a type reference
			// carrying the byReference flag chosen above; otherwise the type element is returned
			// as is.
			if (!langService.SupportsImplicitPointers())
			{
				return LiteModelUtils.CreateTypeReferenceExpression(typeRefElement, true, byReference);
			}
			return typeRefElement;
		}

		/// <summary>
		/// A cast's type is the type named in the cast, not the type of the casted operand.
		/// </summary>
		public IElement Resolve(ITypeCastExpression expression)
		{
			if (expression == null)
				return null;

			IExpression typeReference = expression.TypeReference;
			if (typeReference == null)
				return null;

			return ResolveExpression(typeReference);
		}

		/// <summary>
		/// The conditional cast's right side names the target type, so that side alone decides the
		/// result.
		/// </summary>
		public IElement Resolve(IConditionalTypeCast expression)
		{
			if (expression == null)
				return null;

			IExpression right = expression.RightSide;
			if (right == null)
				return null;

			return ResolveExpression(right);
		}

		/// <summary>
		/// Type checks always produce Boolean, resolved relative to the expression itself.
		/// </summary>
		public IElement Resolve(ITypeCheckExpression expression)
		{
			if (expression == null)
				return null;

			return Resolve(expression, PrimitiveType.Boolean);
		}

		/// <summary>
		/// Resolves a type name in three ways: an unqualified name is looked up by scope, a
		/// global-qualified name only by full name, and any other qualified name through aliases,
		/// its resolved source, a namespace full name and finally the full signature. Found types
		/// are activated with the expression's type arguments where needed.
		/// </summary>
		public IElement Resolve(ITypeReferenceExpression expression)
		{
			if (expression == null)
				return null;

			if(expression is IAnonymousTypeReferenceExpression)
			{
				return ((IAnonymousTypeReferenceExpression)expression).AnonymousType;
			}

			// Anonymous types can be reached through the resolve point as well as directly, so
			// both are checked before any name lookup.
			IElement resolvePoint = GetResolvePoint(expression);

			if(resolvePoint is IAnonymousTypeReferenceExpression)
			{
				return ((IAnonymousTypeReferenceExpression)resolvePoint).AnonymousType;
			}

			IExpression source = expression.Source;
			if (source == null)
			{
				// Falls back to a general declaration search when the type lookup finds nothing.
				IElement result = ResolveType(resolvePoint, LiteModelUtils.GetSignaturePart(expression));
				if (result == null)
				{
					result = FindFirstElementDeclaration(expression);
				}	
				// A non-type result is accepted only when it is a typedef field, which is replaced
				// by the type it declares; anything else ends with null.
				if (!ElementFilters.IsTypeOrNamespace(result))
				{
					IFieldElement fieldResult = result as IFieldElement;
					if (fieldResult != null && fieldResult.IsTypeDef)
					{
						result = ResolveElementTypeDeclaration(fieldResult);
					}
					else
					{
						return null;
					}
				}
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
			}
			else
			{
				// A global reference as source skips all scope-relative lookup and searches by
				// full name from the resolve point only.
				if(SourceModelUtils.IsGlobalReferenceExpression(source as IReferenceExpression))
				{ 
					IElement globalResult = FindElementByFullName(resolvePoint, LiteModelUtils.GetSignaturePart(expression));
					if (globalResult == null || !ElementFilters.IsTypeOrNamespace(globalResult))
					{
						return null;
					}
					return GenericElementActivator.ActivateGenericElementIfNeeded(this, globalResult, expression);
				}
				else
				{
					// resolving Aliases
					IQualifiedAliasExpression qualifiedAlias = source as IQualifiedAliasExpression;
					if (qualifiedAlias != null)
					{
						// An alias-qualified name takes the first declaration the alias yields,
						// without generic activation.
						IElementCollection declarations = FindExpressionDeclarationInAlias(qualifiedAlias, expression);
						if (declarations != null && declarations.Count > 0)
							return declarations[0];
					}							

					if (expression.HasElementType || expression.IsNullable)
					{
						// This is Primitive type. Like "int*" in the c++/cli declaration
						// "public ref class IntPtr {"        
						// ignore resolvePoint and stop resolution here!
						return expression;
					}

					// For Outer.Inner, Outer is resolved first and Inner is searched inside it;
					// the first nested declaration wins.
					IElement sourceType = ResolveExpression(source);
					if (sourceType != null)
					{
						string typeName = LiteModelUtils.GetSignaturePart(expression);
						IElementCollection nestedDeclarations = FindDeclarationsInContext(sourceType, expression, typeName);
						if (nestedDeclarations != null && nestedDeclarations.Count > 0)
						{
							return GenericElementActivator.ActivateGenericElementIfNeeded(this, nestedDeclarations[0], expression);
						}

						// When the source is a namespace, the full name is composed instead; for
						// example namespace "System.Collections" and name "Generic" give
						// "System.Collections.Generic".
						INamespaceElement namespaceElement = sourceType as INamespaceElement;
						if (namespaceElement != null)
						{
							IElement result = FindElementByFullName(
								expression, GetFullName(namespaceElement.FullName, typeName));

							if (result != null)
							{
								return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
							}
						}
					}

					// As a last resort, names made only of plain references are looked up by their
					// full signature from the resolve point.
					if(QualifiedExpressionHelper.HasCleanReferences(expression))
					{
						IElement metadataElement = FindElementByFullName(resolvePoint, expression.FullSignature);
						if(metadataElement != null)
						{
							return GenericElementActivator.ActivateGenericElementIfNeeded(this, metadataElement, expression);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Maps the primitive kind to its full type name and resolves that core type relative to
		/// start, so the result depends on where start sits.
		/// </summary>
		public IElement Resolve(IElement start, PrimitiveType type)
		{
			if (start == null)
				return null;
			string fullName = PrimitiveTypeUtils.GetFullTypeName(type);
			return ResolveCoreType(start, fullName);
		}		

		public IElement Resolve(IPrimitiveExpression expression)
		{
			if (expression == null)
				return null;

			IElement type = Resolve(expression, expression.PrimitiveType);
			// The language may turn the primitive type into a pointer type.
			return ResolveLanguagePointerType(expression, type);
		}

		public IElement Resolve(IThisReferenceExpression expression)
		{
			if (expression == null)
				return null;

			return FindThisReference(expression);
		}

		public IElement Resolve(IBaseReferenceExpression expression)
		{
			if (expression == null)
				return null;

			return FindBaseReference(expression);
		}

		/// <summary>
		/// Yields the type of the indexer declaration that the expression selects, or null when
		/// none is found.
		/// </summary>
		public IElement Resolve(IIndexerExpression expression)
		{
			IElement declaration = FindIndexerDeclaration(expression);
			if (declaration != null)
			{
				return ResolveElementType(declaration);
			}
			return null;
		}

		/// <summary>
		/// Resolves to Boolean, the same as a plain type check.
		/// </summary>
		public IElement Resolve(ITypeOfIsExpression expression)
		{
			if (expression == null)
				return null;

			return Resolve(expression, PrimitiveType.Boolean);
		}

		/// <summary>
		/// The size is always typed as Integer.
		/// </summary>
		public IElement Resolve(ISizeOfExpression expression)
		{
			if (expression == null)
				return null;

			return Resolve(expression, PrimitiveType.Integer);
		}

		/// <summary>
		/// Takes the operand's type, lets an operator declaration found for that type replace it,
		/// and then adjusts for pointers. Increment and decrement keep the operand type; other
		/// operators pass through ChooseAppropriateType.
		/// </summary>
		public IElement Resolve(IUnaryOperatorExpression expression)
		{
			if (expression == null)
				return null;

			IExpression expr = expression.Expression;
			if (expr == null)
				return null;

			IElement exprType = ResolveExpression(expr);
			IElement declType = ResolveElementType(exprType);

			IElement opType = ResolveUnaryOperatorExpression(expression, declType);
			if (opType != null)
			{
				declType = opType;
			}

			ITypeReferenceExpression typeRef = declType as ITypeReferenceExpression;
			// Through a complex pointer, operators other than increment and decrement yield the
			// pointed-to base type.
			if (typeRef != null && IsComplexPointer(typeRef) && !(expression is IUnaryIncrementExpression) && !(expression is IUnaryDecrementExpression))
			{
				declType = ResolveType(typeRef.BaseType);
			}

			if (expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
			{
				return declType;
			}

			return ChooseAppropriateType(expression, declType);
		}

		public IElement Resolve(IBinaryOperatorExpression expression)
		{
			if (expression == null)
				return null;

			// The operator resolution picks the result type, and the language may then turn it
			// into a pointer type.
			IElement type = ResolveBinaryOperatorExpression(expression);                       
			return ResolveLanguagePointerType(expression, type);
		}

		public IElement Resolve(ITypeOfExpression expression)
		{
			if (expression == null)
				return null;

			// typeof always yields System.Type, resolved as a core type from the expression.
			return ResolveCoreType(expression, "System.Type");
		}

		public IElement Resolve(IMethodReferenceExpression expression)
		{
			if (expression == null)
				return null;

			// Without a source the name is resolved by scope; with one, the first declaration
			// found for the whole expression is used.
			if (expression.Source == null)
			{
				return ResolveElementType(ResolveFirst(expression, LiteModelUtils.GetSignaturePart(expression)));
			}

			return ResolveElementType(FindFirstDeclaration(expression));
		}
			
		/// <summary>
		/// Resolves a call in two phases. A call that actually indexes something, such as a
		/// property, an array or a delegate, returns early with the element type. Otherwise
		/// overloads are matched against the arguments, with extension methods and built-in type
		/// casts as fallbacks, and the first remaining candidate's type is returned.
		/// </summary>
		public IElement Resolve(IMethodCallExpression expression)
		{
			if (expression == null)
				return null;

			IExpression source = expression.Source;
			if (source == null)
				return null;

            IElement extensionObjectDeclaration = null;
			IExpressionCollection args = expression.Arguments;

            IElementCollection overloads = null;
			if (source is IMethodReferenceExpression || source is IElementReferenceExpression)
			{
                // Also reports through the out argument whether the source was reached through an
                // extension object; that later allows the extension-method search.
                overloads = FindDeclarationForExpression(source, out extensionObjectDeclaration);
				if (overloads != null && overloads.Count > 0)
				{
					IElement firstDeclaration = overloads[0];
					// Parentheses after a non-method, non-implicit variable are taken as indexing
					// rather than a call.
					if (firstDeclaration != null && !(firstDeclaration is IMethodElement) && !IsImplicitVariable(firstDeclaration))
					{
						IElement indexer = null;

						IPropertyElement prop = firstDeclaration as IPropertyElement;
						if (prop != null)
						{
							// An indexed property already declares the indexed value's type.
							if (prop.IsIndexed){ 	
								return ResolveElementType(prop);                                                         
							}
							else
							{
								ITypeReferenceExpression propTypeRef = prop.Type;
								if (propTypeRef != null)
								{
									// A non-indexed property is indexed through an indexer on its
									// own type, if it has one that fits the arguments.
									ITypeElement propType = propTypeRef.Resolve(this) as ITypeElement;
									indexer = this.FindIndexer(propType, expression.Arguments);
									if (indexer != null)
									{
										return ResolveElementType(indexer);
									}
								}
							}
						}

						IElement resolvedType = ResolveElementType(firstDeclaration);

						if (resolvedType is ITypeElement)
						{
							indexer = this.FindIndexer((ITypeElement)resolvedType, expression.Arguments);
							if (indexer != null)
							{
								return ResolveElementType(indexer);
							}
						}

						ITypeReferenceExpression typeRef = resolvedType as ITypeReferenceExpression;
						// An array called with arguments yields its element type.
						if (typeRef != null && typeRef.IsArrayType)
						{
							return ResolveType(typeRef.BaseType);
						}

						ITypeElement typeElem = resolvedType as ITypeElement;
						if (typeElem != null)
						{
							indexer = FindIndexer(typeElem, expression.Arguments);
							if (indexer != null)
							{
								return ResolveElementType(indexer);
							}
						}
					}
				}
			}
			else
			{
				// Any other source is resolved as an expression, and an unresolved source ends the
				// call with null.
				IElement sourceType = ResolveExpression(source);
				if (sourceType == null)
				{
					return null;
				}

				if (sourceType is ITypeReferenceExpression)
				{
					ITypeReferenceExpression sourceTypeRef = (ITypeReferenceExpression)sourceType;
					// A type with an element type, such as a pointer or array, resolves to that
					// element type when called.
					if (sourceTypeRef.HasElementType && sourceTypeRef.BaseType != null)
					{
						return ResolveExpression(sourceTypeRef.BaseType);
					}

					sourceType = ResolveExpression(sourceTypeRef);
				}

				// Calling a value of delegate type gives the delegate's declared type.
				IDelegateElement sourceDelegate = sourceType as IDelegateElement;
				if (sourceDelegate != null)
				{
					IElement typeElement = ResolveType(sourceDelegate.Type);
					if (typeElement != null)
					{
						return typeElement;
					}
				}

				IElement indexer = FindIndexer(sourceType as ITypeElement, args);
				if(indexer != null)
					return ResolveElementType(indexer);
			}

			IElement declaration = null;
			// Narrows the candidates to methods or delegates that fit the arguments; after the
			// expression branch the candidate list is still null.
			overloads = FindMethodOrDelegateDeclarations(overloads, args);
			if (overloads == null || overloads.Count == 0)
			{
				// Extension methods are searched only when the declaration lookup reported an
				// extension object and no ordinary overload fits.
				if (extensionObjectDeclaration != null)
				{
					overloads = FindExtensionMethodDeclarations(source as IMethodReferenceExpression, expression.Arguments, true);
				}
			}

			if (overloads != null && overloads.Count > 0)
			{
				declaration = overloads[0];
			}

			// Delegates go through the internal element type resolution directly.
			if (declaration is IDelegateElement)
			{
				return ResolveElementTypeInternal(declaration);
			}

			if (declaration == null)
			{
				// With no declaration at all, the call may still be a built-in type conversion.
				IElement typeCastResult = ResolveMethodCallTypeCast(expression);
				if (typeCastResult != null)
					return typeCastResult;
			}
			return ResolveElementType(declaration);
		}

        // there is no `IsNot` operator in other languages
        public IElement Resolve(IIsNotExpression expression)
        {
            // Resolves to Boolean, like the other type checks.
            if (expression == null)
            {
                return null;
            }
            else
            {
                return Resolve(expression, PrimitiveType.Boolean);
            }
        }

		#endregion
		#region Parent's Object Initializer Expression

		/// <summary>
		/// Returns the nearest ancestor statement, or null when no ancestor is one.
		/// </summary>
		private IElement GetParentStatement(IElement element)
		{
			if (element == null)
			{
				return null;
			}

			IElement parent = element.Parent;
			while (parent != null)
			{
				if (parent is IStatement)
				{
					break;
				}
				parent = parent.Parent;
			}

			return parent;
		}

		/// <summary>
		/// Statements, variables, anonymous methods and members mark code block boundaries for the
		/// initializer search below.
		/// </summary>
		private static bool IsCodeBlockElement(IElement element)
		{
			if (element == null)
				return false;

			return element is IStatement || element is IBaseVariable || element is IAnonymousMethodExpression || element is IMemberElement;
		}

		/// <summary>
		/// Climbs parents looking for an object initializer, stopping at the first code block
		/// boundary so that an initializer outside the current statement or member is not matched.
		/// </summary>
		static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression)
		{
			if (expression == null)
				return null;

			IElement child = expression;
			IElement parent = child.Parent;

			while (parent != null)
			{
				if (IsCodeBlockElement(parent))
					return null;
				if (parent is IObjectInitializerExpression)
					return (IObjectInitializerExpression)parent;

				child = parent;
				parent = child.Parent;
			}

			return null;
		}

		#endregion		
		#region IMemberAccessExpression Members

		/// <summary>
		/// Inside an object initializer of a creation with an explicit type, member access resolves
		/// to that created type. Otherwise the access is bound to the enclosing With statement's
		/// expression.
		/// </summary>
		public IElement Resolve(IMemberAccessExpression expression)
		{
			if (expression == null)
				return null;

			IObjectInitializerExpression parentObjInit = GetParentObjectInitializerExpression(expression);
			if (parentObjInit != null)
			{
				IObjectCreationExpression parent = parentObjInit.Parent as IObjectCreationExpression;
				if (parent != null && parent.ObjectType != null)
				{
					return ResolveExpression(parent.ObjectType);
				}
			}

			IElement element = expression.ParentWith;
			if (element == null)
				return null;

			if (element is IWithStatement)
			{				
				IWithStatement with = (IWithStatement)element;
				IExpression source = with.Expression;
				if (source == null)
					return null;

				// When the access lies inside the With's own expression, it refers to the next
				// outer With, so that one is used instead.
				if (expression.IsParentedBy(source))
				{
					with = with.GetParent(LanguageElementType.With) as IWithStatement;
				}

				if (with == null)
					return null;

				source = with.Expression;
				if (source == null)
					return null;
				return ResolveExpression(source);
			}
			return null;
		}

		#endregion
        #region Queries

        /// <summary>
        /// A query resolves through its translation. A translation that is itself a query
        /// expression base is not resolved further and gives null.
        /// </summary>
        public IElement Resolve(IQueryExpression expression)
        {
            if (expression == null)
                return null;                      

            IExpression selectExpression = expression.Translation;
            if (selectExpression == null)
                return null;            

            if (selectExpression is IQueryExpressionBase)
                return null;            

            return ResolveExpression(selectExpression);
        }

        #endregion
        #region Member Initializers

        public IElement Resolve(IMemberInitializerExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            // The first declaration the initializer refers to decides the type.
            IElementCollection declarations = FindDeclarationForExpression(expression);
            if (declarations == null || declarations.Count == 0)
            {
                return null;
            }
            
            return ResolveElementType(declarations[0]);
        }

        #endregion
		#region Xml

        public IElement Resolve(IXmlNode expression)
        {
            if (expression == null)
            {
                return null;
            }

            return ResolveSystemXElement(expression);
        }

        /// <summary>
        /// A document whose first child is a processing instruction is typed as an XDocument; any
        /// other XML expression is typed as an XElement.
        /// </summary>
        public IElement Resolve(IXmlExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            IElementCollection children = expression.Children;
            if (children != null && children.Count > 0)
            {
                XmlProcessingInstruction procInstruction = children[0] as XmlProcessingInstruction;
                if (procInstruction != null)
                {
                    return ResolveSystemXDocument(expression);
                }
            }

            return ResolveSystemXElement(expression);
        }

        public IElement Resolve(IXmlElementReferenceExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            // Element references are typed as a sequence of XElement.
            return ResolveSystemIEnumerableOfXElement(expression);
        }

        public IElement Resolve(IXmlAttributeReferenceExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            // Attribute references are typed as a string.
            return ResolveSystemString(expression);
        }

        public IElement Resolve(IGetXmlNamespaceOperator expression)
        {
            if (expression == null)
            {
                return null;
            }

            return ResolveXNamespace(expression);
        }

		#endregion
        #region Resolving Cache
        
        /// <summary>
        /// With metadata info the key is the full signature, shared by every expression with that
        /// signature; without it the key is the expression instance.
        /// </summary>
        bool ContainsResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo)
        {
            if (cache == null || expression == null)
            {
                return false;                
            }

            if (metaDataInfo != null)
            {
                return cache.ContainsMetaDataElement(metaDataInfo.FullSignature);
            }

            return cache.ContainsResolvedElement(expression);
        }

        IElement GetResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo)
        {
            if (cache == null || expression == null)
            {
                return null;                
            }

            if (metaDataInfo != null)
            {
                IElement result = cache.GetMetaDataElement(metaDataInfo.FullSignature);
                // Generic metadata entries hold the template, so each expression activates it with
                // its own type arguments on the way out.
                if (metaDataInfo.TypeRef.IsGeneric)
                {
                    result = GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
                }
                return result;
            }

            return cache.GetResolvedElement(expression);
        }

        void AddResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo, IElement result)
        {
            if (cache == null || expression == null)
            {
                return;                
            }

            if (metaDataInfo != null)
            {
                // Storing the generic template instead of an activated instance keeps one
                // expression's type arguments out of the entry another expression reads.
                if (metaDataInfo.TypeRef.IsGeneric)
                {
                    IGenericElement genericResult = result as IGenericElement;
                    if (genericResult != null && genericResult.GenericTemplate != null)
                    {
                        result = genericResult.GenericTemplate;
                    }
                }
                else if (LiteModelUtils.HasGenericOuterClasses(metaDataInfo.TypeRef) &&
                    !LiteModelUtils.SignatureContainsTypeArguments(metaDataInfo.FullSignature))
                {
                    metaDataInfo.FullSignature = metaDataInfo.AssemblyName + LiteModelUtils.GetSignatureWithTypeArguments(metaDataInfo.TypeRef);
                }

                cache.AddMetaDataElement(metaDataInfo.FullSignature, result);
            }
            else
            {
                cache.AddResolvedElement(expression, result);
            }

            return;
        }

		#endregion
		#region ISourceTreeResolver Members

        /// <summary>
        /// Central entry point for every resolution. With no cache, or for expressions carrying
        /// their own resolve point, it calls expression.Resolve(this) directly. Otherwise it
        /// returns a cached result or computes and stores one. When profiling is on, each call is
        /// timed as a task named after the expression.
        /// </summary>
        public IElement ResolveExpression(IExpression expression)
        {
            if (expression == null)
            {
                return null;
            }

            IProfilingTask task = null;

            if(ParserServices.ProfilingService.NeedProfileResolving)
			{
				string exprName = expression.Name;
				string exprStr = expression.ToString();
				task = ParserServices.ProfilingService.StartTask("Resolving: " + exprName + " " + exprStr);
			}                
			            
            try
            {
                IResolvingCache cache = GetResolvingCache();
                if (cache == null)
                {
                    return expression.Resolve(this);
                }

                if (expression is IHasResolvePoint)
                {
                    return expression.Resolve(this);
                }

                //metadata cache info
                ExpressionCacheInfo metaDataInfo = ExpressionCacheInfo.GetMetaDataTypeRef(expression);

                // A cached null counts as a hit, so an expression that resolved to nothing, or
                // whose resolution is still in progress, returns null at once.
                if (ContainsResolvedElement(cache, expression, metaDataInfo))
                {
                    return GetResolvedElement(cache, expression, metaDataInfo);
                }

                IElement result = null;

                try
                {
                    //puts null in case recursion occurs
                    AddResolvedElement(cache, expression, metaDataInfo, result);
                    result = expression.Resolve(this);
                }
                finally
                {
                    // Runs even when resolution throws, so the entry ends up holding either the
                    // result or the null placeholder.
                    AddResolvedElement(cache, expression, metaDataInfo, result);
                }
                return result;
            }
            finally
			{
                if (task != null)
                { 
                    ParserServices.ProfilingService.EndTask(task);
                }
			}
		}

        /// <summary>
        /// Messages are sent only while a profiling task exists, that is, when resolving is being
        /// profiled.
        /// </summary>
        void LogMessage(IProfilingTask task, string msg)
        {
            if (task == null)
            {
                return;
            }

            Log.SendMsg(msg);
        }
		
		/// <summary>
		/// Builds a method group only when every declaration found for the reference is a method.
		/// For example, three declarations of which two are methods give null.
		/// </summary>
		IElement ResolveMethodGroupCore(IExpression expression)
		{
			if (expression == null)
			{
				return null;
			}

			IExpression reference = GetMethodGroupReference(expression);
			if (reference == null)
			{
				return null;
			}

			// The second argument is passed as false, which differs from the plain lookups
			// elsewhere.
			IElementCollection allDeclarations = FindDeclarationForExpression(reference, false);

			if (allDeclarations == null || allDeclarations.Count == 0)
			{
				return null;
			}

				IElementCollection allMethods = ElementFilters.Method.Apply(allDeclarations);

			if (allMethods == null || allMethods.Count == 0 || allMethods.Count != allDeclarations.Count)
			{
				return null;
			}

            LiteMethodGroupElement result = new LiteMethodGroupElement();
            result.AddElements(allMethods);

			return result;			
		}

		public IElement ResolveMethodGroup(IExpression expression)
		{
			if (expression == null)
			{
				return null;
			}

			IResolvingCache cache = GetResolvingCache();
			if (cache == null)
			{
				return ResolveMethodGroupCore(expression);
			}

			// Method groups use a separate cache slot with the same null-first guard against
			// recursion as ResolveExpression.
			if (cache.ContainsResolvedMethodGroup(expression))
			{
				return cache.GetResolvedMethodGroup(expression);
			}

			IElement result = null;
			cache.AddResolvedMethodGroup(expression, result);
			try
			{
				result = ResolveMethodGroupCore(expression);
			}
			finally
			{
				cache.AddResolvedMethodGroup(expression, result);
			}

			return result;
		}

        /// <summary>
        /// Turns a nullable type reference into Nullable activated with the reference's base type;
        /// a non-nullable reference, or a missing Nullable type, gives null.
        /// </summary>
        public IElement ResolveNullable(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null || !typeRef.IsNullable)
            {
                return null;
            }

            ITypeElement nullableElement = ResolveSystemNullable(typeRef);
            if (nullableElement == null)
            {
                return null;
            }

            ITypeReferenceExpressionCollectionImpl args = new ITypeReferenceExpressionCollectionImpl();
            args.Add(typeRef.BaseType);

            return GenericElementActivator.ActivateGenericElementIfNeeded(nullableElement, args);
        }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element)
		{
			// Defaults to adding the suffix only when the name lacks it.
			return FormAttributeName(element, AttributeSyffixAppendOptions.AppendIfAbsent);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element, AttributeSyffixAppendOptions options)
		{
			// A null element gives an empty string, while a null or empty name gives null.
			if (element == null)
				return String.Empty;
			string name = element.Name;

			if(name == null || name.Length == 0)
				return null;

			// Starts with "@" => This is invalid attribute, so don't modify name!
			if(name.StartsWith("@"))
			{
				name = SourceModelUtils.CleanUpName(name);
			}
			else
			{
				switch(options)
				{
					case AttributeSyffixAppendOptions.DoNotAppend:
						break;
					case AttributeSyffixAppendOptions.AppendIfAbsent:
						// The suffix check ignores case: "Obsolete" becomes "ObsoleteAttribute",
						// while "MyATTRIBUTE" stays unchanged.
						if(name.ToLower().EndsWith("attribute"))
							break;
						else
							name += "Attribute";
						break;
					case AttributeSyffixAppendOptions.Always:
						name += "Attribute";
						break;
					default:
						break;
				}
			}

			return name;
		}

        public void SetResolvingCache (IResolvingCache cache)
        {
            // A cache set here overrides the shared one until it is replaced; passing null falls
            // back to the shared cache.
            _ResolvingCache = cache;
        }

        public IResolvingCache GetResolvingCache ()
        {
            if (_ResolvingCache != null)
            {
                return _ResolvingCache;
            }

            // Without an own cache the resolver uses the one LiteModelUtils provides, which may
            // itself be null and then disables caching in ResolveExpression.
            return LiteModelUtils.GetResolvingCache ();
        }

		public IElement GetDeclaration (IElement element)
		{
			if (element == null)
				return null;

			string name = element.Name;
			if (element is INamespaceElement)
				return ResolveFirst (element, name);

			// Go up as many scopes as we can, looking for a declaration matching the specified element.
			IElement declaration = FindFirstElementDeclaration (element);

			// No match, but there is a member with that signature, so
			// find the type pointed to by the member's ITypeReferenceExpression.
			if (ElementFilters.IsMember (declaration) && IsTypeReference (declaration, element) && !IsTypeDefDeclaration (declaration) && !(declaration is ITypeElement))
				declaration = ResolveType (element, name);

			return declaration;
		}

		/// <summary>
		/// Only variables flagged as typedefs count; any other element gives false.
		/// </summary>
		private bool IsTypeDefDeclaration (IElement declaration)
		{
			IBaseVariable variable = declaration as IBaseVariable;
			return variable != null && variable.IsTypeDef;
		}

		#endregion
		#region GetFullName

		/// <summary>
		/// Joins non-empty parts with dots after converting access operators in each part; null and
		/// empty parts are skipped without extra separators. For example, ("", "A::B", "C") gives
		/// "A.B.C". A single part is returned unchanged, without conversion.
		/// </summary>
		public static string GetFullName(params string[] parts)
		{
			if (parts == null || parts.Length == 0)
				return String.Empty;

			if (parts.Length == 1)
				return parts[0];

			string separator = ".";
			StringBuilder fullName = new StringBuilder();
			// Add first part
			string part = parts[0];
			if (part != null && part.Length > 0)
			{	// Convert Book::Author (Managed C++) to Book.Author which is the same as VB
				part = SourceModelUtils.ReplaceAccessOperators(part);
				fullName.Append(part);
			}

			// Add next parts with separator
			for (int i = 1, count = parts.Length; i < count; i++)
			{
				part = parts[i];

				if (part != null && part.Length > 0)
				{
					if (fullName.Length > 0)
						fullName.Append(separator);
					// Convert Book::Author (Managed C++) to Book.Author which is the same as VB
					part = SourceModelUtils.ReplaceAccessOperators(part);
					fullName.Append(part);
				}
			}
			return fullName.ToString();
		}

		#endregion

		#region FindFile

		/// <summary>
		/// Matches the name against file names without their extension, ignoring case, and returns
		/// the first match. For example, "Form1" finds "form1.cs".
		/// </summary>
		private static ISourceFile FindFile(IProjectElement project, string name)
		{
			ISourceFileCollection files = project.GetAllFiles();
			if (files == null)
				return null;

			for (int i = 0; i < files.Count; i++)
			{
				ISourceFile file = files[i];
				string baseName = Path.GetFileNameWithoutExtension(file.Name);
				if (String.Compare(baseName, name, true) == 0)
				{
					return file;
				}
			}

			return null;
		}

		#endregion
		#region IVisibilityValidator Members

		/// <summary>
		/// Looks for a string literal argument that, after trimming, starts with value followed by
		/// a comma. For example, value "Lib" matches " Lib, Key" but not "Lib" alone or "Library,
		/// Key".
		/// </summary>
		private static bool HasArgument(IAttributeElement attr, string value)
		{
			if (attr == null || attr.Arguments == null || String.IsNullOrEmpty(value))
				return false;
			for (int i = 0; i < attr.Arguments.Count; i++)
			{
				IPrimitiveExpression expr = attr.Arguments[i] as IPrimitiveExpression;
				if (expr != null && expr.Value != null && expr.PrimitiveType == PrimitiveType.String)
				{
					string arg = (string)expr.Value;
					arg = arg.Trim();
					if (arg.StartsWith(value + ","))
						return true;
				}
			}

			return false;
		}

		public void SetActiveProject(IProjectElement project)
		{
			// Holds the project weakly, so setting it does not keep the project alive.
			_ActiveProject = new WeakReference(project);
		}

		public static bool IsVisibleFromImports(IProjectElement project, IElement element)
		{
			if (element == null)
				return false;

			// Namespaces are always visible
			if (element is INamespaceElement)
				return true;

			// Top-level classes are always visible internall (file-protected)			
			if (element.Project != null && element.Project == project)
				return true;

			// Check the member's visibility
			// Compiler will find Public, Internal (friend) declarations
			if (element is IMemberElement)
			{
				IMemberElement member = (IMemberElement)element;
				return member.Visibility == MemberVisibility.Public
					|| member.Visibility == MemberVisibility.Published
					|| (member.Visibility == MemberVisibility.Internal
						// the element might be from another file that uses InternalsVisibleTo
						&& InternalsAreVisibleToProject(element, project));
			}
			// Elements that are not members, such as types seen outside their own project, are not
			// visible here.
			return false;
		}

		#endregion
		#region Options

		public SourceTreeResolverOptions Options
		{
			get { return _Options; }
		}

		#endregion

		#region ISourceTreeResolver Members

		public ISourceModelService SourceModelService
		{
			get { return _SourceModelService; }
		}

		#endregion
		#region Services

		public ILanguageService LanguageService
		{
			get { return _LanguageService; }
		}

		#endregion

		#region helper functions

		/// <summary>
		/// Orders candidates by their number of optional parameters, fewest first. A candidate with
		/// no collection of optional parameters sorts before any that has one; for example, counts
		/// 0 and 2 compare as less.
		/// </summary>
		private class OptionalParametersCountComparer : IComparer
		{
			public static readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();

			public int Compare(object x, object y)
			{
				IElementCollection xOptParams = ParametersHelper.GetOptionalParameters(x as IWithParameters);
				IElementCollection yOptParams = ParametersHelper.GetOptionalParameters(y as IWithParameters);

				if (xOptParams == null && yOptParams == null)
				{
					return 0;
				}
				
				if (xOptParams == null)
				{
					return -1;
				}

				if (yOptParams == null)
				{
					return 1;
				}

				return Comparer.DefaultInvariant.Compare(xOptParams.Count, yOptParams.Count);
			}
		}

		/// <summary>
		/// Only namespaces depend on the language's nested-namespace setting; every other element,
		/// or any element when no language service exists, allows nested search.
		/// </summary>
		public static bool SupportsNestedSearch(IElement element)
		{
			if (element == null)
			{
				return false;
			}

			if (ParserServices.LanguageService == null)
			{
				return true;
			}

			if (element is INamespaceElement) 
			{
				return ParserServices.LanguageService.SupportsNestedNamespaceSearch();
			}			

			return true;
		}

		/// <summary>
		/// True only for a reference expression whose parent is neither a namespace reference nor
		/// another reference expression.
		/// </summary>
		public static bool CheckSkipNamespaces(IElement element)
		{
			if (element == null)
			{
				return false;
			}			

			IReferenceExpression refExpr = element as IReferenceExpression;
			if (refExpr == null) 
			{
				return false;
			}

			if (refExpr.Parent is INamespaceReference) 
			{
				return false;
			}

			IReferenceExpression parentRefExpr = refExpr.Parent as IReferenceExpression;
			if (parentRefExpr != null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True only for a reference expression whose parent is a method reference expression.
		/// </summary>
		public static bool CheckTypesFirst(IElement element)
		{
			if (element == null)
			{
				return false;
			}

			IReferenceExpression refExpr = element as IReferenceExpression;
			if (refExpr == null) 
			{
				return false;
			}

			if (refExpr.Parent is INamespaceReference) 
			{
				return false;
			}

			IReferenceExpression parentRefExpr = refExpr.Parent as IReferenceExpression;
			if (parentRefExpr != null)
			{
				return parentRefExpr is IMethodReferenceExpression;
			}

			return false;
		}

		#endregion
	}
}
