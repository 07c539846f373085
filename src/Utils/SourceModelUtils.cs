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
		/// <summary>
		/// C++ access operators become dots: A::B and A-&gt;B give A.B.
		/// </summary>
		public static string ReplaceAccessOperators(string name)
		{
			return name.Replace("::", ".").Replace("->", ".");
		}
		/// <summary>
		/// The name without the verbatim prefix: @Obsolete gives Obsolete.
		/// </summary>
		public static string CleanUpName(string name)
		{
			return name.TrimStart('@');
		}
		/// <summary>
		/// The scope of a local's declaration: its parent, past a declaration statement that
		/// declares several variables, so the block holding the statement.
		/// </summary>
		public static IElement GetParent(IElement element)
		{
			IElement parent = element.Parent;
			while (parent is IVariableDeclarationStatement)
				parent = parent.Parent;
			return parent;
		}
		/// <summary>
		/// True for the global alias qualifier: global:: in C#, Global. in Basic.
		/// </summary>
		public static bool IsGlobalReferenceExpression(IReferenceExpression expression)
		{
			IQualifiedAliasExpression alias = expression as IQualifiedAliasExpression;
			if (alias != null)
				return alias.IsGlobal;
			return expression != null && expression.Source == null && LiteModelUtils.NamesMatch(expression.Name, "global", false);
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
		/// <summary>
		/// The full name of the type of a literal of the kind; null for the null literal.
		/// </summary>
		public static string GetFullTypeName(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Bool:
					return "System.Boolean";
				case PrimitiveType.Char:
					return "System.Char";
				case PrimitiveType.SByte:
					return "System.SByte";
				case PrimitiveType.Byte:
					return "System.Byte";
				case PrimitiveType.Short:
					return "System.Int16";
				case PrimitiveType.UShort:
					return "System.UInt16";
				case PrimitiveType.Integer:
					return "System.Int32";
				case PrimitiveType.UInteger:
					return "System.UInt32";
				case PrimitiveType.Long:
					return "System.Int64";
				case PrimitiveType.ULong:
					return "System.UInt64";
				case PrimitiveType.Single:
					return "System.Single";
				case PrimitiveType.Double:
					return "System.Double";
				case PrimitiveType.Decimal:
					return "System.Decimal";
				case PrimitiveType.DateTime:
					return "System.DateTime";
				case PrimitiveType.Object:
					return "System.Object";
				case PrimitiveType.String:
					return "System.String";
				default:
					return null;
			}
		}
		/// <summary>
		/// True for the full name (any case) of a type that a literal can have, as System.Int32.
		/// </summary>
		public static bool IsPrimitiveType(string typeName)
		{
			foreach (PrimitiveType type in Enum.GetValues(typeof(PrimitiveType)))
				if (LiteModelUtils.NamesMatch(GetFullTypeName(type), typeName, false))
					return true;
			return false;
		}
	}
}
