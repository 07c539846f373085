using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class SourceModelUtils
	{
		/// <summary>
		/// True when both operators bind equally tight, as * and / or + and -.
		/// </summary>
		public static bool IsCompatibleBinaryOperator(BinaryOperatorType parentOperator, BinaryOperatorType childOperator)
		{
			return GetPrecedence(parentOperator) == GetPrecedence(childOperator);
		}
		static int GetPrecedence(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.Multiply:
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.Modulus:
					return 3;
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
					return 2;
				case BinaryOperatorType.GreaterThan:
				case BinaryOperatorType.GreaterThanOrEqual:
				case BinaryOperatorType.LessThan:
				case BinaryOperatorType.LessThanOrEqual:
					return 1;
				default:
					return 0;
			}
		}
		public static string ReplaceAccessOperators(string name)
		{
			throw new NotImplementedException();
		}
		public static string CleanUpName(string name)
		{
			throw new NotImplementedException();
		}
		public static IElement GetParent(IElement element)
		{
			throw new NotImplementedException();
		}
		public static bool IsGlobalReferenceExpression(IReferenceExpression expression)
		{
			throw new NotImplementedException();
		}
	}
	public static class QualifiedExpressionHelper
	{
		/// <summary>
		/// True for a reference whose qualifiers are all plain references, as in a.b.c.
		/// </summary>
		public static bool HasCleanReferences(IExpression expression)
		{
			IReferenceExpression reference = expression as IReferenceExpression;
			while (reference != null)
			{
				if (reference.Source == null)
					return true;
				reference = reference.Source as IReferenceExpression;
			}
			return false;
		}
	}
	public static class PrimitiveTypeUtils
	{
		public static string GetFullTypeName(PrimitiveType type)
		{
			throw new NotImplementedException();
		}
		public static bool IsPrimitiveType(string typeName)
		{
			throw new NotImplementedException();
		}
	}
}
