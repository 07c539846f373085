using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Resolves a name through the C++ using declarations (using N::name;) and, with
	/// ResolveUsingNamespace, the using namespace directives (using namespace N;) in scope. Both are
	/// NamespaceReference nodes, alone or in a UsingDeclarationStatement; a directive is one whose
	/// target is a namespace.
	/// </summary>
	public class UsingDeclarationResolver
	{
		bool _ResolveUsingNamespace;

		/// <summary>
		/// name through the usings declared directly in the scope start.
		/// </summary>
		public IElement Resolve(IElement start, IExpression expression, string name)
		{
			if (start == null || String.IsNullOrEmpty(name))
				return null;
			IProjectElement project = start.Project;
			if (project == null)
				return null;
			bool caseSensitive = LiteModelUtils.IsCaseSensitive(start);
			foreach (IElement child in start.Children)
			{
				INamespaceReference reference = child as INamespaceReference;
				if (child is IUsingDeclarationStatement)
					reference = ((IUsingDeclarationStatement)child).NamespaceReference;
				IReferenceExpression target = reference == null || reference.IsAlias ? null : reference.Expression as IReferenceExpression;
				if (target == null)
					continue;
				IElement result = null;
				if (_ResolveUsingNamespace && project.FindElementByFullName(target.FullSignature) is INamespaceElement)
					result = FindMember(project, target.FullSignature, name, caseSensitive);
				else if (!_ResolveUsingNamespace && LiteModelUtils.NamesMatch(target, name, caseSensitive))
					result = FindMember(project, target.Source is IReferenceExpression ? ((IReferenceExpression)target.Source).FullSignature : null, name, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// name through the usings at the root of start's file.
		/// </summary>
		public IElement ResolveFileLevel(IElement start, IExpression expression, string name)
		{
			return start == null ? null : Resolve(start.FirstFile, expression, name);
		}

		/// <summary>
		/// The type, namespace or member name of the scope (a namespace or type) of that full name;
		/// of the root when scopeName is empty.
		/// </summary>
		static IElement FindMember(IProjectElement project, string scopeName, string name, bool caseSensitive)
		{
			if (String.IsNullOrEmpty(scopeName))
				return project.FindElementByFullName(name);
			IElement result = project.FindElementByFullName(scopeName + "." + name);
			IElement scope = result == null ? project.FindElementByFullName(scopeName) : null;
			if (scope != null)
				result = LiteModelUtils.FindElement(LiteModelUtils.GetScopeChildren(scope), name, caseSensitive);
			return result;
		}

		public bool ResolveUsingNamespace
		{
			get { return _ResolveUsingNamespace; }
			set { _ResolveUsingNamespace = value; }
		}
	}
}
