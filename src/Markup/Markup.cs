using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Xml
{
	/// <summary>
	/// A tag of a web page or markup file, with its attributes by name.
	/// </summary>
	public class HtmlElement : LanguageElement
	{
		AttributeDictionary _Attributes = new AttributeDictionary();

		public HtmlElement(string name)
			: base(name)
		{
		}

		public HtmlAttribute AddAttribute(string name, string value)
		{
			HtmlAttribute attribute = new HtmlAttribute(name, value);
			_Attributes[name] = attribute;
			AddDetailNode(attribute);
			return attribute;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlElement; } }
		public IDictionary<string, HtmlAttribute> Attributes { get { return _Attributes; } }
	}

	/// <summary>
	/// Attributes by name, ignoring case; the indexer gives null for a name the tag lacks.
	/// </summary>
	class AttributeDictionary : Dictionary<string, HtmlAttribute>, IDictionary<string, HtmlAttribute>
	{
		public AttributeDictionary()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		HtmlAttribute IDictionary<string, HtmlAttribute>.this[string key]
		{
			get
			{
				HtmlAttribute attribute;
				TryGetValue(key, out attribute);
				return attribute;
			}
			set { this[key] = value; }
		}
	}

	public class HtmlAttribute : LanguageElement
	{
		string _Value;

		public HtmlAttribute(string name, string value)
			: base(name)
		{
			_Value = value;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlAttribute; } }
		public string Value { get { return _Value; } }
	}

	/// <summary>
	/// A page directive (&lt;%@ Page ... %&gt;); MasterPageFile names the page's master page.
	/// </summary>
	public class PageDirective : HtmlElement
	{
		public PageDirective()
			: base("Page")
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Page; } }
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An XML processing instruction (&lt;?xml ... ?&gt;) at the head of an XML literal.
	/// </summary>
	public class XmlProcessingInstruction : LanguageElement
	{
		public XmlProcessingInstruction(string name)
			: base(name)
		{
		}
	}
}
