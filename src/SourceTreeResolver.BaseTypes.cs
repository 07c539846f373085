using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		Hashtable _BaseTypesCache = new Hashtable();

		/// <summary>
		/// The nearest member of type's ancestors that target matches, followed to its own base
		/// member; null when no ancestor declares it.
		/// </summary>
		IMemberElement GetBaseMember(ITypeElement type, IMemberElement target)
		{
			foreach (ITypeElement baseType in ResolveAllBaseTypes(type))
			{
				IElementCollection matches = FindMatchingMembers(new IElementCollection(LiteModelUtils.GetMembers(baseType)), target, true);
				if (matches != null && matches.Count > 0)
					return GetBaseMember((IMemberElement)matches[0]);
			}
			return null;
		}
		/// <summary>
		/// Adds type's base types depth first, each once. An activated generic type counts once
		/// per template, since each resolution activates a new one.
		/// </summary>
		void ResolveAllBaseTypes(ArrayList result, Hashtable visited, ITypeElement type)
		{
			if (type == null)
				return;
			visited[GetVisitedKey(type)] = type;
			foreach (ITypeElement baseType in ResolveBaseTypes(type))
				if (!visited.ContainsKey(GetVisitedKey(baseType)))
				{
					result.Add(baseType);
					ResolveAllBaseTypes(result, visited, baseType);
				}
		}
		static object GetVisitedKey(ITypeElement type)
		{
			return type.IsActivatedGeneric ? (object)type.FullName : type;
		}
		ITypeElement GetElementType(IElement element)
		{
			return ResolveElementType(element) as ITypeElement;
		}
		/// <summary>
		/// The type from the core library (the first assembly that declares System.Object): the
		/// active project's own when it references one, else the running runtime's.
		/// </summary>
		ITypeElement FindElementInCoreAssembly(string typeName, bool isCaseSensitive)
		{
			// The null literal has no type name.
			if (String.IsNullOrEmpty(typeName))
				return null;
			foreach (AssemblyReference assembly in GetAllAssemblies())
				if (assembly.FindElementByFullName("System.Object", true) != null)
					return assembly.FindElementByFullName(typeName, isCaseSensitive) as ITypeElement;
			return null;
		}
		bool IsSystemObject(ITypeElement type)
		{
			return type.FullName == "System.Object";
		}
		ITypeElement[] GetBaseTypesFromCache(ITypeElement type)
		{
			if (type == null)
				return new ITypeElement[0];
			return (ITypeElement[])_BaseTypesCache[type];
		}
		void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes)
		{
			_BaseTypesCache[type] = baseTypes;
		}
		/// <summary>
		/// The ancestor class (or System.Object, System.Enum) first, then the interfaces named
		/// among the ancestors. An interface's ancestor is its first base interface, so it stands
		/// alone only for an interface without base interfaces.
		/// </summary>
		ITypeElement[] ResolveBaseTypesInternal(ITypeElement type)
		{
			ArrayList result = new ArrayList();
			foreach (object baseType in ResolveBaseTypesList(type, type.SecondaryAncestors))
				if (baseType is IInterfaceElement)
					result.Add(baseType);
			ITypeElement ancestor = ResolveTypeAncestor(type) as ITypeElement;
			if (ancestor != null && (result.Count == 0 || !(type is IInterfaceElement)))
				result.Insert(0, ancestor);
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}
		IElement FindAncestorClassOrStruct(ITypeElement type, LiteTypeReferenceExpressionCollection ancestors)
		{
			return FindAncestor(type, ancestors, element => element.ElementType == LanguageElementType.Class || element.ElementType == LanguageElementType.Struct);
		}
		IElement FindAncestorInterface(ITypeElement type, LiteTypeReferenceExpressionCollection ancestors)
		{
			return FindAncestor(type, ancestors, element => element is IInterfaceElement);
		}
		/// <summary>
		/// The first of the ancestors that resolves to a type other than type itself and of the kind
		/// asked for.
		/// </summary>
		IElement FindAncestor(ITypeElement type, LiteTypeReferenceExpressionCollection ancestors, Predicate<IElement> isKind)
		{
			foreach (ITypeReferenceExpression ancestor in ancestors)
			{
				IElement result = ResolveExpression(ancestor);
				if (result != type && result != null && isKind(result))
					return result;
			}
			return null;
		}
		/// <summary>
		/// References named by the full signatures of the given ones, each resolving from the place
		/// of the reference it comes from.
		/// </summary>
		LiteTypeReferenceExpressionCollection GetReferenceFullSignatures(ITypeReferenceExpressionCollection references)
		{
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			for (int i = 0; i < references.Count; i++)
				result.Add(new LiteTypeReferenceCopy(references[i].FullSignature, null, references[i]));
			return result;
		}
		/// <summary>
		/// A virtual member that does not override is its own base member.
		/// </summary>
		bool CheckBaseMemberVirtualModifier(IMemberElement member)
		{
			return member.IsVirtual && !member.IsOverride;
		}
		/// <summary>
		/// Where the name of a type reference is looked up: its own place, or the place of the
		/// reference it was copied from.
		/// </summary>
		IElement GetResolvePoint(ITypeReferenceExpression expression)
		{
			IHasResolvePoint withResolvePoint = expression as IHasResolvePoint;
			return withResolvePoint == null ? expression : withResolvePoint.ResolvePoint;
		}
		/// <summary>
		/// The declared type of an element; a type reference is resolved, except an array,
		/// pointer or nullable one, which is its own type.
		/// </summary>
		IElement ResolveElementTypeInternal(IElement element)
		{
			ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
			if (typeReference == null)
				return ResolveElementTypeDeclaration(element);
			return typeReference.HasElementType ? typeReference : ResolveExpression(typeReference);
		}
	}
}
