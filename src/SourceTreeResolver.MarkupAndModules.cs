using System;
using System.Collections;
using DevExpress.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver
	{
		/// <summary>
		/// The Basic modules declared directly in parent; for a namespace of the project, in every
		/// declaration of that namespace.
		/// </summary>
		IElementCollection GetModules(IElement parent)
		{
			IElementCollection result = new IElementCollection();
			if (parent == null)
				return result;
			CompleteElementIfNeeded(parent);
			foreach (IElement child in LiteModelUtils.GetScopeChildren(parent))
				if (child.ElementType == LanguageElementType.Module)
					result.Add(child);
			return result;
		}

		/// <summary>
		/// For the x:Class attribute of a XAML file (or an element inside it): the class it names,
		/// which is the code-behind partial class. Null for anything else.
		/// </summary>
		IElement FindIfXamlFile(IElement start)
		{
			if (start.FirstFile == null || !start.FirstFile.Name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
				return null;
			return FindClassNamedByAttribute(start, GetParentAttribute(start), "x:Class");
		}

		/// <summary>
		/// For the Inherits attribute of a web page's Page directive (or an element inside it): the
		/// page class it names. Null for anything else.
		/// </summary>
		IElement FindAspxDeclaration(IElement start)
		{
			HtmlAttribute attribute = GetParentAttribute(start);
			if (attribute == null || !(attribute.Parent is PageDirective))
				return null;
			return FindClassNamedByAttribute(start, attribute, "Inherits");
		}

		IElement FindClassNamedByAttribute(IElement start, HtmlAttribute attribute, string attributeName)
		{
			if (attribute == null || !LiteModelUtils.NamesMatch(attribute.Name, attributeName, false))
				return null;
			return FindElementByFullName(start, attribute.Value) as ITypeElement;
		}

		/// <summary>
		/// The markup attribute that is start or encloses it.
		/// </summary>
		static HtmlAttribute GetParentAttribute(IElement start)
		{
			if (start is HtmlAttribute)
				return (HtmlAttribute)start;
			return start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
		}

		/// <summary>
		/// The nearest variable (a server tag of a web page among them) or markup attribute that
		/// encloses the expression.
		/// </summary>
		IElement GetParentAspxVariableOrHtmlAttribute(IExpression expression)
		{
			for (IElement parent = expression.Parent; parent != null; parent = parent.Parent)
				if (parent is IBaseVariable || parent is HtmlAttribute)
					return parent;
			return null;
		}

		/// <summary>
		/// The type that the typedef named by the reference stands for.
		/// </summary>
		IElement ResolveTypeDefType(ITypeReferenceExpression typeReference)
		{
			if (typeReference == null)
				return null;
			IBaseVariable typeDef = FindFirstElementDeclaration(typeReference) as IBaseVariable;
			if (typeDef == null || !typeDef.IsTypeDef)
				return null;
			return ResolveElementTypeDeclaration(typeDef);
		}
	}
}
