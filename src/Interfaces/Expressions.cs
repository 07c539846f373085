/*
 * Interfaces for the expression nodes of the model. Every expression is an element whose Resolve
 * takes an ISourceTreeResolver. That resolver declares a Resolve overload for each expression
 * interface here, so a node can pass itself to the overload for its own kind. Reference
 * expressions add a source, a full signature and a qualifier. Wrapper forms such as parenthesized,
 * checked or argument-direction expressions expose their inner Expression, and several interfaces
 * have no members and only tag a kind of node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IReferenceExpression : IExpression, IWithSource
	{
		/// <summary>
		/// For type references read from metadata, this is the full dotted name, for example
		/// System.Enum. The assembly reader compares it when choosing a type's kind.
		/// </summary>
		string FullSignature { get; }
		IExpression NameQualifier { get; }
		bool IsMulOperator { get; }
	}
	public interface IExpression : IElement
	{
		IElement Resolve(ISourceTreeResolver resolver);
		IMemberElement ParentMember { get; }
	}
	public interface IGenericExpression
	{
		bool IsGeneric { get; }
		ITypeReferenceExpressionCollection TypeArguments { get; }
	}
	public interface IElementReferenceExpression : IReferenceExpression, IGenericExpression
	{
	}
	public interface IMethodReferenceExpression : IReferenceExpression
	{
	}
	public interface ITypeReferenceExpression : IReferenceExpression, IGenericExpression
	{
		/// <summary>
		/// A by-ref type reference has TypeReferenceType Reference, and its BaseType is the
		/// referenced type. The assembly reader strips that layer from field, return, property and
		/// parameter types, so ref int appears as int.
		/// </summary>
		bool HasElementType { get; }
		bool IsNullable { get; }
		bool IsArrayType { get; }
		int Rank { get; }
		TypeReferenceType TypeReferenceType { get; }
		ITypeReferenceExpression BaseType { get; }
		ITypeReferenceExpression GetElementType();
	}
	public interface IAnonymousTypeReferenceExpression : ITypeReferenceExpression
	{
		IElement AnonymousType { get; }
	}
	public interface IQualifiedAliasExpression : IExpression
	{
		bool IsGlobal { get; }
	}
	public interface IThisReferenceExpression : IExpression
	{
	}
	public interface IBaseReferenceExpression : IExpression
	{
	}
	public interface IMethodCallExpression : IExpression, IWithSource, IWithArguments
	{
		/// <summary>
		/// The example passes Arguments together with Source when looking up matching method
		/// declarations.
		/// </summary>
		IExpressionCollection Arguments { get; }
	}
	public interface IObjectCreationExpression : IExpression, IWithArguments
	{
		ITypeReferenceExpression ObjectType { get; }
		IObjectInitializerExpression ObjectInitializer { get; }
	}
	public interface IObjectInitializerExpression : IExpression
	{
		IExpressionCollection Initializers { get; }
	}
	public interface IMemberInitializerExpression : IExpression
	{
		IExpression Value { get; }
	}
	public interface IArrayCreateExpression : IExpression
	{
		/// <summary>
		/// The array's element type is given as a general expression rather than a type reference.
		/// </summary>
		IExpression BaseType { get; }
		IArrayInitializerExpression Initializer { get; }
		IExpressionCollection Dimensions { get; }
	}
	public interface IArrayInitializerExpression : IExpression
	{
		IExpressionCollection Initializers { get; }
	}
	public interface IIndexerExpression : IExpression, IWithSource, IWithArguments
	{
	}
	public interface IMemberAccessExpression : IExpression
	{
		IElement ParentWith { get; }
	}
	public interface IQueryExpression : IQueryExpressionBase
	{
		IExpression Translation { get; }
	}
	public interface IQueryExpressionBase : IExpression
	{
	}
	public interface IPrimitiveExpression : IExpression
	{
		/// <summary>
		/// Value holds the literal boxed, and PrimitiveType gives its kind; the example builds 1.5
		/// with Double and 2 with Integer.
		/// </summary>
		object Value { get; }
		PrimitiveType PrimitiveType { get; }
	}
	public interface IParenthesizedExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IAddressOfExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IArgumentDirectionExpression : IExpression
	{
		IExpression Expression { get; }
		/// <summary>
		/// This uses the same ArgumentDirection type as metadata parameters, so an argument's form
		/// can be compared directly with a parameter's.
		/// </summary>
		ArgumentDirection Direction { get; }
	}
	public interface ICheckedExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IUncheckedExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IUnaryOperatorExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IUnaryIncrementExpression : IUnaryOperatorExpression
	{
	}
	public interface IUnaryDecrementExpression : IUnaryOperatorExpression
	{
	}
	public interface ILogicalInversionExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IOperationExpression : IExpression
	{
	}
	/// <summary>
	/// The binary-operator interface exposes no operands of its own; only the logical form below
	/// adds LeftSide.
	/// </summary>
	public interface IBinaryOperatorExpression : IExpression
	{
	}
	public interface ILogicalOperationExpression : IBinaryOperatorExpression
	{
		IExpression LeftSide { get; }
	}
	public interface IRelationalOperationExpression : IBinaryOperatorExpression
	{
	}
	public interface IAssignmentExpression : IExpression
	{
		/// <summary>
		/// Only the left side of an assignment is exposed.
		/// </summary>
		IExpression LeftSide { get; }
	}
	public interface IConditionalExpression : IExpression
	{
		IExpression TrueExpression { get; }
		IExpression FalseExpression { get; }
	}
	public interface IConditionalTypeCast : IExpression
	{
		IExpression RightSide { get; }
	}
	public interface ITypeCastExpression : IExpression
	{
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface ITypeCheckExpression : IExpression
	{
	}
	public interface ITypeOfExpression : IExpression
	{
	}
	public interface ITypeOfIsExpression : IExpression
	{
	}
	public interface ISizeOfExpression : IExpression
	{
	}
	public interface IIsNotExpression : IExpression
	{
	}
	public interface IDefaultValueExpression : IExpression
	{
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface ILambdaExpression : IExpression
	{
	}
	public interface IAnonymousMethodExpression : IExpression
	{
	}
	public interface IXmlNode : IExpression
	{
	}
	public interface IXmlExpression : IXmlNode
	{
	}
	public interface IXmlElementReferenceExpression : IExpression
	{
	}
	public interface IXmlAttributeReferenceExpression : IExpression
	{
	}
	public interface IGetXmlNamespaceOperator : IExpression
	{
	}
}
