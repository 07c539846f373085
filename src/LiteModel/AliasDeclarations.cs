using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A using alias as the resolver gives it back when Options.ResolveAliases is set: the alias
	/// name and the expression it stands for.
	/// </summary>
	public class AliasDeclaration : LiteElement
	{
		SourceRange _NameRange;

		public AliasDeclaration(string name, IExpression expression)
			: base(name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public SourceRange NameRange
		{
			get { return _NameRange; }
			set { _NameRange = value; }
		}
	}

	/// <summary>
	/// An extern alias with the assembly reference it names.
	/// </summary>
	public class ExternAliasDeclaration : LiteElement
	{
		AssemblyReference _Reference;
		SourceRange _NameRange;

		public ExternAliasDeclaration(string name, AssemblyReference reference)
			: base(name)
		{
			_Reference = reference;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ExternDirective; } }
		public AssemblyReference Reference { get { return _Reference; } }
		public SourceRange NameRange
		{
			get { return _NameRange; }
			set { _NameRange = value; }
		}
	}
}
