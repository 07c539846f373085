/*
 * Decides whether a parenthesized expression can lose its parens, judging by the kind of inner
 * expression and by the node that holds the parens. IsAvailable is the entry point. Clean
 * references, method calls and nested parens qualify directly. Binary operators qualify as a whole
 * call argument, when the parens sit outside any expression, or when the enclosing binary
 * operator's operator and side allow it. Unary operators qualify unless the holder is the source
 * of a member access, call or indexer.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public class RedundantParensCheck {
		/// <summary>
		/// True when second, the inner operator, binds tighter than first, so a + (b * c) and a
		/// &lt; (b + c) may drop parens; any parent operator outside the additive and listed
		/// comparison groups returns false.
		/// </summary>
		bool HasLessPriority(BinaryOperatorType first, BinaryOperatorType second) {
			switch(first) {
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
					return second == BinaryOperatorType.Multiply || second == BinaryOperatorType.Divide || second == BinaryOperatorType.Modulus;
				case BinaryOperatorType.GreaterThan: 
				case BinaryOperatorType.GreaterThanOrEqual:
				case BinaryOperatorType.IdentityEquality:
				case BinaryOperatorType.IdentityInequality:
				case BinaryOperatorType.LessThan:
				case BinaryOperatorType.LessThanOrEqual:
					switch (second) {
						case BinaryOperatorType.Add:
						case BinaryOperatorType.Subtract:
						case BinaryOperatorType.Multiply:
						case BinaryOperatorType.Divide:
						case BinaryOperatorType.Modulus:
							return true;
					}
					break;
			}
			return false;
		}
		/// <summary>
		/// binaryOp.Parent is the ParenthesizedExpression and its parent decides: parens around a
		/// whole argument, as in f((a + b)), may go, and so may parens whose parent is not an
		/// expression at all.
		/// </summary>
		bool CanRemoveParensFromBinaryOperatorInsideCall(BinaryOperatorExpression binaryOp) {
			if(binaryOp == null)
				return false;
			LanguageElement exprContainerNode = binaryOp.Parent;
			if(exprContainerNode == null)
				return false;
			LanguageElement parent = exprContainerNode.Parent;
			if(parent is MethodCall) {
				MethodCall parentCall = (MethodCall)parent;
				return parentCall.Arguments != null && parentCall.Arguments.Contains(exprContainerNode);
			}
			if(parent is MethodCallExpression) {
				MethodCallExpression parentCall = (MethodCallExpression)parent;
				return parentCall.Arguments != null && parentCall.Arguments.Contains(exprContainerNode);
			}
			return !(parent is Expression);
		}
		bool IsSub(BinaryOperatorType op) {
			return BinaryOperatorType.Subtract == op;
		}
		bool IsAdd(BinaryOperatorType op) {
			return BinaryOperatorType.Add == op;
		}
		bool IsSubOrAdd(BinaryOperatorType op) {
			return IsSub(op) || IsAdd(op);
		}
		/// <summary>
		/// True only when the parent is +, so a + (b - c) and a + (b + c) qualify, while a - (b +
		/// c) does not.
		/// </summary>
		bool CheckSubAddOperations(BinaryOperatorType op, BinaryOperatorType parensOp) {
			if(!IsSubOrAdd(op) || !IsSubOrAdd(parensOp))
				return false;
			if(IsAdd(op))
				return IsSubOrAdd(parensOp);
			return false;
		}
		/// <summary>
		/// Tests run in order (same operator, additive pair, compatible pair, precedence), and the
		/// first that applies decides.
		/// </summary>
		bool CanRemoveParensFromBinaryOperatorInsideBinary(BinaryOperatorExpression binaryOp) {
			if(binaryOp == null)
				return false;
			LanguageElement exprContainerNode = binaryOp.Parent;
			if(exprContainerNode == null)
				return false;
			LanguageElement parent = exprContainerNode.Parent;
			if(parent is BinaryOperatorExpression) {
				BinaryOperatorExpression parentBinary = (BinaryOperatorExpression)parent;
				if(parentBinary.LeftSide == exprContainerNode || parentBinary.RightSide == exprContainerNode) {
					BinaryOperatorType parentOp = parentBinary.BinaryOperator;
					BinaryOperatorType childOp = binaryOp.BinaryOperator;
					if(parentOp == childOp) {
						// Only + and * regroup on the right: a - (b - c) and a / (b / c) keep their parens.
						if(parentBinary.RightSide == exprContainerNode && parentOp != BinaryOperatorType.Add && parentOp != BinaryOperatorType.Multiply)
							return false;
						return true;
					}
					if(CheckSubAddOperations(parentOp, childOp))
						return true;
					// For pairs SourceModelUtils reports as compatible, only parens on the left
					// operand may go.
					if(SourceModelUtils.IsCompatibleBinaryOperator(parentOp, childOp))
						return (parentBinary.LeftSide == exprContainerNode);
					return HasLessPriority(parentOp, childOp);
				}
				return false;
			}
			return !(parent is Expression);
		}
		bool CanRemoveParensFromBinaryOperator(BinaryOperatorExpression binaryOp) {
			if(binaryOp == null)
				return false;
			if(CanRemoveParensFromBinaryOperatorInsideCall(binaryOp))
				return true;
			return CanRemoveParensFromBinaryOperatorInsideBinary(binaryOp);
		}
		bool CanRemoveParensFromUnaryOperator(UnaryOperatorExpression unaryOp) {
			if(unaryOp == null)
				return false;
			// A unary operator whose container is the source of a member access, call or indexer
			// keeps its parens: (*p).x, (-a).x and (*f)(x) group differently from *p.x, -a.x and *f(x).
			LanguageElement parent = unaryOp.Parent;
			if(parent.Parent is IWithSource && !parent.IsDetailNode)
				return false;
			return true;
		}


		/// <summary>
		/// element must itself be the ParenthesizedExpression; any other node, or null, returns
		/// false.
		/// </summary>
		public bool IsAvailable(LanguageElement element) {
			if(element == null)
				return false;
			ParenthesizedExpression parExpression = element as ParenthesizedExpression;
			if(parExpression == null)
				return false;
			Expression internalExpr = parExpression.Expression;
			if(internalExpr is ElementReferenceExpression) {
				if(QualifiedExpressionHelper.HasCleanReferences(internalExpr))
					return true;
			}
			if(internalExpr is MethodCallExpression)
				return true;
			if(internalExpr is BinaryOperatorExpression)
				return CanRemoveParensFromBinaryOperator((BinaryOperatorExpression)internalExpr);
			if(internalExpr is UnaryOperatorExpression)
				return CanRemoveParensFromUnaryOperator((UnaryOperatorExpression)internalExpr);
			// Doubled parens such as ((x)) qualify; every other inner kind keeps its parens.
			return internalExpr is ParenthesizedExpression;
		}
	}
}
