/*
 * Read-only collection interfaces that expose a count and, for most of them, an indexer returning
 * one typed item. Code holding them can read the items but not change them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IExpressionCollection
	{
		int Count { get; }
		IExpression this[int index] { get; }
	}
	/// <summary>
	/// Member collections have no indexer; they are walked through IEnumerable or through the typed
	/// sequence from GetEnumerable.
	/// </summary>
	public interface IMemberElementCollection : IEnumerable
	{
		int Count { get; }
		IEnumerable<IElement> GetEnumerable();
	}
	public interface IFileCollection
	{
		int Count { get; }
		ISourceFile this[int index] { get; }
	}
	public interface ISourceFileCollection
	{
		int Count { get; }
		ISourceFile this[int index] { get; }
	}
	public interface ITextRangeCollection
	{
		int Count { get; }
		TextRange this[int index] { get; }
	}
	public interface ITypeParameterCollection
	{
		int Count { get; }
		ITypeParameter this[int index] { get; }
	}
	public interface ITypeParameterConstraintCollection
	{
		int Count { get; }
		ITypeParameterConstraint this[int index] { get; }
	}
	public interface ITypeReferenceExpressionCollection
	{
		int Count { get; }
		ITypeReferenceExpression this[int index] { get; }
	}
}
