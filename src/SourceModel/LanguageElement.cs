using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A node of a parsed source tree. A caller builds a tree with AddNode (a child node: members,
	/// statements) and AddDetailNode (a part of the parent: operands, type arguments); both set
	/// Parent and IsDetailNode.
	/// </summary>
	public class LanguageElement : ElementBase
	{
		bool _IsDetailNode;
		IElementCollection _Nodes = new IElementCollection();
		IElementCollection _DetailNodes = new IElementCollection();
		TextRange _NameRange;

		public LanguageElement()
			: base(null)
		{
		}
		public LanguageElement(string name)
			: base(name)
		{
		}

		public LanguageElement AddNode(LanguageElement node)
		{
			if (node == null)
				return null;
			node.SetParent(this);
			node._IsDetailNode = false;
			_Nodes.Add(node);
			return node;
		}
		public LanguageElement AddDetailNode(LanguageElement node)
		{
			if (node == null)
				return null;
			node.SetParent(this);
			node._IsDetailNode = true;
			_DetailNodes.Add(node);
			return node;
		}

		/// <summary>
		/// Adds the parts as detail nodes and to the list that holds them.
		/// </summary>
		protected void AddDetailNodes(IList list, IEnumerable parts)
		{
			foreach (object part in parts)
			{
				AddDetailNode(part as LanguageElement);
				list.Add(part);
			}
		}

		public LanguageElement FindChildByName(string name)
		{
			foreach (LanguageElement child in _Nodes)
				if (child.Name == name)
					return child;
			return null;
		}
		public LanguageElement FindChildByElementType(LanguageElementType elementType)
		{
			foreach (LanguageElement child in _Nodes)
				if (child.ElementType == elementType)
					return child;
			return null;
		}

		public LanguageElement Parent { get { return ((IElement)this).Parent as LanguageElement; } }
		public bool IsDetailNode { get { return _IsDetailNode; } }
		public IElementCollection Nodes { get { return _Nodes; } }
		public IElementCollection DetailNodes { get { return _DetailNodes; } }
		public override IElementCollection Children { get { return _Nodes; } }
		public TextRange NameRange
		{
			get { return _NameRange; }
			set { _NameRange = value; }
		}
		public override TextRange FirstNameRange { get { return _NameRange; } }
		public override ITextRangeCollection NameRanges
		{
			get
			{
				TextRangeCollection ranges = new TextRangeCollection();
				if (!_NameRange.IsEmpty)
					ranges.Add(_NameRange);
				return ranges;
			}
		}
	}
}
