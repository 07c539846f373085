/*
 * Typed wrappers over ArrayList and List<T> that serve as the model's collections.
 * IElementCollection casts on every read, in its indexer and its generic enumerator, so every item
 * stored must be an IElement. Its shared Empty instance discards Add and AddRange, so it stays
 * empty for all who share it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The element list that the resolver builds and returns: an ArrayList of IElement.
	/// </summary>
	public class IElementCollection : ArrayList, IEnumerable<IElement>, IMemberElementCollection
	{
		/// <summary>
		/// A single instance for the whole process; the Add and AddRange overrides below compare
		/// against it by reference.
		/// </summary>
		static readonly IElementCollection _Empty = new IElementCollection();

		public IElementCollection()
		{
		}
		public IElementCollection(ICollection elements)
			: base(elements)
		{
		}

		/// <summary>
		/// Hides the ArrayList indexer so that reads come back as IElement; an item that is not one
		/// makes the read throw InvalidCastException.
		/// </summary>
		public new IElement this[int index]
		{
			get { return (IElement)base[index]; }
			set { base[index] = value; }
		}

		public IEnumerable<IElement> GetEnumerable()
		{
			return this;
		}

		/// <summary>
		/// Casts each item lazily while the enumeration runs.
		/// </summary>
		IEnumerator<IElement> IEnumerable<IElement>.GetEnumerator()
		{
			foreach (IElement element in (ArrayList)this)
				yield return element;
		}

		/// <summary>
		/// A shared empty instance; like the read-only collections, it ignores additions.
		/// </summary>
		public static IElementCollection Empty
		{
			get { return _Empty; }
		}

		/// <summary>
		/// On the shared empty instance nothing is stored and -1 is returned instead of an index.
		/// </summary>
		public override int Add(object value)
		{
			if (this == _Empty)
				return -1;
			return base.Add(value);
		}
		public override void AddRange(ICollection c)
		{
			if (this != _Empty)
				base.AddRange(c);
		}
	}

	public class ParameterDeclarationCollection : IElementCollection
	{
	}

	public class ExpressionCollection : ArrayList, IExpressionCollection
	{
		public new IExpression this[int index]
		{
			get { return (IExpression)base[index]; }
			set { base[index] = value; }
		}
	}

	public class LiteExpressionCollection : ExpressionCollection
	{
	}

	public class FileCollection : List<ISourceFile>, IFileCollection, ISourceFileCollection
	{
	}

	public class TextRangeCollection : List<TextRange>, ITextRangeCollection
	{
	}

	public class TypeParameterCollection : List<ITypeParameter>, ITypeParameterCollection
	{
	}

	public class TypeParameterConstraintCollection : List<ITypeParameterConstraint>, ITypeParameterConstraintCollection
	{
	}

	public class ITypeReferenceExpressionCollectionImpl : List<ITypeReferenceExpression>, ITypeReferenceExpressionCollection
	{
	}

	public class LiteTypeReferenceExpressionCollection : ITypeReferenceExpressionCollectionImpl
	{
		/// <summary>
		/// A null collection adds nothing; otherwise the items are appended in index order.
		/// </summary>
		public void AddRange(ITypeReferenceExpressionCollection items)
		{
			if (items == null)
				return;
			for (int i = 0; i < items.Count; i++)
				Add(items[i]);
		}
	}
}
