using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps the members whose parameters take the arguments, and of those the best overload.
	/// </summary>
	public class MemberWithParametersFilter : IElementCollectionFilter
	{
		ISourceTreeResolver _Resolver;
		IExpressionCollection _Arguments;
		bool _FilterByArguments;
		bool _SkipOverloadResolution;
		bool _ArgumentCanBeUnresolved;

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, bool filterByArguments)
		{
			_Resolver = resolver;
			_Arguments = arguments;
			_FilterByArguments = filterByArguments;
		}

		public IElementCollection Apply(IElementCollection elements)
		{
			throw new NotImplementedException();
		}

		public bool SkipOverloadResolution
		{
			get { return _SkipOverloadResolution; }
			set { _SkipOverloadResolution = value; }
		}
		public bool ArgumentCanBeUnresolved
		{
			get { return _ArgumentCanBeUnresolved; }
			set { _ArgumentCanBeUnresolved = value; }
		}
	}

	/// <summary>
	/// Tells whether a member's parameters agree with the arguments in count and direction.
	/// </summary>
	public class ParamsCountAndDirectionFilter
	{
		IExpressionCollection _Arguments;

		public ParamsCountAndDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		public bool Apply(IElement element)
		{
			throw new NotImplementedException();
		}
	}
}
