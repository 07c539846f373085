/*
 * Base expression classes of the source tree, plus the shared shapes that other expression kinds
 * build on: references with a qualifier chain, parentheses, unary and binary operators, calls and
 * object creation. Each constructor stores its parts in fields and registers them with the
 * LanguageElement base, either as child nodes through AddNode or as detail nodes through
 * AddDetailNode, and the properties read the fields back. Each resolvable class overrides Resolve
 * with resolver.Resolve(this) so that the resolver overload matching the class is chosen;
 * Expression itself returns null.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of every expression: it resolves to nothing unless its kind has a resolver
	/// overload.
	/// </summary>
	public class Expression : LanguageElement, IExpression
	{
		public Expression()
		{
		}
		public Expression(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Builds the collection for arguments, dimensions and initializers; a null array gives an
		/// empty collection, so properties filled through this helper are never null after
		/// construction.
		/// </summary>
		protected ExpressionCollection AddDetailNodes(IExpression[] expressions)
		{
			ExpressionCollection result = new ExpressionCollection();
			if (expressions != null)
				AddDetailNodes(result, expressions);
			return result;
		}

		/// <summary>
		/// Default for kinds with no resolver overload: nothing is resolved.
		/// </summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
	}

	/// <summary>
	/// A name with an optional qualifier (its Source, a child node) and type arguments (details).
	/// </summary>
	public class ReferenceExpression : Expression, IReferenceExpression, IGenericExpression
	{
		IExpression _Source;
		IExpression _NameQualifier;
		bool _IsMulOperator;
		/// <summary>
		/// Holds the type arguments in the order AddTypeArgument receives them, alongside their
		/// detail nodes.
		/// </summary>
		ITypeReferenceExpressionCollectionImpl _TypeArguments = new ITypeReferenceExpressionCollectionImpl();

		public ReferenceExpression(string name, IExpression source)
			: base(name)
		{
			_Source = source;
			// The qualifier is a child node, as a is the Source of b in a.b; type arguments are
			// added later, as details.
			AddNode(source as LanguageElement);
		}

		/// <summary>
		/// Each call registers one detail and appends one entry, so List&lt;int, string&gt; needs
		/// two calls and then reports IsGeneric as true.
		/// </summary>
		public void AddTypeArgument(ITypeReferenceExpression typeArgument)
		{
			AddDetailNode(typeArgument as LanguageElement);
			_TypeArguments.Add(typeArgument);
		}

		public IExpression Source { get { return _Source; } }
		public IExpression NameQualifier
		{
			get { return _NameQualifier; }
			set { _NameQualifier = value; }
		}
		public bool IsMulOperator
		{
			get { return _IsMulOperator; }
			set { _IsMulOperator = value; }
		}
		/// <summary>
		/// The dotted signature parts of the reference and its qualifiers: System.Collections.List`1.
		/// </summary>
		public virtual string FullSignature
		{
			get
			{
				// The getter recurses: the source's FullSignature already includes its own
				// qualifiers, so List`1 qualified by Collections, which is qualified by System,
				// gives System.Collections.List`1. A source that is not a reference, such as a
				// call, or one whose signature is empty, adds nothing.
				string name = LiteModelUtils.GetSignaturePart(this);
				IReferenceExpression source = _Source as IReferenceExpression;
				if (source != null && !String.IsNullOrEmpty(source.FullSignature))
					return source.FullSignature + "." + name;
				return name;
			}
		}
		public bool IsGeneric { get { return _TypeArguments.Count > 0; } }
		public ITypeReferenceExpressionCollection TypeArguments { get { return _TypeArguments; } }
	}

	public class ElementReferenceExpression : ReferenceExpression, IElementReferenceExpression
	{
		/// <summary>
		/// No qualifier: a bare name such as x.
		/// </summary>
		public ElementReferenceExpression(string name)
			: base(name, null)
		{
		}
		public ElementReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}
	}

	public class ParenthesizedExpression : Expression, IParenthesizedExpression
	{
		Expression _Expression;

		/// <summary>
		/// The inner expression is the only detail; the explicit
		/// IParenthesizedExpression.Expression returns the same field, typed as IExpression.
		/// </summary>
		public ParenthesizedExpression(Expression expression)
		{
			_Expression = expression;
			AddDetailNode(expression);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		public Expression Expression { get { return _Expression; } }
		IExpression IParenthesizedExpression.Expression { get { return _Expression; } }
	}

	public class BinaryOperatorExpression : Expression, IBinaryOperatorExpression
	{
		Expression _LeftSide;
		Expression _RightSide;
		BinaryOperatorType _BinaryOperator;

		/// <summary>
		/// The sides are concrete Expression objects, so they are added as details without a cast;
		/// the operator is stored only as the enum, and no name is passed to the base.
		/// </summary>
		public BinaryOperatorExpression(Expression leftSide, BinaryOperatorType binaryOperator, Expression rightSide)
		{
			_LeftSide = leftSide;
			_BinaryOperator = binaryOperator;
			_RightSide = rightSide;
			AddDetailNode(leftSide);
			AddDetailNode(rightSide);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		public Expression LeftSide { get { return _LeftSide; } }
		public Expression RightSide { get { return _RightSide; } }
		public BinaryOperatorType BinaryOperator { get { return _BinaryOperator; } }
	}

	public class UnaryOperatorExpression : Expression, IUnaryOperatorExpression
	{
		Expression _Expression;
		UnaryOperatorType _UnaryOperator;

		public UnaryOperatorExpression(UnaryOperatorType unaryOperator, Expression expression)
		{
			_UnaryOperator = unaryOperator;
			_Expression = expression;
			AddDetailNode(expression);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		public Expression Expression { get { return _Expression; } }
		IExpression IUnaryOperatorExpression.Expression { get { return _Expression; } }
		public UnaryOperatorType UnaryOperator { get { return _UnaryOperator; } }
	}

	/// <summary>
	/// A call used as a value: its Source is the called reference, its arguments are details.
	/// </summary>
	public class MethodCallExpression : Expression, IMethodCallExpression
	{
		IExpression _Source;
		ExpressionCollection _Arguments;

		/// <summary>
		/// The called reference becomes a child node and each argument a detail node.
		/// </summary>
		public MethodCallExpression(IExpression source, params IExpression[] arguments)
		{
			_Source = source;
			AddNode(source as LanguageElement);
			_Arguments = AddDetailNodes(arguments);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		/// <summary>
		/// The call takes the name of its source, so a source named Print gives Print; with no
		/// source the name is null.
		/// </summary>
		public override string Name { get { return _Source == null ? null : _Source.Name; } }
		public IExpression Source { get { return _Source; } }
		/// <summary>
		/// Arguments and Args return the same collection under the names the two interfaces use.
		/// </summary>
		public ExpressionCollection Arguments { get { return _Arguments; } }
		IExpressionCollection IMethodCallExpression.Arguments { get { return _Arguments; } }
		public IExpressionCollection Args { get { return _Arguments; } }
	}

	/// <summary>
	/// A call used as a statement.
	/// </summary>
	public class MethodCall : LanguageElement, IMethodCallStatement
	{
		IExpression _Source;
		/// <summary>
		/// Filled directly through the LanguageElement overload of AddDetailNodes, because this
		/// class derives from LanguageElement and not from Expression, so it cannot use
		/// Expression's helper.
		/// </summary>
		ExpressionCollection _Arguments = new ExpressionCollection();

		public MethodCall(IExpression source, params IExpression[] arguments)
		{
			_Source = source;
			AddNode(source as LanguageElement);
			AddDetailNodes(_Arguments, arguments);
		}

		public override string Name { get { return _Source == null ? null : _Source.Name; } }
		/// <summary>
		/// Reported as a Statement element, although its parts match those of MethodCallExpression.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
		public IExpression Source { get { return _Source; } }
		public ExpressionCollection Arguments { get { return _Arguments; } }
		public IExpressionCollection Args { get { return _Arguments; } }
	}

	/// <summary>
	/// new T(arguments) { initializers }: the type is a detail node, the arguments details.
	/// </summary>
	public class ObjectCreationExpression : Expression, IObjectCreationExpression
	{
		ITypeReferenceExpression _ObjectType;
		ExpressionCollection _Arguments;
		IObjectInitializerExpression _ObjectInitializer;

		/// <summary>
		/// The type, then the arguments, are registered as details; the name comes from the type,
		/// so new Point(1, 2) takes the name of its Point type reference.
		/// </summary>
		public ObjectCreationExpression(ITypeReferenceExpression objectType, params IExpression[] arguments)
		{
			_ObjectType = objectType;
			AddDetailNode(objectType as LanguageElement);
			_Arguments = AddDetailNodes(arguments);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		public override string Name { get { return _ObjectType == null ? null : _ObjectType.Name; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
		public ITypeReferenceExpression ObjectType { get { return _ObjectType; } }
		public IExpressionCollection Args { get { return _Arguments; } }
		public IObjectInitializerExpression ObjectInitializer
		{
			get { return _ObjectInitializer; }
			// The initializer arrives after construction and is registered then, after the type
			// and the arguments.
			set
			{
				_ObjectInitializer = value;
				AddDetailNode(value as LanguageElement);
			}
		}
	}

	/// <summary>
	/// gcnew T(...) of managed C++: a handle, not a pointer.
	/// </summary>
	public class ManagedObjectCreationExpression : ObjectCreationExpression
	{
		/// <summary>
		/// Only the class differs: resolution uses ObjectCreationExpression's override and its
		/// resolver overload.
		/// </summary>
		public ManagedObjectCreationExpression(ITypeReferenceExpression objectType, params IExpression[] arguments)
			: base(objectType, arguments)
		{
		}
	}
}
