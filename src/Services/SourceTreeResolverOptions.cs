namespace DevExpress.SolriNex.StructuralParser
{
	public class SourceTreeResolverOptions
	{
		bool _ResolveAliases;

		/// <summary>
		/// When set, a using alias resolves to its AliasDeclaration rather than to its target.
		/// </summary>
		public bool ResolveAliases
		{
			get { return _ResolveAliases; }
			set { _ResolveAliases = value; }
		}
	}
}
