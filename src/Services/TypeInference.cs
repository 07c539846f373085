using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The best common type of a set of expressions, as an implicitly typed array takes it, and the
	/// numeric promotion of operands.
	/// </summary>
	public class TypeInference
	{
		// In promotion order; the smaller integral types and char promote to int.
		static readonly string[] _NumericTypes = { "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal" };
		static readonly string[] _IntPromotedTypes = { "System.SByte", "System.Byte", "System.Int16", "System.UInt16", "System.Char" };

		static int GetNumericRank(IElement type)
		{
			if (type == null)
				return -1;
			if (Array.IndexOf(_IntPromotedTypes, type.FullName) >= 0)
				return 0;
			return Array.IndexOf(_NumericTypes, type.FullName);
		}

		/// <summary>
		/// The full name of the type that operands of the two numeric types promote to: int and long
		/// give System.Int64, byte and byte System.Int32. Null unless both are numeric.
		/// </summary>
		internal static string GetPromotedTypeName(IElement left, IElement right)
		{
			int leftRank = GetNumericRank(left);
			int rightRank = GetNumericRank(right);
			if (leftRank < 0 || rightRank < 0)
				return null;
			return _NumericTypes[Math.Max(leftRank, rightRank)];
		}

		/// <summary>
		/// The type of one of the expressions that the types of all the others convert to (new[] { 1,
		/// 2L } gives long); null when there is none.
		/// </summary>
		public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions)
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement[] types = new IElement[expressions.Count];
			for (int i = 0; i < types.Length; i++)
				types[i] = resolver.ResolveExpression(expressions[i]);
			foreach (IElement candidate in types)
				// A type that is not known (the null literal) converts to any.
				if (candidate != null && Array.TrueForAll(types, type => MemberWithParametersFilter.GetConversion(resolver, type, candidate, true) > 0))
					return LiteModelUtils.CreateTypeReferenceExpression(candidate);
			return null;
		}
	}
}
