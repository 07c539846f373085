using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		// The static methods that declare user-defined operators, indexed by BinaryOperatorType.
		static readonly string[] _BinaryOperatorNames = { "op_Addition", "op_Subtraction", "op_Multiply", "op_Division", "op_Modulus",
			"op_GreaterThan", "op_GreaterThanOrEqual", "op_Equality", "op_Inequality", "op_LessThan", "op_LessThanOrEqual" };
		// Indexed by UnaryOperatorType; dereference and address-of have none.
		static readonly string[] _UnaryOperatorNames = { null, null, "op_UnaryPlus", "op_UnaryNegation", "op_OnesComplement", "op_Increment", "op_Decrement" };
		const string GenericEnumerableName = "System.Collections.Generic.IEnumerable`1";

		#region Implicitly typed elements

		/// <summary>
		/// A foreach local takes the element type of its collection; var x = value the type of the
		/// value.
		/// </summary>
		IElement ResolveImplicitVariableType(IElement element)
		{
			Variable variable = element as Variable;
			if (variable == null)
				return null;
			if (variable.HasIterationExpression)
				return InferImplicitType(variable, () => ResolveImplicitVariableTypeInsideForEach(variable));
			if (!variable.IsImplicit || variable.InitialValue == null)
				return null;
			return InferImplicitType(variable, () => ResolveExpression(variable.InitialValue));
		}

		/// <summary>
		/// Meanwhile the element counts as untyped, so an inference that comes back to it (var x = x
		/// + 1) ends with null, and ResolveImplicitElementType memoizes the element once.
		/// </summary>
		IElement InferImplicitType(IElement element, Func<IElement> infer)
		{
			_ImplicitElements[element] = null;
			try
			{
				return infer();
			}
			finally
			{
				_ImplicitElements.Remove(element);
			}
		}

		/// <summary>
		/// A parameter of a lambda or anonymous method takes the type of the parameter at its index in
		/// the delegate the function converts to.
		/// </summary>
		IElement ResolveImplicitLambdaParameterType(IElement element)
		{
			IExpression function = element.Parent as IExpression;
			IWithParameters withParameters = function as IWithParameters;
			if (withParameters == null)
				return null;
			int index = withParameters.Parameters.IndexOf(element);
			// Meanwhile the parameter counts as untyped, for a generic method that infers its type
			// arguments from the function's body comes back to it.
			IDelegateElement delegateType = InferImplicitType(element, () => ResolveExpression(function)) as IDelegateElement;
			if (index < 0 || delegateType == null || index >= delegateType.Parameters.Count)
				return null;
			return ResolveElementType(delegateType.Parameters[index]);
		}

		IElement ResolveQueryIdent(IElement element)
		{
			QueryIdent ident = element as QueryIdent;
			if (ident == null || ident.InExpression == null)
				return null;
			return InferImplicitType(ident, () => ResolveIterationElementType(ResolveExpression(ident.InExpression)));
		}

		/// <summary>
		/// The type of the elements of a collection: of an array its element type, else the type of
		/// Current of the enumerator that IEnumerable&lt;T&gt; (or the type itself) gives.
		/// </summary>
		IElement ResolveIterationElementType(IElement iterationType)
		{
			int rank;
			IElement elementType = MemberWithParametersFilter.GetArrayElementType(this, iterationType, out rank);
			if (rank > 0)
				return elementType;
			ITypeElement type = iterationType as ITypeElement;
			if (type == null)
				return null;
			IElement enumerator = ResolveMemberType(FindGenericEnumerable(type) ?? type, "GetEnumerator");
			return ResolveMemberType(enumerator, "Current");
		}

		/// <summary>
		/// The type itself or the base type that is IEnumerable&lt;T&gt;, for some T.
		/// </summary>
		ITypeElement FindGenericEnumerable(ITypeElement type)
		{
			ArrayList types = new ArrayList(ResolveAllBaseTypes(type));
			types.Insert(0, type);
			foreach (ITypeElement candidate in types)
				if ((candidate.GenericTemplate ?? candidate).FullName == GenericEnumerableName)
					return candidate;
			return null;
		}

		/// <summary>
		/// The type of the type's own member of that name.
		/// </summary>
		IElement ResolveMemberType(IElement type, string name)
		{
			ITypeElement typeElement = type as ITypeElement;
			if (typeElement == null)
				return null;
			IElementCollection members = LiteModelUtils.FindMembers(typeElement, name, true, false);
			return members.Count == 0 ? null : ResolveElementType(members[0]);
		}

		/// <summary>
		/// A lambda or anonymous method has the delegate type its context expects.
		/// </summary>
		IElement ResolveLambdaType(IExpression expression)
		{
			return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
		}

		#endregion
		#region Operators

		/// <summary>
		/// The return type of a user-defined operator of the operands' types, else: bool for logical
		/// operators and comparisons, string for a concatenation, the promoted type for numbers, the
		/// left operand's type for anything else.
		/// </summary>
		IElement ResolveBinaryOperatorExpression(IExpression expression)
		{
			if (expression is ILogicalOperationExpression)
				return Resolve(expression, PrimitiveType.Bool);
			BinaryOperatorExpression binary = expression as BinaryOperatorExpression;
			if (binary == null)
				return null;
			IElement leftType = ResolveExpression(binary.LeftSide);
			IElement rightType = ResolveExpression(binary.RightSide);
			IElement result = ResolveUserDefinedOperator(_BinaryOperatorNames[(int)binary.BinaryOperator], leftType, rightType, binary.LeftSide, binary.RightSide);
			if (result != null)
				return result;
			// The comparisons follow the arithmetic operators in BinaryOperatorType.
			if (binary.BinaryOperator > BinaryOperatorType.Modulus)
				return Resolve(expression, PrimitiveType.Bool);
			if (binary.BinaryOperator == BinaryOperatorType.Add && (IsSystemString(leftType) || IsSystemString(rightType)))
				return ResolveSystemString(expression);
			string promotedTypeName = TypeInference.GetPromotedTypeName(leftType, rightType);
			if (promotedTypeName != null)
				return ResolveCoreType(expression, promotedTypeName);
			return leftType;
		}

		static bool IsSystemString(IElement type)
		{
			return type != null && type.FullName == "System.String";
		}

		/// <summary>
		/// The user-defined operator of !x; null without one.
		/// </summary>
		IElement ResolveUnaryOperatorExpression(IExpression expression)
		{
			ILogicalInversionExpression inversion = expression as ILogicalInversionExpression;
			if (inversion == null || inversion.Expression == null)
				return null;
			return ResolveUnaryOperatorExpression(expression, ResolveExpression(inversion.Expression));
		}

		/// <summary>
		/// The return type of the user-defined operator of the operand's type; null without one.
		/// </summary>
		IElement ResolveUnaryOperatorExpression(IExpression expression, IElement operandType)
		{
			UnaryOperatorExpression unary = expression as UnaryOperatorExpression;
			if (unary != null)
				return ResolveUserDefinedOperator(_UnaryOperatorNames[(int)unary.UnaryOperator], operandType, null, unary.Expression);
			ILogicalInversionExpression inversion = expression as ILogicalInversionExpression;
			if (inversion != null)
				return ResolveUserDefinedOperator("op_LogicalNot", operandType, null, inversion.Expression);
			return null;
		}

		/// <summary>
		/// The return type of the static method of that name, in the operand types or their base
		/// classes, that takes the operands; null without one. The operators of interfaces (the
		/// generic math ones that int and char implement) do not count.
		/// </summary>
		IElement ResolveUserDefinedOperator(string name, IElement leftType, IElement rightType, params IExpression[] operands)
		{
			if (name == null)
				return null;
			IElementCollection operators = new IElementCollection();
			foreach (IElement type in leftType == rightType ? new IElement[] { leftType } : new IElement[] { leftType, rightType })
				if (type is ITypeElement)
					foreach (IElement member in LiteModelUtils.FindMembers(this, (ITypeElement)type, name, new ConstStaticMembersOrTypesFilter(), true))
						if (!(member.Parent is IInterfaceElement))
							operators.Add(member);
			if (operators.Count == 0)
				return null;
			LiteExpressionCollection arguments = new LiteExpressionCollection();
			arguments.AddRange(operands);
			operators = FilterMembers(operators, arguments);
			if (operators == null || operators.Count == 0)
				return null;
			return ResolveElementType(operators[0]);
		}

		/// <summary>
		/// &amp;x gives a pointer to the operand's type; +x, -x and ~x promote a number smaller than
		/// int to int, and -x promotes uint to long, as 0 - x does. Other operators keep the
		/// operand's type.
		/// </summary>
		IElement ChooseAppropriateType(IUnaryOperatorExpression expression, IElement type)
		{
			UnaryOperatorExpression unary = expression as UnaryOperatorExpression;
			if (unary == null || unary.UnaryOperator == UnaryOperatorType.PointerDereference)
				return type;
			if (unary.UnaryOperator == UnaryOperatorType.AddressOf)
				return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
			string promotedTypeName = TypeInference.GetPromotedTypeName(type, unary.UnaryOperator == UnaryOperatorType.UnaryNegation ? ResolveCoreType(expression, "System.Int32") : type);
			if (promotedTypeName == null)
				return type;
			return ResolveCoreType(expression, promotedTypeName);
		}

		/// <summary>
		/// Where class-typed values are not references themselves (C++), a value of a reference type
		/// (a string literal, a concatenation) is a handle to it.
		/// </summary>
		IElement ResolveLanguagePointerType(IExpression expression, IElement type)
		{
			ITypeElement typeElement = type as ITypeElement;
			if (typeElement == null || ParserServices.LanguageService.SupportsImplicitPointers() || CodeAnalysis.DefaultValueGenerator.IsValueType(typeElement))
				return type;
			return LiteModelUtils.CreateTypeReferenceExpression(type, true, true);
		}

		#endregion
		#region Xml

		public ITypeElement ResolveSystemXElement(IElement start)
		{
			return ResolveXmlType(start, "XElement");
		}

		public ITypeElement ResolveSystemXDocument(IElement start)
		{
			return ResolveXmlType(start, "XDocument");
		}

		/// <summary>
		/// IEnumerable&lt;XElement&gt;, the type of x.&lt;child&gt;, which calls XContainer.Elements.
		/// </summary>
		public ITypeElement ResolveSystemIEnumerableOfXElement(IElement start)
		{
			return ResolveMemberType(ResolveXmlType(start, "XContainer"), "Elements") as ITypeElement;
		}

		public ITypeElement ResolveXNamespace(IElement start)
		{
			return ResolveXmlType(start, "XNamespace");
		}

		ITypeElement ResolveXmlType(IElement start, string name)
		{
			return ResolveType(start, "System.Xml.Linq." + name) as ITypeElement;
		}

		#endregion
	}
}
