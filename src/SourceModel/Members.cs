/*
 * Declaration nodes for members and variables. Member keeps the visibility, the modifier flags and
 * the explicit name qualifier that any declaration can carry. BaseVariable adds the declared type
 * and the storage qualifiers that decide which element kind a variable reports. All flags are
 * plain settable fields, with no checks between them.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A declared member: a type, method, property, event, field, local or parameter.
	/// </summary>
	public class Member : LanguageElement, IMemberElement
	{
		/// <summary>
		/// A member whose visibility is never set reads as Private.
		/// </summary>
		MemberVisibility _Visibility = MemberVisibility.Private;
		bool _IsStatic;
		bool _IsAbstract;
		bool _IsNew;
		bool _IsVirtual;
		bool _IsOverride;
		IExpression _NameQualifier;

		public Member(string name)
			: base(name)
		{
		}

		public MemberVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}
		public bool IsStatic
		{
			get { return _IsStatic; }
			set { _IsStatic = value; }
		}
		public bool IsAbstract
		{
			// Any member whose parent is an Interface reads as abstract, even after IsAbstract was
			// set to false.
			get { return _IsAbstract || Parent is Interface; }
			set { _IsAbstract = value; }
		}
		public bool IsNew
		{
			get { return _IsNew; }
			set { _IsNew = value; }
		}
		public bool IsVirtual
		{
			get { return _IsVirtual; }
			set { _IsVirtual = value; }
		}
		public bool IsOverride
		{
			get { return _IsOverride; }
			set { _IsOverride = value; }
		}
		/// <summary>
		/// The qualifier of an explicitly qualified name, as in void IShape.Draw() or A::f.
		/// </summary>
		public IExpression NameQualifier
		{
			get { return _NameQualifier; }
			set { _NameQualifier = value; }
		}
	}

	/// <summary>
	/// A variable of any kind (field, local, parameter) with its declared type, a detail node.
	/// </summary>
	public class BaseVariable : Member, IBaseVariable
	{
		ITypeReferenceExpression _Type;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsConstVolatile;
		bool _IsTypeDef;
		bool _IsAspxTag;
		bool _IsRunAtServer;

		public BaseVariable(string name, ITypeReferenceExpression type)
			: base(name)
		{
			_Type = type;
			// The declared type becomes a detail node; the Type property has no setter, so the
			// type is fixed at construction.
			AddDetailNode(type as LanguageElement);
		}

		public override LanguageElementType ElementType
		{
			get
			{
				// Const-volatile wins over either flag alone, so IsConst and IsVolatile both true
				// give ConstVolatile, not Const; otherwise Const is checked before Volatile, and a
				// variable with no flag is Variable.
				if (_IsConstVolatile || (_IsConst && _IsVolatile))
					return LanguageElementType.ConstVolatile;
				if (_IsConst)
					return LanguageElementType.Const;
				if (_IsVolatile)
					return LanguageElementType.Volatile;
				return LanguageElementType.Variable;
			}
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		public bool IsConst
		{
			get { return _IsConst; }
			set { _IsConst = value; }
		}
		public bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public bool IsConstVolatile
		{
			get { return _IsConstVolatile; }
			set { _IsConstVolatile = value; }
		}
		public bool IsTypeDef
		{
			get { return _IsTypeDef; }
			set { _IsTypeDef = value; }
		}
		public bool IsAspxTag
		{
			get { return _IsAspxTag; }
			set { _IsAspxTag = value; }
		}
		public bool IsRunAtServer
		{
			get { return _IsRunAtServer; }
			set { _IsRunAtServer = value; }
		}
	}
}
