using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A position in a source file: a line and an offset in that line, both 1-based.
	/// </summary>
	public struct SourcePoint
	{
		int _Line;
		int _Offset;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}

		int CompareTo(SourcePoint other)
		{
			if (_Line != other._Line)
				return _Line.CompareTo(other._Line);
			return _Offset.CompareTo(other._Offset);
		}

		public static bool operator >(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) > 0;
		}
		public static bool operator <(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) < 0;
		}
		public static bool operator >=(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) >= 0;
		}
		public static bool operator <=(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) <= 0;
		}

		public int Line { get { return _Line; } }
		public int Offset { get { return _Offset; } }
		public bool IsEmpty { get { return _Line == 0 && _Offset == 0; } }
	}

	/// <summary>
	/// A range of source text as the parser gives it to an element.
	/// </summary>
	public struct TextRange
	{
		SourcePoint _Start;
		SourcePoint _End;

		public TextRange(SourcePoint start, SourcePoint end)
		{
			_Start = start;
			_End = end;
		}
		public TextRange(int startLine, int startOffset, int endLine, int endOffset)
			: this(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset))
		{
		}

		public SourceRange ToSourceRange()
		{
			return new SourceRange(_Start, _End);
		}

		public static explicit operator SourceRange(TextRange range)
		{
			return range.ToSourceRange();
		}

		public SourcePoint Start { get { return _Start; } }
		public bool IsEmpty { get { return _Start.IsEmpty && _End.IsEmpty; } }
	}

	/// <summary>
	/// A range of source text used for containment tests.
	/// </summary>
	public struct SourceRange
	{
		SourcePoint _Start;
		SourcePoint _End;

		public SourceRange(SourcePoint start, SourcePoint end)
		{
			_Start = start;
			_End = end;
		}

		public bool Contains(SourceRange range)
		{
			return _Start <= range._Start && range._End <= _End;
		}
	}
}
