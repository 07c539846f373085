using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps what the inner filter rejects.
	/// </summary>
	public class InversionFilter : IElementFilter
	{
		IElementFilter _Filter;

		public InversionFilter(IElementFilter filter)
		{
			_Filter = filter;
		}

		public bool Apply(IElement element)
		{
			return !_Filter.Apply(element);
		}
	}

	public class ConstructorFilter : IElementFilter
	{
		public bool Apply(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
	}

	/// <summary>
	/// Keeps members of the listed visibilities.
	/// </summary>
	public class MemberVisibilityFilter : IElementFilter
	{
		List<MemberVisibility> _Visibilities;

		public MemberVisibilityFilter(List<MemberVisibility> visibilities)
		{
			_Visibilities = visibilities;
		}

		public bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			return member != null && _Visibilities.Contains(member.Visibility);
		}
	}

	/// <summary>
	/// Keeps what can be used without an instance: static members, const fields and nested types;
	/// with NonPrivate set, private ones are left out.
	/// </summary>
	public class ConstStaticMembersOrTypesFilter : IElementFilter
	{
		bool _NonPrivate;

		public bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			if (_NonPrivate && member.Visibility == MemberVisibility.Private)
				return false;
			IFieldElement field = element as IFieldElement;
			return member.IsStatic || element is ITypeElement || (field != null && field.IsConst);
		}

		public bool NonPrivate
		{
			get { return _NonPrivate; }
			set { _NonPrivate = value; }
		}
	}

	/// <summary>
	/// Keeps the elements that the predicate accepts.
	/// </summary>
	public class PredicateElementFilter : IElementCollectionFilter
	{
		Predicate<IElement> _Predicate;

		public PredicateElementFilter(Predicate<IElement> predicate)
		{
			_Predicate = predicate;
		}

		public IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
				if (_Predicate(element))
					result.Add(element);
			return result;
		}
	}

	/// <summary>
	/// Keeps the elements of one element type.
	/// </summary>
	public class ElementTypeFilter : PredicateElementFilter
	{
		public ElementTypeFilter(LanguageElementType elementType)
			: base(element => element.ElementType == elementType)
		{
		}
	}
}
