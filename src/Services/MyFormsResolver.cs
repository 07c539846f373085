using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Basic's My.Forms: each form of the project is a property of the MyForms type.
	/// </summary>
	public static class MyFormsResolver
	{
		const string MyFormsTypeName = "MyForms";
		const string FormTypeName = "System.Windows.Forms.Form";

		/// <summary>
		/// For name looked up in the MyForms type (My.Forms.Form1): the form class of that name;
		/// empty when type is not MyForms or no form has that name.
		/// </summary>
		public static IElementCollection ResolveMyFormsProperty(ISourceTreeResolver resolver, IElement type, string name)
		{
			IElementCollection result = new IElementCollection();
			if (type == null || !LiteModelUtils.NamesMatch(type.Name, MyFormsTypeName, false))
				return result;
			ITypeElement form = ((SourceTreeResolver)resolver).ResolveType(type, name) as ITypeElement;
			if (form != null && form.Is(FormTypeName))
				result.Add(form);
			return result;
		}
	}
}
