/*
 * Base for model elements: it stores a name and a parent link and answers every structural
 * question by walking that link upward. FindParent, GetParent and IsParentedBy all start at the
 * parent, never at the element itself, and return the nearest match. Derived classes supply
 * Children, over which AllChildren recurses downward.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What source-tree and lite elements share: a name, a parent and the navigation that walks the
	/// parents.
	/// </summary>
	public abstract class ElementBase : IElement, IElementModifier
	{
		string _Name;
		IElement _Parent;

		protected ElementBase(string name)
		{
			_Name = name;
		}

		/// <summary>
		/// Only the child's upward link is set; the parent's child list is left unchanged.
		/// </summary>
		public void SetParent(IElement parent)
		{
			_Parent = parent;
		}

		/// <summary>
		/// Returns the nearest ancestor of the kind, or null once the top of the chain is reached.
		/// </summary>
		public IElement GetParent(LanguageElementType elementType)
		{
			for (IElement current = _Parent; current != null; current = current.Parent)
				if (current.ElementType == elementType)
					return current;
			return null;
		}

		public bool IsParentedBy(IElement element)
		{
			// A null element gives false, and an element never counts as parented by itself.
			if (element == null)
				return false;
			for (IElement current = _Parent; current != null; current = current.Parent)
				if (current == element)
					return true;
			return false;
		}

		/// <summary>
		/// The nearest parent of type T, or null.
		/// </summary>
		protected T FindParent<T>() where T : class
		{
			for (IElement current = _Parent; current != null; current = current.Parent)
				if (current is T)
					return (T)current;
			return null;
		}

		public override string ToString()
		{
			return Name;
		}

		public virtual string Name
		{
			get { return _Name; }
			// The setter lets a name be changed after construction, as AddTypeArguments does when
			// it strips the arity.
			set { _Name = value; }
		}
		/// <summary>
		/// Names are qualified by the enclosing namespaces and types, and generic ones carry their
		/// type parameter count: System.Collections.Generic.List`1.
		/// </summary>
		public virtual string FullName
		{
			get
			{
				// Recurses through the parents' FullName: when the parent is a namespace or type
				// with a non-empty full name, it is joined with a dot; an element under a method,
				// or under a namespace whose full name is empty, gets only its own part.
				string name = LiteModelUtils.GetSignaturePart(this);
				if ((_Parent is INamespaceElement || _Parent is ITypeElement) && !String.IsNullOrEmpty(_Parent.FullName))
					return _Parent.FullName + "." + name;
				return name;
			}
		}
		IElement IElement.Parent { get { return _Parent; } }
		public virtual LanguageElementType ElementType { get { return LanguageElementType.Unknown; } }
		public abstract IElementCollection Children { get; }
		public IEnumerable<IElement> AllChildren
		{
			get
			{
				// A depth-first pre-order walk: each child comes before its own descendants, and
				// the walk runs lazily as the caller enumerates.
				foreach (IElement child in Children)
				{
					yield return child;
					foreach (IElement inner in child.AllChildren)
						yield return inner;
				}
			}
		}
		public virtual IFileCollection Files
		{
			get
			{
				// A new collection is built on each call, holding at most the one enclosing source
				// file.
				FileCollection files = new FileCollection();
				if (FirstFile != null)
					files.Add(FirstFile);
				return files;
			}
		}
		public virtual ISourceFile FirstFile { get { return FindParent<ISourceFile>(); } }
		public virtual IProjectElement Project { get { return FindParent<IProjectElement>(); } }
		/// <summary>
		/// Asks the parent, so the model comes from the top of the chain; an element with no parent
		/// gives null, and InReferencedAssembly is true whenever some ancestor reports a model.
		/// </summary>
		public virtual IAssemblyModel AssemblyModel { get { return _Parent == null ? null : _Parent.AssemblyModel; } }
		public bool InReferencedAssembly { get { return AssemblyModel != null; } }
		public ITypeElement ParentType { get { return FindParent<ITypeElement>(); } }
		public INamespaceElement ParentNamespace { get { return FindParent<INamespaceElement>(); } }
		public IMethodElement ParentMethod { get { return FindParent<IMethodElement>(); } }
		public IPropertyElement ParentProperty { get { return FindParent<IPropertyElement>(); } }
		public IEventElement ParentEvent { get { return FindParent<IEventElement>(); } }
		public IMemberElement ParentMember { get { return FindParent<IMemberElement>(); } }
		/// <summary>
		/// Each call returns a fresh empty range or collection.
		/// </summary>
		public virtual TextRange FirstNameRange { get { return new TextRange(); } }
		public virtual ITextRangeCollection NameRanges { get { return new TextRangeCollection(); } }
		public virtual ITextRangeCollection Ranges { get { return new TextRangeCollection(); } }
	}
}
