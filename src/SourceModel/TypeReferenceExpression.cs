using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A reference to a type by name. An array, pointer or nullable reference has its element type
	/// in BaseType.
	/// </summary>
	public class TypeReferenceExpression : ReferenceExpression, ITypeReferenceExpression
	{
		ITypeReferenceExpression _BaseType;
		TypeReferenceType _TypeReferenceType;
		int _Rank;

		public TypeReferenceExpression(string name)
			: base(name, null)
		{
		}
		public TypeReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}
		/// <summary>
		/// A reference of the given kind (array, pointer, nullable) to an element type, which is
		/// also its source.
		/// </summary>
		public TypeReferenceExpression(ITypeReferenceExpression baseType, TypeReferenceType typeReferenceType, int rank)
			: base(baseType == null ? null : baseType.Name, baseType)
		{
			_BaseType = baseType;
			_TypeReferenceType = typeReferenceType;
			_Rank = rank;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve(this);
		}

		public ITypeReferenceExpression GetElementType()
		{
			return _BaseType;
		}

		public override string FullSignature
		{
			get
			{
				if (_BaseType == null)
					return base.FullSignature;
				if (_TypeReferenceType == TypeReferenceType.Array)
					return _BaseType.FullSignature + "[" + new string(',', _Rank - 1) + "]";
				if (_TypeReferenceType == TypeReferenceType.Pointer)
					return _BaseType.FullSignature + "*";
				return _BaseType.FullSignature + "?";
			}
		}
		/// <summary>
		/// True also for the array reference of new[] { ... }, whose element type is inferred.
		/// </summary>
		public bool HasElementType { get { return _TypeReferenceType != TypeReferenceType.Simple; } }
		public bool IsNullable { get { return _BaseType != null && _TypeReferenceType == TypeReferenceType.Nullable; } }
		public bool IsArrayType { get { return _BaseType != null && _TypeReferenceType == TypeReferenceType.Array; } }
		public int Rank { get { return _Rank; } }
		public TypeReferenceType TypeReferenceType { get { return _TypeReferenceType; } }
		public ITypeReferenceExpression BaseType { get { return _BaseType; } }
	}
}
