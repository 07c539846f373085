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
		static readonly string[] _SignedIntTypes = { "System.SByte", "System.Int16", "System.Int32" };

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
		/// give System.Int64, byte and byte System.Int32, uint and int System.Int64. Null unless both
		/// are numeric.
		/// </summary>
		internal static string GetPromotedTypeName(IElement left, IElement right)
		{
			int leftRank = GetNumericRank(left);
			int rightRank = GetNumericRank(right);
			if (leftRank < 0 || rightRank < 0)
				return null;
			int rank = Math.Max(leftRank, rightRank);
			// Only long holds both uint and a signed type of int or smaller.
			if (rank == 1 && (Array.IndexOf(_SignedIntTypes, left.FullName) >= 0 || Array.IndexOf(_SignedIntTypes, right.FullName) >= 0))
				rank = 2;
			return _NumericTypes[rank];
		}

		/// <summary>
		/// The type of one of the expressions that the types of all the others convert to (new[] { 1,
		/// 2L } gives long), as the resolver sees them; null when there is none.
		/// </summary>
		public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions, ISourceTreeResolver resolver)
		{
			IElement[] types = new IElement[expressions.Count];
			for (int i = 0; i < types.Length; i++)
			{
				types[i] = resolver.ResolveExpression(expressions[i]);
				// Only the null literal has no type; any other expression that does not resolve (as
				// one that comes back to the variable being inferred) leaves none to infer.
				if (types[i] == null && !(expressions[i] is IPrimitiveExpression))
					return null;
			}
			IElement bestType = GetBestCommonType(resolver, types);
			return bestType == null ? null : LiteModelUtils.CreateTypeReferenceExpression(bestType);
		}

		/// <summary>
		/// The one of the types that all the others convert to; null when there is none.
		/// </summary>
		internal static IElement GetBestCommonType(ISourceTreeResolver resolver, params IElement[] types)
		{
			foreach (IElement candidate in types)
				// A type that is not known (the null literal) converts to any.
				if (candidate != null && Array.TrueForAll(types, type => MemberWithParametersFilter.GetConversion(resolver, type, candidate, true) > 0))
					return candidate;
			return null;
		}
	}
}
