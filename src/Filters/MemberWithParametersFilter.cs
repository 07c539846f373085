using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps the members whose parameters take the arguments (count, ref/out, params arrays,
	/// optional parameters, types) and, unless SkipOverloadResolution, of those the best overloads:
	/// the ones with the most arguments of exactly their parameter's type, the better first. With
	/// filterByArguments off or no arguments (null) it keeps every member.
	/// </summary>
	public class MemberWithParametersFilter : IElementCollectionFilter
	{
		/// <summary>
		/// The implicit numeric conversions of C#: the types each System type widens to.
		/// </summary>
		static readonly Dictionary<string, string> _ImplicitNumericConversions = new Dictionary<string, string>
		{
			{ "System.SByte", "Int16 Int32 Int64 Single Double Decimal" },
			{ "System.Byte", "Int16 UInt16 Int32 UInt32 Int64 UInt64 Single Double Decimal" },
			{ "System.Int16", "Int32 Int64 Single Double Decimal" },
			{ "System.UInt16", "Int32 UInt32 Int64 UInt64 Single Double Decimal" },
			{ "System.Char", "UInt16 Int32 UInt32 Int64 UInt64 Single Double Decimal" },
			{ "System.Int32", "Int64 Single Double Decimal" },
			{ "System.UInt32", "Int64 UInt64 Single Double Decimal" },
			{ "System.Int64", "Single Double Decimal" },
			{ "System.UInt64", "Single Double Decimal" },
			{ "System.Single", "Double" }
		};
		/// <summary>
		/// The generic interfaces that a one-dimensional array implements with its element type.
		/// </summary>
		static readonly string[] _ArrayInterfaces = { "System.Collections.Generic.IEnumerable`1", "System.Collections.Generic.ICollection`1",
			"System.Collections.Generic.IList`1", "System.Collections.Generic.IReadOnlyCollection`1", "System.Collections.Generic.IReadOnlyList`1" };

		ISourceTreeResolver _Resolver;
		IExpressionCollection _Arguments;
		bool _FilterByArguments;
		bool _SkipOverloadResolution;
		bool _ArgumentCanBeUnresolved;
		IElement[] _ArgumentTypes;
		IElement[] _LambdaBodyTypes;

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, bool filterByArguments)
		{
			_Resolver = resolver;
			_Arguments = arguments;
			_FilterByArguments = filterByArguments;
		}

		public IElementCollection Apply(IElementCollection elements)
		{
			bool filter = _FilterByArguments && _Arguments != null;
			IElementCollection result = new IElementCollection();
			int best = 0;
			foreach (IElement element in elements)
			{
				int exactMatches = filter ? CountExactMatches(element) : 0;
				if (exactMatches < 0 || (!_SkipOverloadResolution && exactMatches < best))
					continue;
				if (!_SkipOverloadResolution && exactMatches > best)
				{
					result.Clear();
					best = exactMatches;
				}
				// The better of the overloads that fit alike goes before the others.
				int position = 0;
				while (position < result.Count && !(filter && !_SkipOverloadResolution && IsBetter(element, result[position])))
					position++;
				result.Insert(position, element);
			}
			return result;
		}

		/// <summary>
		/// True when each parameter type of first that takes an argument converts to second's and one
		/// does not convert back, or on a full tie first needs no params expansion and second does.
		/// </summary>
		bool IsBetter(IElement first, IElement second)
		{
			bool better = false, firstExpanded = false, secondExpanded = false;
			for (int i = 0; i < _Arguments.Count; i++)
			{
				IElement firstType = GetParameterType(first, i, ref firstExpanded);
				IElement secondType = GetParameterType(second, i, ref secondExpanded);
				// For a lambda, the delegate that returns a value is better than one returning void,
				// and of two that return values, the one whose return type converts to the other's.
				if (_Arguments[i] is IWithParameters && firstType is IDelegateElement && secondType is IDelegateElement)
				{
					firstType = GetReturnType((IDelegateElement)firstType);
					secondType = GetReturnType((IDelegateElement)secondType);
					if (IsVoid(firstType) != IsVoid(secondType))
					{
						if (IsVoid(firstType))
							return false;
						better = true;
						continue;
					}
				}
				if (GetConversion(_Resolver, firstType, secondType, false) == 0)
					return false;
				better |= GetConversion(_Resolver, secondType, firstType, false) == 0;
			}
			return better || (!firstExpanded && secondExpanded);
		}

		/// <summary>
		/// How many arguments have exactly their parameter's type; -1 when the element does not
		/// take the arguments.
		/// </summary>
		int CountExactMatches(IElement element)
		{
			if (!new ParamsCountAndDirectionFilter(_Arguments).Apply(element))
				return -1;
			int result = 0;
			bool expanded = false;
			for (int i = 0; i < _Arguments.Count; i++)
			{
				int conversion = GetArgumentConversion(i, GetParameterType(element, i, ref expanded));
				if (conversion == 0)
					return -1;
				if (conversion == 2)
					result++;
			}
			return result;
		}

		/// <summary>
		/// The type of the parameter that takes the argument at index; for an argument of a params
		/// array that is not an array itself, the array's element type (expanded is set then).
		/// </summary>
		IElement GetParameterType(IElement element, int index, ref bool expanded)
		{
			ParameterDeclarationCollection parameters = ParamsCountAndDirectionFilter.GetParameters(element);
			IParameterElement parameter = (IParameterElement)parameters[Math.Min(index, parameters.Count - 1)];
			IElement parameterType = _Resolver.ResolveElementType(parameter);
			if (parameter.Direction != ArgumentDirection.ParamArray || !(parameterType is ITypeReferenceExpression) || GetConversion(_Resolver, GetArgumentType(index), parameterType, _ArgumentCanBeUnresolved) != 0)
				return parameterType;
			expanded = true;
			return _Resolver.ResolveExpression(((ITypeReferenceExpression)parameterType).BaseType);
		}

		/// <summary>
		/// The argument's conversion to the parameter type (see GetConversion). A lambda or anonymous
		/// method converts to a delegate type with as many parameters: to one returning void always,
		/// to one returning a value when its body is an expression whose type converts to it.
		/// </summary>
		int GetArgumentConversion(int index, IElement parameterType)
		{
			IWithParameters function = _Arguments[index] as IWithParameters;
			IDelegateElement target = parameterType as IDelegateElement;
			if (function == null || target == null)
				return GetConversion(_Resolver, GetArgumentType(index), parameterType, _ArgumentCanBeUnresolved);
			if (function.Parameters.Count != target.Parameters.Count)
				return 0;
			IElement returnType = GetReturnType(target);
			if (IsVoid(returnType))
				return 1;
			IExpression body = ((IElement)function).Children[0] as IExpression;
			return body == null ? 0 : GetConversion(_Resolver, GetLambdaBodyType(index, body), returnType, _ArgumentCanBeUnresolved);
		}
		/// <summary>
		/// The type of the lambda's body, resolved once for all the candidates.
		/// </summary>
		IElement GetLambdaBodyType(int index, IExpression body)
		{
			if (_LambdaBodyTypes == null)
				_LambdaBodyTypes = new IElement[_Arguments.Count];
			return _LambdaBodyTypes[index] ?? (_LambdaBodyTypes[index] = _Resolver.ResolveExpression(body));
		}
		IElement GetReturnType(IDelegateElement target)
		{
			return _Resolver.ResolveExpression(target.Type);
		}
		static bool IsVoid(IElement type)
		{
			return type != null && type.FullName == "System.Void";
		}

		IElement GetArgumentType(int index)
		{
			if (_ArgumentTypes == null)
			{
				_ArgumentTypes = new IElement[_Arguments.Count];
				for (int i = 0; i < _Arguments.Count; i++)
					_ArgumentTypes[i] = _Resolver.ResolveExpression(_Arguments[i]);
			}
			return _ArgumentTypes[index];
		}

		/// <summary>
		/// 2 when the argument's type is the parameter's, 1 when it converts to it implicitly (to a
		/// base type or interface, to a wider number, to a type parameter; an array as System.Array
		/// does, and a one-dimensional one also to the generic collection interfaces of its element
		/// type), 0 when it does not. A type that is not known converts only when canBeUnresolved.
		/// </summary>
		internal static int GetConversion(ISourceTreeResolver resolver, IElement argumentType, IElement parameterType, bool canBeUnresolved)
		{
			if (argumentType == null || parameterType == null)
				return canBeUnresolved ? 1 : 0;
			if (IsSameType(resolver, argumentType, parameterType))
				return 2;
			int rank;
			IElement elementType = GetArrayElementType(resolver, argumentType, out rank);
			ITypeElement type = rank > 0 ? resolver.ResolveSystemArray(argumentType) : argumentType as ITypeElement;
			ITypeElement target = parameterType as ITypeElement;
			if (type == null || target == null)
				return 0;
			string widerTypes;
			if (target.IsTypeParameter || (_ImplicitNumericConversions.TryGetValue(type.FullName, out widerTypes) && target.FullName.StartsWith("System.") && Array.IndexOf(widerTypes.Split(' '), target.FullName.Substring(7)) >= 0))
				return 1;
			if (rank > 0 && (IsSameType(resolver, type, target) || (rank == 1 && IsArrayInterface(target) && IsMadeWith(resolver, target, elementType))))
				return 1;
			foreach (ITypeElement baseType in resolver.ResolveAllBaseTypes(type))
				if (IsSameType(resolver, baseType, target))
					return 1;
			return 0;
		}

		/// <summary>
		/// Whether the type is one of the generic interfaces that a one-dimensional array implements.
		/// </summary>
		internal static bool IsArrayInterface(IElement type)
		{
			return type != null && Array.IndexOf(_ArrayInterfaces, type.FullName) >= 0;
		}
		/// <summary>
		/// Whether the activated type's first type argument is the type or a type parameter.
		/// </summary>
		static bool IsMadeWith(ISourceTreeResolver resolver, ITypeElement activated, IElement type)
		{
			LiteTypeElement generic = activated as LiteTypeElement;
			ITypeElement argument = generic == null || generic.TypeArguments == null ? null : resolver.ResolveExpression(generic.TypeArguments[0]) as ITypeElement;
			return argument != null && (argument.IsTypeParameter || IsSameType(resolver, argument, type));
		}

		/// <summary>
		/// The element type of an array type (a reference to one, or an array type element) and its
		/// rank; null and 0 for any other type.
		/// </summary>
		internal static IElement GetArrayElementType(ISourceTreeResolver resolver, IElement type, out int rank)
		{
			LiteArrayTypeElement array = type as LiteArrayTypeElement;
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			rank = array != null ? array.Rank : reference != null && reference.IsArrayType ? reference.Rank : 0;
			return array != null ? array.ArrayElementType : rank > 0 ? resolver.ResolveExpression(reference.BaseType) : null;
		}

		/// <summary>
		/// The same element, two arrays of one rank whose element types are the same, or types of
		/// one full name (signature for type references), as a type read again from its declaration;
		/// two constructed types also need the same type arguments, where a type parameter matches any.
		/// </summary>
		internal static bool IsSameType(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			if (first == second)
				return true;
			int firstRank, secondRank;
			IElement firstElementType = GetArrayElementType(resolver, first, out firstRank);
			IElement secondElementType = GetArrayElementType(resolver, second, out secondRank);
			if (firstElementType != null && secondElementType != null)
				return firstRank == secondRank && IsSameType(resolver, firstElementType, secondElementType);
			return first != null && second != null && GetTypeName(first) == GetTypeName(second) && HaveSameTypeArguments(resolver, first as LiteTypeElement, second as LiteTypeElement);
		}
		static bool HaveSameTypeArguments(ISourceTreeResolver resolver, LiteTypeElement first, LiteTypeElement second)
		{
			if (first == null || second == null || first.TypeArguments == null || second.TypeArguments == null)
				return true;
			for (int i = 0; i < first.TypeArguments.Count && i < second.TypeArguments.Count; i++)
			{
				ITypeElement firstArgument = resolver.ResolveExpression(first.TypeArguments[i]) as ITypeElement;
				ITypeElement secondArgument = resolver.ResolveExpression(second.TypeArguments[i]) as ITypeElement;
				if (firstArgument != null && secondArgument != null && !firstArgument.IsTypeParameter && !secondArgument.IsTypeParameter && !IsSameType(resolver, firstArgument, secondArgument))
					return false;
			}
			return true;
		}
		static string GetTypeName(IElement type)
		{
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			return reference == null ? type.FullName : reference.FullSignature;
		}

		public bool SkipOverloadResolution
		{
			get { return _SkipOverloadResolution; }
			set { _SkipOverloadResolution = value; }
		}
		public bool ArgumentCanBeUnresolved
		{
			get { return _ArgumentCanBeUnresolved; }
			set { _ArgumentCanBeUnresolved = value; }
		}
	}

	/// <summary>
	/// Tells whether a member's parameters agree with the arguments in count and direction: each
	/// argument has a parameter (the last one, a params array, takes any number), the parameters
	/// left over are optional, and ref and out are given where the parameter asks for them.
	/// </summary>
	public class ParamsCountAndDirectionFilter
	{
		IExpressionCollection _Arguments;

		public ParamsCountAndDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		public bool Apply(IElement element)
		{
			ParameterDeclarationCollection parameters = GetParameters(element);
			int count = parameters.Count;
			if (_Arguments.Count > count && (count == 0 || ((IParameterElement)parameters[count - 1]).Direction != ArgumentDirection.ParamArray))
				return false;
			for (int i = 0; i < count; i++)
			{
				IParameterElement parameter = (IParameterElement)parameters[i];
				bool isParamArray = parameter.Direction == ArgumentDirection.ParamArray;
				if (i >= _Arguments.Count)
				{
					if (!parameter.IsOptional && !isParamArray)
						return false;
				}
				else if (GetDirection(_Arguments[i]) != (isParamArray ? ArgumentDirection.In : parameter.Direction))
					return false;
			}
			return true;
		}

		static ArgumentDirection GetDirection(IExpression argument)
		{
			IArgumentDirectionExpression directed = argument as IArgumentDirectionExpression;
			return directed == null ? ArgumentDirection.In : directed.Direction;
		}

		/// <summary>
		/// The element's parameters; none for an element that has no parameter list.
		/// </summary>
		internal static ParameterDeclarationCollection GetParameters(IElement element)
		{
			IWithParameters withParameters = element as IWithParameters;
			return withParameters == null ? new ParameterDeclarationCollection() : withParameters.Parameters;
		}
	}
}
