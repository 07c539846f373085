using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Activates a generic type or method with the type arguments of the reference that names it.
	/// An activated type is a lite type of the template's kind (GenericTemplate is the template)
	/// whose ancestors and members are copies in which each type parameter name is replaced by its
	/// type argument: List&lt;int&gt; gives a List`1 whose Add takes an int. Source and lite
	/// templates are activated alike.
	/// </summary>
	public static class GenericElementActivator
	{
		public static IElement ActivateGenericElementIfNeeded(ISourceTreeResolver resolver, IElement element, IExpression expression)
		{
			return InferTypeArguments(resolver, ActivateGenericElementIfNeeded(element, expression), expression, null);
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expression)
		{
			IGenericExpression genericExpression = expression as IGenericExpression;
			return genericExpression == null ? element : Activate(element, genericExpression.TypeArguments);
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollectionImpl typeArguments)
		{
			return Activate(element, typeArguments);
		}
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expression)
		{
			if (elements == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in elements)
				result.Add(ActivateGenericElementIfNeeded(resolver, element, expression));
			return result;
		}
		/// <summary>
		/// A delegate's members are its children, and an activated delegate's children are
		/// activated already, so the members are returned as they are.
		/// </summary>
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members)
		{
			return members;
		}

		/// <summary>
		/// The element activated when it is a generic type or method not yet activated and the
		/// type arguments match its type parameters in count; otherwise the element itself.
		/// </summary>
		static IElement Activate(IElement element, ITypeReferenceExpressionCollection typeArguments)
		{
			IGenericElement generic = element as IGenericElement;
			if (generic == null || !generic.IsGeneric || generic.GenericTemplate != null || typeArguments == null || typeArguments.Count != generic.TypeParameters.Count)
				return element;
			Hashtable map = HashtableUtils.CreateHashtable(LiteModelUtils.IsCaseSensitive(element));
			for (int i = 0; i < typeArguments.Count; i++)
				map[generic.TypeParameters[i].Name] = typeArguments[i];
			ITypeElement type = element as ITypeElement;
			return type == null ? ActivateMember(element, element.Name, map, element.Parent) : ActivateType(type, map, typeArguments);
		}
		/// <summary>
		/// A generic method that the reference calls without type arguments, activated with those
		/// its arguments give (the receiver first, for an extension method called on it); a type
		/// parameter that no argument gives stays. Anything else is returned as it is.
		/// </summary>
		public static IElement InferTypeArguments(ISourceTreeResolver resolver, IElement element, IExpression reference, IExpression receiver)
		{
			IMethodElement method = element as IMethodElement;
			IWithArguments call = reference == null ? null : reference.Parent as IWithArguments;
			if (method == null || !method.IsGeneric || call == null || ((IWithSource)call).Source != reference)
				return element;
			Hashtable map = HashtableUtils.CreateHashtable(LiteModelUtils.IsCaseSensitive(element));
			int first = receiver == null ? 0 : 1;
			for (int i = 0; i < method.Parameters.Count && i < call.Args.Count + first; i++)
			{
				IExpression argument = i < first ? receiver : call.Args[i - first];
				ITypeReferenceExpression type = ((IParameterElement)method.Parameters[i]).Type;
				// A lambda gives the last type argument of its delegate (TResult of Func) the type of
				// its body; it is not resolved itself, as its type is what is being inferred.
				if (argument is IWithParameters)
				{
					if (type != null && type.IsGeneric)
						Infer(resolver, method, type.TypeArguments[type.TypeArguments.Count - 1], resolver.ResolveExpression(argument.Children[0] as IExpression), map);
				}
				else
					Infer(resolver, method, type, resolver.ResolveExpression(argument), map);
			}
			return map.Count == 0 ? element : ActivateMember(element, element.Name, map, element.Parent);
		}
		/// <summary>
		/// Maps the method's type parameters that the parameter's type names to what the argument's
		/// type gives them: T the type itself, T[] the element type of an array, G&lt;T&gt; the type
		/// argument of G that the type, one of its base types or interfaces was made with (of a
		/// generic interface that a one-dimensional array implements, its element type). A type
		/// parameter keeps its first mapping.
		/// </summary>
		static void Infer(ISourceTreeResolver resolver, IMethodElement method, ITypeReferenceExpression parameterType, IElement argumentType, Hashtable map)
		{
			ITypeReferenceExpression argumentReference = argumentType as ITypeReferenceExpression;
			ITypeElement type = argumentType as ITypeElement;
			if (parameterType == null || argumentType == null)
				return;
			int rank;
			IElement elementType = MemberWithParametersFilter.GetArrayElementType(resolver, argumentType, out rank);
			if (parameterType.HasElementType)
			{
				if (rank > 0 || (argumentReference != null && argumentReference.HasElementType))
					Infer(resolver, method, parameterType.BaseType, rank > 0 ? elementType : resolver.ResolveExpression(argumentReference.BaseType), map);
			}
			else if (!parameterType.IsGeneric)
			{
				for (int i = 0; i < method.TypeParameters.Count; i++)
					if (parameterType.Source == null && method.TypeParameters[i].Name == parameterType.Name && !map.ContainsKey(parameterType.Name))
						map[parameterType.Name] = argumentReference ?? new LiteTypeReferenceCopy(argumentType, method);
			}
			else if (rank == 1 && MemberWithParametersFilter.IsArrayInterface(resolver.ResolveExpression(parameterType)))
				Infer(resolver, method, parameterType.TypeArguments[0], elementType, map);
			else if (type != null)
			{
				IElement generic = resolver.ResolveExpression(parameterType);
				ArrayList types = new ArrayList(resolver.ResolveAllBaseTypes(type));
				types.Insert(0, type);
				foreach (ITypeElement candidate in types)
				{
					LiteTypeElement activated = candidate as LiteTypeElement;
					if (activated != null && activated.TypeArguments != null && MemberWithParametersFilter.IsSameType(resolver, activated, generic))
						for (int i = 0; i < parameterType.TypeArguments.Count; i++)
							Infer(resolver, method, parameterType.TypeArguments[i], resolver.ResolveExpression(activated.TypeArguments[i]), map);
				}
			}
		}
		static LiteTypeElement ActivateType(ITypeElement template, Hashtable map, ITypeReferenceExpressionCollection typeArguments)
		{
			LiteTypeElement result;
			if (template is IInterfaceElement)
				result = new LiteInterfaceElement(template.Name);
			else if (template is IDelegateElement)
				result = new LiteDelegateElement(template.Name);
			else if (template.ElementType == LanguageElementType.Struct)
				result = new LiteStructElement(template.Name);
			else
				result = new LiteClassElement(template.Name);
			result.GenericTemplate = template;
			result.TypeArguments = typeArguments;
			result.SetParent(template.Parent);
			result.SetAssemblyModel(template.AssemblyModel);
			CopyModifiers(result, template);
			for (int i = 0; i < template.TypeParameters.Count; i++)
				((TypeParameterCollection)result.TypeParameters).Add(template.TypeParameters[i]);
			if (template.PrimaryAncestor != null)
				result.SetPrimaryAncestor(Copy(template.PrimaryAncestor, map, result));
			for (int i = 0; i < template.SecondaryAncestors.Count; i++)
				result.AddSecondaryAncestor(Copy(template.SecondaryAncestors[i], map, result));
			result.SetChildrenLoader(delegate(LiteElement owner)
			{
				// A nested type takes the type arguments too; one of its own type parameters is activated
				// when named with them, and an enumeration has nothing to activate.
				foreach (IElement member in template.Members)
				{
					ITypeElement nested = member as ITypeElement;
					owner.Children.Add(nested == null ? ActivateMember(member, member.Name, map, owner) : nested.IsGeneric || nested is IEnumerationElement ? member : ActivateType(nested, map, null));
				}
				// A source delegate has no members: its signature becomes the Invoke method.
				if (template is IDelegateElement && template.Members.Count == 0)
					owner.Children.Add(ActivateMember(template, "Invoke", map, owner));
			});
			return result;
		}
		/// <summary>
		/// A lite copy of a typed member (method, property, field, event, parameter) under parent,
		/// its type references activated; a member without a type is shared as it is.
		/// </summary>
		internal static IElement ActivateMember(IElement member, string name, Hashtable map, IElement parent)
		{
			IHasType typed = member as IHasType;
			if (typed == null || typed.Type == null)
				return member;
			LiteTypeReferenceCopy type = Copy(typed.Type, map, null);
			IWithParameters withParameters = member as IWithParameters;
			IMethodElement method = member as IMethodElement;
			IPropertyElement property = member as IPropertyElement;
			IParameterElement parameter = member as IParameterElement;
			IFieldElement field = member as IFieldElement;
			LiteMemberElement result;
			if (property != null)
			{
				LitePropertyElement activatedProperty = new LitePropertyElement(name, type);
				type.SetParent(activatedProperty);
				activatedProperty.GetMethod = ActivateMember(property.GetMethod, "get_" + name, map, activatedProperty) as IMethodElement;
				activatedProperty.SetMethod = ActivateMember(property.SetMethod, "set_" + name, map, activatedProperty) as IMethodElement;
				result = activatedProperty;
			}
			else if (withParameters != null)
			{
				LiteMethodElement activatedMethod = new LiteMethodElement(name, type, method != null && method.IsConstructor);
				if (method != null)
				{
					activatedMethod.IsExtensionMethod = method.IsExtensionMethod;
					for (int i = 0; i < method.TypeParameters.Count; i++)
						if (!map.ContainsKey(method.TypeParameters[i].Name))
							((TypeParameterCollection)activatedMethod.TypeParameters).Add(method.TypeParameters[i]);
				}
				result = activatedMethod;
			}
			else if (parameter != null)
				result = new LiteParameterElement(name, type, parameter.Direction, parameter.IsOptional);
			else if (member is IEventElement)
				result = new LiteEventElement(name, type);
			else
				result = new LiteFieldElement(name, type);
			if (withParameters != null)
				foreach (IElement memberParameter in withParameters.Parameters)
					((IWithParameters)result).Parameters.Add(ActivateMember(memberParameter, memberParameter.Name, map, result));
			CopyModifiers(result, (IMemberElement)member);
			result.IsConst = field != null && field.IsConst;
			result.SetParent(parent);
			return result;
		}
		static void CopyModifiers(LiteMemberElement target, IMemberElement source)
		{
			target.Visibility = source.Visibility;
			target.IsStatic = source.IsStatic;
			target.IsAbstract = source.IsAbstract;
			target.IsNew = source.IsNew;
			target.IsVirtual = source.IsVirtual;
			target.IsOverride = source.IsOverride;
		}
		/// <summary>
		/// A copy of a type reference (its qualifiers, type arguments and element type too) under
		/// parent; a plain name of a type parameter becomes a copy of its type argument. Each copy
		/// resolves from the place of what it copies.
		/// </summary>
		static LiteTypeReferenceCopy Copy(IExpression expression, Hashtable map, IElement parent)
		{
			if (expression == null)
				return null;
			ITypeReferenceExpression reference = expression as ITypeReferenceExpression;
			IGenericExpression generic = expression as IGenericExpression;
			IReferenceExpression named = expression as IReferenceExpression;
			IExpression source = named == null ? null : named.Source;
			bool isGeneric = generic != null && generic.IsGeneric;
			LiteTypeReferenceCopy result;
			ITypeReferenceExpression argument = map == null || source != null || isGeneric || reference == null || reference.HasElementType ? null : map[expression.Name] as ITypeReferenceExpression;
			if (argument != null)
				result = Copy(argument, null, null);
			else if (reference != null && reference.HasElementType)
				result = new LiteTypeReferenceCopy(Copy(reference.BaseType, map, null), reference.TypeReferenceType, reference.Rank, expression);
			else
			{
				result = new LiteTypeReferenceCopy(expression.Name, Copy(source, map, null), expression);
				for (int i = 0; isGeneric && i < generic.TypeArguments.Count; i++)
					result.AddTypeArgument(Copy(generic.TypeArguments[i], map, null));
			}
			result.SetParent(parent);
			return result;
		}
	}

	/// <summary>
	/// A type reference made from another one (by activation, or named by another's full
	/// signature): its name is looked up from the place of the reference it was made from. One
	/// made from a type (a constructed type too), and any copy of it, resolves to that type.
	/// </summary>
	public class LiteTypeReferenceCopy : LiteTypeReferenceExpression, IHasResolvePoint
	{
		IElement _ResolvePoint;
		IElement _Type;

		public LiteTypeReferenceCopy(string name, IExpression source, IElement resolvePoint)
			: base(name, source)
		{
			SetResolvePoint(resolvePoint);
		}
		public LiteTypeReferenceCopy(ITypeReferenceExpression baseType, TypeReferenceType typeReferenceType, int rank, IElement resolvePoint)
			: base(baseType, typeReferenceType, rank)
		{
			SetResolvePoint(resolvePoint);
		}

		public LiteTypeReferenceCopy(IElement type, IElement resolvePoint)
			: this(type.FullName, null, resolvePoint)
		{
			_Type = type;
		}

		void SetResolvePoint(IElement resolvePoint)
		{
			IHasResolvePoint copy = resolvePoint as IHasResolvePoint;
			_ResolvePoint = copy == null ? resolvePoint : copy.ResolvePoint;
			LiteTypeReferenceCopy typeCopy = resolvePoint as LiteTypeReferenceCopy;
			if (typeCopy != null)
				_Type = typeCopy._Type;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return _Type ?? base.Resolve(resolver);
		}

		public IElement ResolvePoint { get { return _ResolvePoint; } }
	}

	public static class SignatureHelper
	{
		/// <summary>
		/// Whether two members have the same name (with the interface that qualifies it, unless
		/// ignoreInterfaceName) and the same parameters: count, directions and types.
		/// </summary>
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName)
		{
			if (first == null || second == null || first.Parameters.Count != second.Parameters.Count)
				return false;
			if (!LiteModelUtils.NamesMatch(GetName(first, ignoreInterfaceName), GetName(second, ignoreInterfaceName), LiteModelUtils.IsCaseSensitive((IElement)first)))
				return false;
			for (int i = 0; i < first.Parameters.Count; i++)
			{
				IParameterElement firstParameter = (IParameterElement)first.Parameters[i];
				IParameterElement secondParameter = (IParameterElement)second.Parameters[i];
				if (firstParameter.Direction != secondParameter.Direction || !TypesMatch(resolver, firstParameter.Type, secondParameter.Type))
					return false;
			}
			return true;
		}
		static string GetName(IWithParameters member, bool ignoreInterfaceName)
		{
			IMemberElement element = (IMemberElement)member;
			string name = LiteModelUtils.GetSignaturePart(element);
			if (ignoreInterfaceName)
				return name.Substring(name.LastIndexOf('.') + 1);
			IReferenceExpression qualifier = element.NameQualifier as IReferenceExpression;
			return qualifier == null ? name : qualifier.FullSignature + "." + name;
		}
		/// <summary>
		/// Same kind (array, pointer, ...) and rank, same type arguments, and the same resolved
		/// type, or the same signature when either does not resolve.
		/// </summary>
		static bool TypesMatch(ISourceTreeResolver resolver, ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if (first == null || second == null)
				return first == second;
			if (first.HasElementType || second.HasElementType)
				return first.TypeReferenceType == second.TypeReferenceType && first.Rank == second.Rank && TypesMatch(resolver, first.BaseType, second.BaseType);
			if (first.TypeArguments.Count != second.TypeArguments.Count)
				return false;
			for (int i = 0; i < first.TypeArguments.Count; i++)
				if (!TypesMatch(resolver, first.TypeArguments[i], second.TypeArguments[i]))
					return false;
			IElement firstType = resolver.ResolveExpression(first);
			IElement secondType = resolver.ResolveExpression(second);
			if (firstType == null || secondType == null)
				return first.FullSignature == second.FullSignature;
			return MemberWithParametersFilter.IsSameType(resolver, firstType, secondType);
		}
	}

	public static class ParametersHelper
	{
		public static IElementCollection GetOptionalParameters(IWithParameters member)
		{
			if (member == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach (IParameterElement parameter in member.Parameters)
				if (parameter.IsOptional)
					result.Add(parameter);
			return result;
		}
	}
}
