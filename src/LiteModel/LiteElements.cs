using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element that the resolver or the assembly reader makes, not a parser. Its children are its
	/// members.
	/// </summary>
	public class LiteElement : ElementBase
	{
		IElementCollection _Members = new IElementCollection();
		IAssemblyModel _AssemblyModel;
		Action<LiteElement> _ChildrenLoader;
		/// <summary>
		/// Serializes the lazy reading of assemblies and members, which resolvers on several
		/// threads share.
		/// </summary>
		internal static readonly object LoadLock = new object();

		public LiteElement(string name)
			: base(name)
		{
		}

		protected void AddChild(IElement element)
		{
			IElementModifier modifier = element as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
			_Members.Add(element);
		}

		/// <summary>
		/// Sets what fills the children when they are first read (members read from an assembly).
		/// </summary>
		public void SetChildrenLoader(Action<LiteElement> loader)
		{
			_ChildrenLoader = loader;
		}

		public override IElementCollection Children
		{
			get
			{
				if (_ChildrenLoader != null)
					lock (LoadLock)
						if (_ChildrenLoader != null)
						{
							Action<LiteElement> loader = _ChildrenLoader;
							_ChildrenLoader = null;
							loader(this);
						}
				return _Members;
			}
		}
		public override IAssemblyModel AssemblyModel
		{
			get { return _AssemblyModel != null ? _AssemblyModel : base.AssemblyModel; }
		}
		public void SetAssemblyModel(IAssemblyModel assemblyModel)
		{
			_AssemblyModel = assemblyModel;
		}
	}

	/// <summary>
	/// A member made by the resolver or read from an assembly.
	/// </summary>
	public class LiteMemberElement : LiteElement, IMemberElement, ICloneable
	{
		MemberVisibility _Visibility = MemberVisibility.Public;
		bool _IsStatic;
		bool _IsAbstract;
		bool _IsNew;
		bool _IsVirtual;
		bool _IsOverride;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsConstVolatile;

		public LiteMemberElement(string name)
			: base(name)
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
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
			get { return _IsAbstract; }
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
		public IExpression NameQualifier { get { return null; } }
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
	}

	/// <summary>
	/// A type made by the resolver (a type parameter's stand-in, an anonymous type) or read from an
	/// assembly.
	/// </summary>
	public class LiteTypeElement : LiteMemberElement, ITypeElement
	{
		ITypeReferenceExpression _PrimaryAncestor;
		ITypeReferenceExpressionCollectionImpl _SecondaryAncestors = new ITypeReferenceExpressionCollectionImpl();
		TypeParameterCollection _TypeParameters = new TypeParameterCollection();
		IElement _GenericTemplate;
		ITypeReferenceExpressionCollection _TypeArguments;
		bool _IsTypeParameter;

		public LiteTypeElement(string name)
			: base(name)
		{
		}

		public void SetPrimaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_PrimaryAncestor = ancestor;
		}
		public void AddSecondaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_SecondaryAncestors.Add(ancestor);
		}
		public void AddMember(IElement member)
		{
			AddChild(member);
		}

		public bool DescendsFrom(ITypeElement type)
		{
			return TypeElementUtils.DescendsFrom(this, type);
		}
		public bool Is(string fullTypeName)
		{
			return TypeElementUtils.Is(this, fullTypeName);
		}

		public ITypeReferenceExpression PrimaryAncestor { get { return _PrimaryAncestor; } }
		public ITypeReferenceExpressionCollection SecondaryAncestors { get { return _SecondaryAncestors; } }
		public IMemberElementCollection Members { get { return Children; } }
		public bool IsActivatedGeneric { get { return _GenericTemplate != null; } }
		public bool IsTypeParameter
		{
			get { return _IsTypeParameter; }
			set { _IsTypeParameter = value; }
		}
		public bool IsGeneric { get { return _TypeParameters.Count > 0; } }
		public ITypeParameterCollection TypeParameters { get { return _TypeParameters; } }
		public IElement GenericTemplate
		{
			get { return _GenericTemplate; }
			set { _GenericTemplate = value; }
		}
		/// <summary>
		/// The type arguments an activated generic type was made with.
		/// </summary>
		public ITypeReferenceExpressionCollection TypeArguments
		{
			get { return _TypeArguments; }
			set { _TypeArguments = value; }
		}
	}

	public class LiteClassElement : LiteTypeElement
	{
		public LiteClassElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Class; } }
	}

	/// <summary>
	/// The type elementType[] (of the given rank): a class descending from System.Array.
	/// </summary>
	public class LiteArrayTypeElement : LiteClassElement, IArrayTypeElement
	{
		ITypeElement _ArrayElementType;
		int _Rank;

		public LiteArrayTypeElement(ITypeElement elementType, int rank)
			: base(elementType.Name + GetRankSuffix(rank))
		{
			_ArrayElementType = elementType;
			_Rank = rank;
			SetPrimaryAncestor(new LiteTypeReferenceExpression("Array", new LiteTypeReferenceExpression("System")));
		}

		static string GetRankSuffix(int rank)
		{
			return "[" + new string(',', rank - 1) + "]";
		}

		public override string FullName { get { return _ArrayElementType.FullName + GetRankSuffix(_Rank); } }
		public ITypeElement ArrayElementType { get { return _ArrayElementType; } }
		public int Rank { get { return _Rank; } }
	}

	public class LiteStructElement : LiteTypeElement
	{
		public LiteStructElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
	}

	/// <summary>
	/// The type of an anonymous object creation: a class whose members are the initialized names.
	/// </summary>
	public class LiteAnonymousTypeElement : LiteClassElement
	{
		public LiteAnonymousTypeElement()
			: base(String.Empty)
		{
		}
		public void AddMember(LiteMemberElement member)
		{
			AddChild(member);
		}
	}

	/// <summary>
	/// The methods that one name denotes, as a method group.
	/// </summary>
	public class LiteMethodGroupElement : LiteElement
	{
		public LiteMethodGroupElement()
			: base(null)
		{
		}
		public void AddElements(IElementCollection methods)
		{
			foreach (IElement method in methods)
				Children.Add(method);
			if (methods.Count > 0)
				Name = methods[0].Name;
		}
	}

	public class LitePropertyElement : LiteMemberElement, IPropertyElement
	{
		ITypeReferenceExpression _Type;
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();
		IMethodElement _GetMethod;
		IMethodElement _SetMethod;

		public LitePropertyElement(string name, ITypeReferenceExpression type)
			: base(name)
		{
			_Type = type;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		public bool IsIndexed { get { return _Parameters.Count > 0; } }
		public IMethodElement GetMethod
		{
			get { return _GetMethod; }
			set { _GetMethod = value; }
		}
		public IMethodElement SetMethod
		{
			get { return _SetMethod; }
			set { _SetMethod = value; }
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
	}

	/// <summary>
	/// A type reference that the resolver makes, detached from any parsed tree.
	/// </summary>
	public class LiteTypeReferenceExpression : TypeReferenceExpression
	{
		public LiteTypeReferenceExpression(string name)
			: base(name)
		{
		}
		public LiteTypeReferenceExpression(string name, IExpression source)
			: base(name, source)
		{
		}
		public LiteTypeReferenceExpression(ITypeReferenceExpression baseType, TypeReferenceType typeReferenceType, int rank)
			: base(baseType, typeReferenceType, rank)
		{
		}
	}

	/// <summary>
	/// A type reference whose type is already known: it resolves to ResolvedType when one is set.
	/// </summary>
	public class LiteTypeReferenceExpressionWrapper : LiteTypeReferenceExpression
	{
		LiteTypeReferenceExpression _TypeReference;
		IElement _ResolvedType;

		public LiteTypeReferenceExpressionWrapper(LiteTypeReferenceExpression typeReference)
			: base(typeReference == null ? null : typeReference.Name)
		{
			_TypeReference = typeReference;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (_ResolvedType != null)
				return _ResolvedType;
			return _TypeReference == null ? null : _TypeReference.Resolve(resolver);
		}

		public override string FullSignature
		{
			get { return _TypeReference == null ? base.FullSignature : _TypeReference.FullSignature; }
		}
		public IElement ResolvedType
		{
			get { return _ResolvedType; }
			set { _ResolvedType = value; }
		}
	}

	/// <summary>
	/// A pointer type (C++), with the const and volatile qualifiers of what it points to.
	/// </summary>
	public class LitePointerTypeReferenceExpression : LiteTypeReferenceExpression
	{
		bool _IsConst;
		bool _IsVolatile;

		public LitePointerTypeReferenceExpression(ITypeReferenceExpression baseType)
			: base(baseType, TypeReferenceType.Pointer, 0)
		{
		}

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
	}
}
