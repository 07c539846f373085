/*
 * Concrete expression node classes of the source tree, each keeping its operands in fields and
 * registering them with its LanguageElement base in the order its constructor adds them.
 * WrapperExpression holds one operand and SidedExpression holds a left and a right side, while the
 * other classes add their own parts. Most classes override Resolve only to call
 * resolver.Resolve(this). Because C# picks that overload from the static type of this, each
 * override sends the node to the resolver overload that best fits its own class. A class without
 * the override uses its base class's overload, or gets null from Expression.Resolve.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the expressions around one inner expression, a detail node.
	/// </summary>
	public class WrapperExpression : Expression
	{
		/// <summary>
		/// The single operand; subclasses may expose it under their own name, as
		/// MemberInitializerExpression.Value does.
		/// </summary>
		IExpression _Expression;

		public WrapperExpression(string name, IExpression expression)
			: base(name)
		{
			_Expression = expression;
			// The as cast gives AddDetailNode the operand as a LanguageElement, or null for an
			// IExpression that is not a LanguageElement.
			AddDetailNode(expression as LanguageElement);
		}

		public IExpression Expression { get { return _Expression; } }
	}

	/// <summary>
	/// The base of the expressions with two sides, both detail nodes.
	/// </summary>
	public class SidedExpression : Expression
	{
		IExpression _LeftSide;
		IExpression _RightSide;

		public SidedExpression(string name, IExpression leftSide, IExpression rightSide)
			: base(name)
		{
			_LeftSide = leftSide;
			_RightSide = rightSide;
			// Both sides stay in fields and are also registered as details; subclasses pass the
			// operator or keyword text as the element name, such as "=", "as" or "is".
			AddDetailNode(leftSide as LanguageElement);
			AddDetailNode(rightSide as LanguageElement);
		}

		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression RightSide { get { return _RightSide; } }
	}

	public class MethodReferenceExpression : ReferenceExpression, IMethodReferenceExpression
	{
		public MethodReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}
		/// <summary>
		/// Binds at compile time to the resolver overload that best matches
		/// MethodReferenceExpression rather than the one for a plain ReferenceExpression.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class ThisReferenceExpression : Expression, IThisReferenceExpression
	{
		/// <summary>
		/// The name is fixed to the keyword and the node has no operands.
		/// </summary>
		public ThisReferenceExpression()
			: base("this")
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class BaseReferenceExpression : Expression, IBaseReferenceExpression
	{
		public BaseReferenceExpression()
			: base("base")
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// alias::Name, where the alias global stands for the root namespace.
	/// </summary>
	public class QualifiedAliasExpression : Expression, IQualifiedAliasExpression
	{
		/// <summary>
		/// Only the alias text is kept, as the element name; with no Resolve override the node
		/// resolves to null through Expression.Resolve.
		/// </summary>
		public QualifiedAliasExpression(string alias)
			: base(alias)
		{
		}
		/// <summary>
		/// Case-sensitive: only the exact alias global counts, so Global gives false.
		/// </summary>
		public bool IsGlobal { get { return Name == "global"; } }
	}

	/// <summary>
	/// A literal: its value and primitive type.
	/// </summary>
	public class PrimitiveExpression : Expression, IPrimitiveExpression
	{
		object _Value;
		PrimitiveType _PrimitiveType;

		/// <summary>
		/// The name is the value's text from Convert.ToString, so the value 42 gives the name "42";
		/// the raw object and its PrimitiveType are stored unchanged beside it.
		/// </summary>
		public PrimitiveExpression(object value, PrimitiveType primitiveType)
			: base(Convert.ToString(value))
		{
			_Value = value;
			_PrimitiveType = primitiveType;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public object Value { get { return _Value; } }
		public PrimitiveType PrimitiveType { get { return _PrimitiveType; } }
	}

	/// <summary>
	/// source[arguments]: an indexer or array access.
	/// </summary>
	public class IndexerExpression : Expression, IIndexerExpression
	{
		IExpression _Source;
		ExpressionCollection _Arguments;

		/// <summary>
		/// No name is passed, so the parameterless base constructor runs; the indexed source
		/// becomes a child node through AddNode, while each argument becomes a detail node.
		/// </summary>
		public IndexerExpression(IExpression source, params IExpression[] arguments)
		{
			_Source = source;
			AddNode(source as LanguageElement);
			// A null arguments array still yields an empty collection, through
			// Expression.AddDetailNodes.
			_Arguments = AddDetailNodes(arguments);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public IExpression Source { get { return _Source; } }
		public IExpressionCollection Args { get { return _Arguments; } }
	}

	public class RelationalOperation : BinaryOperatorExpression, IRelationalOperationExpression
	{
		/// <summary>
		/// Takes concrete Expression sides and a BinaryOperatorType, unlike LogicalOperation, which
		/// takes IExpression sides and keeps its operator only as a string.
		/// </summary>
		public RelationalOperation(Expression leftSide, BinaryOperatorType binaryOperator, Expression rightSide)
			: base(leftSide, binaryOperator, rightSide)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// a &amp;&amp; b, a || b.
	/// </summary>
	public class LogicalOperation : SidedExpression, ILogicalOperationExpression
	{
		/// <summary>
		/// The operator text, such as &amp;&amp; or ||, becomes the element name; no
		/// BinaryOperatorType is recorded.
		/// </summary>
		public LogicalOperation(IExpression leftSide, string logicalOperator, IExpression rightSide)
			: base(logicalOperator, leftSide, rightSide)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class AssignmentExpression : SidedExpression, IAssignmentExpression
	{
		public AssignmentExpression(IExpression leftSide, IExpression rightSide)
			: base("=", leftSide, rightSide)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// x as T: RightSide is the type.
	/// </summary>
	public class ConditionalTypeCast : SidedExpression, IConditionalTypeCast
	{
		public ConditionalTypeCast(IExpression expression, ITypeReferenceExpression type)
			: base("as", expression, type)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// x is T.
	/// </summary>
	public class TypeCheck : SidedExpression, ITypeCheckExpression
	{
		/// <summary>
		/// Same layout as ConditionalTypeCast, with the operand as LeftSide and the type as
		/// RightSide; only the class and the name "is" tell them apart.
		/// </summary>
		public TypeCheck(IExpression expression, ITypeReferenceExpression type)
			: base("is", expression, type)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// Basic's TypeOf x Is T.
	/// </summary>
	public class TypeOfIsExpression : SidedExpression, ITypeOfIsExpression
	{
		public TypeOfIsExpression(IExpression expression, ITypeReferenceExpression type)
			: base("TypeOf", expression, type)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// Basic's a IsNot b.
	/// </summary>
	public class IsNotExpression : SidedExpression, IIsNotExpression
	{
		public IsNotExpression(IExpression leftSide, IExpression rightSide)
			: base("IsNot", leftSide, rightSide)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// (T)x: TypeReference is the type, Expression the operand.
	/// </summary>
	public class TypeCastExpression : WrapperExpression, ITypeCastExpression
	{
		ITypeReferenceExpression _TypeReference;

		/// <summary>
		/// The base constructor runs first, so the operand is registered as a detail before the
		/// type reference, although the type comes first in the source text.
		/// </summary>
		public TypeCastExpression(ITypeReferenceExpression typeReference, IExpression expression)
			: base("cast", expression)
		{
			_TypeReference = typeReference;
			AddDetailNode(typeReference as LanguageElement);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
	}

	public class ConditionalExpression : Expression, IConditionalExpression
	{
		IExpression _TrueExpression;
		IExpression _FalseExpression;

		/// <summary>
		/// The condition is kept only as the first detail node, with no field or property of its
		/// own; the true and false branches follow it in that order.
		/// </summary>
		public ConditionalExpression(IExpression condition, IExpression trueExpression, IExpression falseExpression)
			: base("?:")
		{
			_TrueExpression = trueExpression;
			_FalseExpression = falseExpression;
			AddDetailNode(condition as LanguageElement);
			AddDetailNode(trueExpression as LanguageElement);
			AddDetailNode(falseExpression as LanguageElement);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public IExpression TrueExpression { get { return _TrueExpression; } }
		public IExpression FalseExpression { get { return _FalseExpression; } }
	}

	public class AddressOfExpression : WrapperExpression, IAddressOfExpression
	{
		public AddressOfExpression(IExpression expression)
			: base("&", expression)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// ref x, out x as an argument.
	/// </summary>
	public class ArgumentDirectionExpression : WrapperExpression, IArgumentDirectionExpression
	{
		ArgumentDirection _Direction;

		/// <summary>
		/// The name is the enum member's text, so Ref gives "Ref" and Out gives "Out".
		/// </summary>
		public ArgumentDirectionExpression(ArgumentDirection direction, IExpression expression)
			: base(direction.ToString(), expression)
		{
			_Direction = direction;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public ArgumentDirection Direction { get { return _Direction; } }
	}

	public class CheckedExpression : WrapperExpression, ICheckedExpression
	{
		public CheckedExpression(IExpression expression)
			: base("checked", expression)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class UncheckedExpression : WrapperExpression, IUncheckedExpression
	{
		public UncheckedExpression(IExpression expression)
			: base("unchecked", expression)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// !x.
	/// </summary>
	public class LogicalInversion : WrapperExpression, ILogicalInversionExpression
	{
		public LogicalInversion(IExpression expression)
			: base("!", expression)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// typeof(T): its operand is the type reference.
	/// </summary>
	public class TypeOfExpression : WrapperExpression, ITypeOfExpression
	{
		/// <summary>
		/// The type reference is the wrapped operand, so the inherited Expression property returns
		/// it typed as IExpression.
		/// </summary>
		public TypeOfExpression(ITypeReferenceExpression type)
			: base("typeof", type)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class SizeOfExpression : WrapperExpression, ISizeOfExpression
	{
		public SizeOfExpression(ITypeReferenceExpression type)
			: base("sizeof", type)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class DefaultValueExpression : Expression, IDefaultValueExpression
	{
		ITypeReferenceExpression _TypeReference;

		public DefaultValueExpression(ITypeReferenceExpression typeReference)
			: base("default")
		{
			_TypeReference = typeReference;
			AddDetailNode(typeReference as LanguageElement);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
	}

	public class UnaryIncrement : UnaryOperatorExpression, IUnaryIncrementExpression
	{
		/// <summary>
		/// No Resolve override: resolution goes through UnaryOperatorExpression's, with the
		/// operator fixed to Increment.
		/// </summary>
		public UnaryIncrement(Expression expression)
			: base(UnaryOperatorType.Increment, expression)
		{
		}
	}

	public class UnaryDecrement : UnaryOperatorExpression, IUnaryDecrementExpression
	{
		/// <summary>
		/// Works as UnaryIncrement does, with Decrement as the operator.
		/// </summary>
		public UnaryDecrement(Expression expression)
			: base(UnaryOperatorType.Decrement, expression)
		{
		}
	}

	/// <summary>
	/// new T[dimensions] { initializer } or new[] { initializer }.
	/// </summary>
	public class ArrayCreateExpression : Expression, IArrayCreateExpression
	{
		IExpression _BaseType;
		IArrayInitializerExpression _Initializer;
		ExpressionCollection _Dimensions;

		/// <summary>
		/// Details are added as base type, initializer, then each dimension. For new[] { 1, 2 }
		/// there is no base type, and calling with no dimension arguments passes an empty params
		/// array, so Dimensions is empty.
		/// </summary>
		public ArrayCreateExpression(IExpression baseType, IArrayInitializerExpression initializer, params IExpression[] dimensions)
			: base("new[]")
		{
			_BaseType = baseType;
			_Initializer = initializer;
			AddDetailNode(baseType as LanguageElement);
			AddDetailNode(initializer as LanguageElement);
			_Dimensions = AddDetailNodes(dimensions);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public IExpression BaseType { get { return _BaseType; } }
		public IArrayInitializerExpression Initializer { get { return _Initializer; } }
		public IExpressionCollection Dimensions { get { return _Dimensions; } }
	}

	public class ArrayInitializerExpression : Expression, IArrayInitializerExpression
	{
		ExpressionCollection _Initializers;

		public ArrayInitializerExpression(params IExpression[] initializers)
			: base("{}")
		{
			_Initializers = AddDetailNodes(initializers);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		public IExpressionCollection Initializers { get { return _Initializers; } }
	}

	/// <summary>
	/// { X = 1, c.Radius } of an object creation: member initializers and plain expressions.
	/// </summary>
	public class ObjectInitializerExpression : Expression, IObjectInitializerExpression
	{
		ExpressionCollection _Initializers;

		/// <summary>
		/// Shares the name "{}" with ArrayInitializerExpression; with no Resolve override it
		/// resolves to null through Expression.Resolve.
		/// </summary>
		public ObjectInitializerExpression(params IExpression[] initializers)
			: base("{}")
		{
			_Initializers = AddDetailNodes(initializers);
		}
		public IExpressionCollection Initializers { get { return _Initializers; } }
	}

	/// <summary>
	/// Name = Value inside an object initializer.
	/// </summary>
	public class MemberInitializerExpression : WrapperExpression, IMemberInitializerExpression
	{
		/// <summary>
		/// The member name becomes the element name and the assigned value the wrapped operand.
		/// </summary>
		public MemberInitializerExpression(string name, IExpression value)
			: base(name, value)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		/// <summary>
		/// Another name for the inherited Expression property, returning the same operand.
		/// </summary>
		public IExpression Value { get { return Expression; } }
	}

	/// <summary>
	/// The implicit qualifier of .Name: it stands for the object of an enclosing With block or
	/// object initializer, and resolves to that object's type.
	/// </summary>
	public class MemberAccessExpression : Expression, IMemberAccessExpression
	{
		/// <summary>
		/// The class declares no constructor, so the element is created without a name and without
		/// operands.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		/// <summary>
		/// Looks up the enclosing element of type LanguageElementType.With through GetParent.
		/// </summary>
		public IElement ParentWith { get { return GetParent(LanguageElementType.With); } }
	}

	/// <summary>
	/// A query (from x in list ... select y): Translation is the expression it stands for. Its
	/// clauses are child nodes.
	/// </summary>
	public class QueryExpression : Expression, IQueryExpression
	{
		IExpression _Translation;

		/// <summary>
		/// The constructor registers only the translation, as a detail, and fixes the name to
		/// "query".
		/// </summary>
		public QueryExpression(IExpression translation)
			: base("query")
		{
			_Translation = translation;
			AddDetailNode(translation as LanguageElement);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
		/// <summary>
		/// The only class in this file to override ElementType, so element-type lookups report it
		/// as LanguageElementType.QueryExpression.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryExpression; } }
		public IExpression Translation { get { return _Translation; } }
	}

	/// <summary>
	/// The range variable of a from clause (from x in list), a node of its query, with the source it
	/// ranges over as a detail: without a type it takes the element type of the source.
	/// </summary>
	public class QueryIdent : Param
	{
		IExpression _InExpression;

		/// <summary>
		/// The name and the optional type go to Param; the source after in is added as a detail of
		/// this node.
		/// </summary>
		public QueryIdent(string name, ITypeReferenceExpression type, IExpression inExpression)
			: base(name, type)
		{
			_InExpression = inExpression;
			AddDetailNode(inExpression as LanguageElement);
		}
		public IExpression InExpression { get { return _InExpression; } }
	}

	/// <summary>
	/// The base of lambdas (x => ...) and anonymous methods (delegate (int x) { ... }): parameters
	/// are details, the body a child node.
	/// </summary>
	public class FunctionExpression : Expression, IWithParameters
	{
		/// <summary>
		/// Field initializers run before the base constructor, so the collection already exists
		/// when the constructor body fills it.
		/// </summary>
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();

		public FunctionExpression(string name, LanguageElement body, Param[] parameters)
			: base(name)
		{
			// Parameters go into _Parameters as details, and then the body becomes a child node;
			// an expression body and a block body both arrive as a LanguageElement.
			AddDetailNodes(_Parameters, parameters);
			AddNode(body);
		}
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
	}

	public class LambdaExpression : FunctionExpression, ILambdaExpression
	{
		/// <summary>
		/// Named "=&gt;"; for x =&gt; x * 2 the body is x * 2 and the only parameter is x.
		/// </summary>
		public LambdaExpression(LanguageElement body, params Param[] parameters)
			: base("=>", body, parameters)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class AnonymousMethodExpression : FunctionExpression, IAnonymousMethodExpression
	{
		/// <summary>
		/// Named "delegate"; a method with no parameter list passes an empty params array.
		/// </summary>
		public AnonymousMethodExpression(LanguageElement body, params Param[] parameters)
			: base("delegate", body, parameters)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// An XML literal of Basic: a document when its first child is a processing instruction,
	/// else an element.
	/// </summary>
	public class XmlExpression : Expression, IXmlExpression
	{
		public XmlExpression()
			: base("xml")
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// An element node inside an XML literal.
	/// </summary>
	public class XmlNode : Expression, IXmlNode
	{
		public XmlNode(string name)
			: base(name)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// x.&lt;child&gt; and x...&lt;descendant&gt; of Basic.
	/// </summary>
	public class XmlElementReferenceExpression : WrapperExpression, IXmlElementReferenceExpression
	{
		/// <summary>
		/// The tag name is the element name, and the expression it is read from is the wrapped
		/// operand.
		/// </summary>
		public XmlElementReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// x.@attribute of Basic.
	/// </summary>
	public class XmlAttributeReferenceExpression : WrapperExpression, IXmlAttributeReferenceExpression
	{
		public XmlAttributeReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	/// <summary>
	/// GetXmlNamespace(prefix) of Basic.
	/// </summary>
	public class GetXmlNamespaceOperator : Expression, IGetXmlNamespaceOperator
	{
		/// <summary>
		/// The prefix is stored only as the element name.
		/// </summary>
		public GetXmlNamespaceOperator(string prefix)
			: base(prefix)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}
}
