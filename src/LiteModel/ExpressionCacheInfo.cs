using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// For an expression that names a type read from an assembly, the key under which the resolving
	/// cache keeps that type: the assembly name and the type's full signature.
	/// </summary>
	public class ExpressionCacheInfo
	{
		string _FullSignature;
		string _AssemblyName;
		ITypeReferenceExpression _TypeRef;

		public ExpressionCacheInfo(ITypeReferenceExpression typeRef, string assemblyName, string fullSignature)
		{
			_TypeRef = typeRef;
			_AssemblyName = assemblyName;
			_FullSignature = fullSignature;
		}

		/// <summary>
		/// Info for a qualified type reference that belongs to an assembly's elements (as the
		/// ancestors and member types the assembly reader makes): its full signature names one type
		/// wherever it is used, so the cache keeps it by the assembly's file and that signature, not by
		/// the reference. Null for anything else (source-tree references, unqualified names such as a
		/// type parameter T, which mean different types in different places).
		/// </summary>
		public static ExpressionCacheInfo GetMetaDataTypeRef(IExpression expression)
		{
			ITypeReferenceExpression typeRef = expression as ITypeReferenceExpression;
			AssemblyReference assembly = typeRef == null || typeRef.Source == null ? null : typeRef.AssemblyModel as AssemblyReference;
			if (assembly == null)
				return null;
			return new ExpressionCacheInfo(typeRef, assembly.FilePath, assembly.FilePath + typeRef.FullSignature);
		}

		public string FullSignature
		{
			get { return _FullSignature; }
			set { _FullSignature = value; }
		}
		public string AssemblyName { get { return _AssemblyName; } }
		public ITypeReferenceExpression TypeRef { get { return _TypeRef; } }
	}
}
