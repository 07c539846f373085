/*
 * Tests that RedundantParensCheck.IsAvailable offers to remove parentheses only where dropping
 * them keeps the expression's meaning. Each case builds a small expression tree and attaches it
 * under a parent element, so the check can see the operator or call around the parentheses. It
 * then asserts the result. The theory varies the pair of binary operators and which side is
 * parenthesized. The fact covers call arguments, nested parentheses, member access, unary
 * operands, null and a non-parenthesized expression.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	public class RedundantParensCheckTests
	{
		static Expression Ref(string name)
		{
			return new ElementReferenceExpression(name);
		}

		/// <summary>
		/// Builds left op1 (middle op2 right) or (left op1 middle) op2 right, inside a statement, and
		/// gives the parenthesized part.
		/// </summary>
		static ParenthesizedExpression Binary(bool parensOnLeft, BinaryOperatorType op1, BinaryOperatorType op2)
		{
			ParenthesizedExpression parens;
			BinaryOperatorExpression outer;
			if (parensOnLeft)
			{
				parens = new ParenthesizedExpression(new BinaryOperatorExpression(Ref("a"), op1, Ref("b")));
				outer = new BinaryOperatorExpression(parens, op2, Ref("c"));
			}
			else
			{
				parens = new ParenthesizedExpression(new BinaryOperatorExpression(Ref("b"), op2, Ref("c")));
				outer = new BinaryOperatorExpression(Ref("a"), op1, parens);
			}
			// Gives the outer operator a parent statement, as a parsed expression would have.
			new LanguageElement("statement").AddNode(outer);
			return parens;
		}

		/// <summary>
		/// Rows read as a op1 (b op2 c), or as (a op1 b) op2 c when the first value is true. So a +
		/// (b * c) is redundant, because * binds tighter. a * (b + c) is not. a / (b / c) is not,
		/// since regrouping a non-associative right operand changes the value. (a * b) / c is
		/// redundant under left associativity. a - (b - c) is not, while (a - b) - c is.
		/// </summary>
		[Theory]
		[InlineData(false, BinaryOperatorType.Add, BinaryOperatorType.Multiply, true)]
		[InlineData(false, BinaryOperatorType.Multiply, BinaryOperatorType.Add, false)]
		[InlineData(false, BinaryOperatorType.Divide, BinaryOperatorType.Divide, false)]
		[InlineData(true, BinaryOperatorType.Multiply, BinaryOperatorType.Divide, true)]
		[InlineData(false, BinaryOperatorType.Divide, BinaryOperatorType.Multiply, false)]
		[InlineData(false, BinaryOperatorType.LessThan, BinaryOperatorType.Add, true)]
		[InlineData(false, BinaryOperatorType.Subtract, BinaryOperatorType.Subtract, false)]
		[InlineData(false, BinaryOperatorType.Modulus, BinaryOperatorType.Modulus, false)]
		[InlineData(false, BinaryOperatorType.LessThan, BinaryOperatorType.LessThan, false)]
		[InlineData(true, BinaryOperatorType.Subtract, BinaryOperatorType.Subtract, true)]
		[InlineData(false, BinaryOperatorType.Add, BinaryOperatorType.Subtract, true)]
		public void IsAvailable_InsideBinaryOperator_FollowsPrecedence(bool parensOnLeft, BinaryOperatorType op1, BinaryOperatorType op2, bool expected)
		{
			Assert.Equal(expected, new RedundantParensCheck().IsAvailable(Binary(parensOnLeft, op1, op2)));
		}

		[Fact]
		public void IsAvailable_OtherContexts()
		{
			RedundantParensCheck check = new RedundantParensCheck();

			ParenthesizedExpression argument = new ParenthesizedExpression(new BinaryOperatorExpression(Ref("a"), BinaryOperatorType.Add, Ref("b")));
			new LanguageElement("body").AddNode(new MethodCall(Ref("f"), argument));
			Assert.True(check.IsAvailable(argument));

			// The argument list separates valueArgument from the multiplication that its call
			// takes part in, so the outer operator's precedence does not matter and the
			// parentheses are still removable.
			ParenthesizedExpression valueArgument = new ParenthesizedExpression(new BinaryOperatorExpression(Ref("a"), BinaryOperatorType.Add, Ref("b")));
			MethodCallExpression call = new MethodCallExpression(Ref("f"), valueArgument);
			// Built only to place call as the left operand of a multiplication.
			new BinaryOperatorExpression(call, BinaryOperatorType.Multiply, Ref("c"));
			Assert.True(check.IsAvailable(valueArgument));

			Assert.True(check.IsAvailable(new ParenthesizedExpression(new ParenthesizedExpression(Ref("x")))));
			Assert.True(check.IsAvailable(new ParenthesizedExpression(new ElementReferenceExpression("b", Ref("a")))));
			// Parentheses around a member access whose qualifier is a call are expected to stay.
			Assert.False(check.IsAvailable(new ParenthesizedExpression(new ElementReferenceExpression("b", call))));

			// Each unary operator, parenthesized and used as the qualifier of .x, must keep its
			// parentheses, because (-p).x and -p.x group differently.
			foreach (UnaryOperatorType op in System.Enum.GetValues<UnaryOperatorType>())
			{
				ParenthesizedExpression unary = new ParenthesizedExpression(new UnaryOperatorExpression(op, Ref("p")));
				new ElementReferenceExpression("x", unary);
				Assert.False(check.IsAvailable(unary));
			}
			// A dereferenced call target such as (*f)(x) must keep its parentheses too.
			ParenthesizedExpression callTarget = new ParenthesizedExpression(new UnaryOperatorExpression(UnaryOperatorType.PointerDereference, Ref("f")));
			new MethodCallExpression(callTarget, Ref("x"));
			Assert.False(check.IsAvailable(callTarget));

			// Null and an expression that is not parenthesized both give false.
			Assert.False(check.IsAvailable(null));
			Assert.False(check.IsAvailable(Ref("x")));
		}
	}
}
