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

		public static ExpressionCacheInfo GetMetaDataTypeRef(IExpression expression)
		{
			throw new NotImplementedException();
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
