/*
 * Declarations of a parsed source tree are modeled here: namespaces, the kinds of type, members,
 * parameters, attributes, type parameter constraints, using directives and a few statements. Each
 * constructor or setter stores the parts it is given in a field or list and also attaches them
 * with AddDetailNode or AddDetailNodes, so the parts get the declaration as their Parent while
 * Nodes stays free for members and statements. Each kind reports itself through an ElementType
 * override, which the lookups test instead of the class. UsingDeclarationResolver reads
 * NamespaceReference and UsingDeclarationStatement, and ProjectElement.GetModuleMembers reads the
 * Module kind.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Implements INamespaceElement, which is the test UsingDeclarationResolver uses to treat a
	/// using whose target finds this node as a using namespace directive.
	/// </summary>
	public class Namespace : LanguageElement, INamespaceElement
	{
		public Namespace(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }
	}

	/// <summary>
	/// A type declaration. Its base list goes to SecondaryAncestors (C#, where a parser can't tell
	/// the class from the interfaces); PrimaryAncestor holds a base class named as such (Inherits).
	/// </summary>
	public class TypeDeclaration : Member, ITypeElement
	{
		/// <summary>
		/// Null until the setter runs; a C# base list never fills it, as it goes through
		/// AddAncestor.
		/// </summary>
		ITypeReferenceExpression _PrimaryAncestor;
		/// <summary>
		/// In the order AddAncestor was called; a C# class and the interfaces it implements all
		/// land here.
		/// </summary>
		ITypeReferenceExpressionCollectionImpl _SecondaryAncestors = new ITypeReferenceExpressionCollectionImpl();
		TypeParameterCollection _TypeParameters = new TypeParameterCollection();

		public TypeDeclaration(string name)
			: base(name)
		{
		}

		/// <summary>
		/// A part that is not a LanguageElement still goes into SecondaryAncestors, but
		/// AddDetailNode gets null from the cast and attaches nothing.
		/// </summary>
		public void AddAncestor(ITypeReferenceExpression ancestor)
		{
			AddDetailNode(ancestor as LanguageElement);
			_SecondaryAncestors.Add(ancestor);
		}
		/// <summary>
		/// The first call turns IsGeneric true, since that counts this list.
		/// </summary>
		public void AddTypeParameter(TypeParameter typeParameter)
		{
			AddDetailNode(typeParameter);
			_TypeParameters.Add(typeParameter);
		}

		public bool DescendsFrom(ITypeElement type)
		{
			return TypeElementUtils.DescendsFrom(this, type);
		}
		public bool Is(string fullTypeName)
		{
			return TypeElementUtils.Is(this, fullTypeName);
		}

		public ITypeReferenceExpression PrimaryAncestor
		{
			get { return _PrimaryAncestor; }
			set
			{
				_PrimaryAncestor = value;
				AddDetailNode(value as LanguageElement);
			}
		}
		public ITypeReferenceExpressionCollection SecondaryAncestors { get { return _SecondaryAncestors; } }
		/// <summary>
		/// The same collection as Nodes, so anything added with AddNode, not only members, shows up
		/// as a member.
		/// </summary>
		public IMemberElementCollection Members { get { return Nodes; } }
		/// <summary>
		/// A declared type is never a constructed instance of a generic, so these two and
		/// GenericTemplate report fixed values.
		/// </summary>
		public bool IsActivatedGeneric { get { return false; } }
		public bool IsTypeParameter { get { return false; } }
		public bool IsGeneric { get { return _TypeParameters.Count > 0; } }
		public ITypeParameterCollection TypeParameters { get { return _TypeParameters; } }
		public IElement GenericTemplate { get { return null; } }
	}

	public class Class : TypeDeclaration
	{
		public Class(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Class; } }
	}

	public class Struct : TypeDeclaration
	{
		public Struct(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
	}

	public class Interface : TypeDeclaration, IInterfaceElement
	{
		public Interface(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Interface; } }
	}

	public class Enumeration : TypeDeclaration, IEnumerationElement
	{
		public Enumeration(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Enum; } }
	}

	/// <summary>
	/// A Basic module: its members are reached by their simple names from anywhere that sees it.
	/// </summary>
	public class Module : TypeDeclaration
	{
		public Module(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Module; } }
	}

	/// <summary>
	/// A delegate type: its return type and parameters.
	/// </summary>
	public class DelegateDefinition : TypeDeclaration, IDelegateElement
	{
		/// <summary>
		/// May be null; the cast then hands AddDetailNode null, which adds nothing.
		/// </summary>
		ITypeReferenceExpression _Type;
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();

		public DelegateDefinition(string name, ITypeReferenceExpression returnType, params Param[] parameters)
			: base(name)
		{
			_Type = returnType;
			AddDetailNode(returnType as LanguageElement);
			// With no parameters, params gives an empty array and both the list and DetailNodes
			// stay empty.
			AddDetailNodes(_Parameters, parameters);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
		/// <summary>
		/// Its Invoke method: a lite method with the delegate's return type and parameters.
		/// </summary>
		public IElementCollection DelegateMethods { get { return new IElementCollection { GenericElementActivator.ActivateMember(this, "Invoke", null, this) }; } }
	}

	/// <summary>
	/// A method or constructor: its return type, parameters and type parameters are details, its
	/// statements child nodes.
	/// </summary>
	public class Method : Member, IMethodElement
	{
		/// <summary>
		/// Null for a method with no return type, such as the set accessor Property.AddAccessors
		/// creates.
		/// </summary>
		ITypeReferenceExpression _Type;
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();
		TypeParameterCollection _TypeParameters = new TypeParameterCollection();
		/// <summary>
		/// Never set by the constructor; the caller marks constructors.
		/// </summary>
		bool _IsConstructor;
		bool _IsExtensionMethod;

		/// <summary>
		/// Parameters keep the order given; the return type is attached as a detail node before
		/// them.
		/// </summary>
		public Method(string name, ITypeReferenceExpression returnType, params Param[] parameters)
			: base(name)
		{
			_Type = returnType;
			AddDetailNode(returnType as LanguageElement);
			AddDetailNodes(_Parameters, parameters);
		}

		/// <summary>
		/// Type parameters go after the return type and parameters in DetailNodes, and the first
		/// one makes IsGeneric true.
		/// </summary>
		public void AddTypeParameter(TypeParameter typeParameter)
		{
			AddDetailNode(typeParameter);
			_TypeParameters.Add(typeParameter);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
		public bool IsConstructor
		{
			get { return _IsConstructor; }
			set { _IsConstructor = value; }
		}
		/// <summary>
		/// A static method whose first parameter is marked with this.
		/// </summary>
		public bool IsExtensionMethod
		{
			get { return _IsExtensionMethod; }
			set { _IsExtensionMethod = value; }
		}
		public bool IsGeneric { get { return _TypeParameters.Count > 0; } }
		public ITypeParameterCollection TypeParameters { get { return _TypeParameters; } }
		public IElement GenericTemplate { get { return null; } }
	}

	/// <summary>
	/// A C++ method declared without a body; its realization is defined elsewhere.
	/// </summary>
	public class MethodPrototype : Method, IMethodPrototypeElement
	{
		/// <summary>
		/// Only the element type differs from Method, so code that must tell a prototype from a
		/// method with a body tests ElementType.
		/// </summary>
		public MethodPrototype(string name, ITypeReferenceExpression returnType, params Param[] parameters)
			: base(name, returnType, parameters)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}

	/// <summary>
	/// A property; with parameters it is an indexer. Its accessors are get_Name and set_Name
	/// methods.
	/// </summary>
	public class Property : Member, IPropertyElement
	{
		ITypeReferenceExpression _Type;
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();
		/// <summary>
		/// Both null until AddAccessors creates them.
		/// </summary>
		Method _GetMethod;
		Method _SetMethod;

		public Property(string name, ITypeReferenceExpression type, params Param[] parameters)
			: base(name)
		{
			_Type = type;
			AddDetailNode(type as LanguageElement);
			AddDetailNodes(_Parameters, parameters);
		}

		/// <summary>
		/// Adds the get and set accessors, as methods that take the property's parameters.
		/// </summary>
		public void AddAccessors(bool get, bool set)
		{
			// Accessors are child nodes of the property, not detail nodes, so they appear in its
			// Children and Nodes. For an indexer Item with one parameter index of type string,
			// this gives get_Item(index) returning string and set_Item(index) with a null return
			// type; the set accessor takes only the property's parameters, so a plain property's
			// set_Name has none.
			if (get)
				_GetMethod = (Method)AddNode(new Method("get_" + Name, _Type, _Parameters.ToArray(typeof(Param)) as Param[]));
			if (set)
				_SetMethod = (Method)AddNode(new Method("set_" + Name, null, _Parameters.ToArray(typeof(Param)) as Param[]));
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
		/// <summary>
		/// True once the constructor got at least one parameter; nothing adds parameters later.
		/// </summary>
		public bool IsIndexed { get { return _Parameters.Count > 0; } }
		public IMethodElement GetMethod { get { return _GetMethod; } }
		public IMethodElement SetMethod { get { return _SetMethod; } }
	}

	public class Event : Member, IEventElement
	{
		ITypeReferenceExpression _Type;

		public Event(string name, ITypeReferenceExpression type)
			: base(name)
		{
			_Type = type;
			AddDetailNode(type as LanguageElement);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
	}

	/// <summary>
	/// A field, or a local when it sits in a method body. A local may be implicitly typed (var),
	/// and a foreach local names the collection it iterates.
	/// </summary>
	public class Variable : BaseVariable, IFieldElement, IVariableDeclarationStatement
	{
		IExpression _InitialValue;
		/// <summary>
		/// Null except for a foreach local; HasIterationExpression tests exactly that.
		/// </summary>
		IExpression _IterationExpression;
		/// <summary>
		/// Set by the caller for var; the constructor does not infer it from the initial value.
		/// </summary>
		bool _IsImplicit;
		object _NodeLink;

		public Variable(string name, ITypeReferenceExpression type)
			: base(name, type)
		{
		}
		/// <summary>
		/// A null initialValue is stored and adds no detail node, the same as the two-argument
		/// constructor.
		/// </summary>
		public Variable(string name, ITypeReferenceExpression type, IExpression initialValue)
			: base(name, type)
		{
			_InitialValue = initialValue;
			AddDetailNode(initialValue as LanguageElement);
		}

		public IExpression InitialValue { get { return _InitialValue; } }
		public bool IsImplicit
		{
			get { return _IsImplicit; }
			set { _IsImplicit = value; }
		}
		public IExpression IterationExpression
		{
			get { return _IterationExpression; }
			set
			{
				// Each set adds the value as a detail node; a null value only clears the field.
				_IterationExpression = value;
				AddDetailNode(value as LanguageElement);
			}
		}
		public bool HasIterationExpression { get { return _IterationExpression != null; } }
		/// <summary>
		/// For a server tag of a web page, the markup node it stands for.
		/// </summary>
		public object NodeLink
		{
			get { return _NodeLink; }
			set { _NodeLink = value; }
		}
	}

	public class Param : BaseVariable, IParameterElement
	{
		/// <summary>
		/// Left at the enum's default until the caller sets it.
		/// </summary>
		ArgumentDirection _Direction;
		bool _IsOptional;

		public Param(string name, ITypeReferenceExpression type)
			: base(name, type)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public bool IsOptional
		{
			get { return _IsOptional; }
			set { _IsOptional = value; }
		}
	}

	public class EnumElement : Member, IEnumElement
	{
		public EnumElement(string name)
			: base(name)
		{
			// Every enum constant is made public and static here, whatever the parser saw.
			Visibility = MemberVisibility.Public;
			IsStatic = true;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
	}

	/// <summary>
	/// An attribute section entry: [Qualifier.Name(arguments)].
	/// </summary>
	public class AttributeElement : LanguageElement, IAttributeElement
	{
		/// <summary>
		/// Null for an unqualified attribute such as [Serializable]; AddDetailNode ignores null.
		/// </summary>
		IExpression _Qualifier;
		ExpressionCollection _Arguments = new ExpressionCollection();

		public AttributeElement(string name, IExpression qualifier, params IExpression[] arguments)
			: base(name)
		{
			_Qualifier = qualifier;
			AddDetailNode(qualifier as LanguageElement);
			AddDetailNodes(_Arguments, arguments);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Attribute; } }
		public IExpression Qualifier { get { return _Qualifier; } }
		public IExpressionCollection Arguments { get { return _Arguments; } }
	}

	public class TypeParameter : LanguageElement, ITypeParameter
	{
		TypeParameterConstraintCollection _Constraints = new TypeParameterConstraintCollection();

		/// <summary>
		/// Constraints keep their order, as in where T : class, new().
		/// </summary>
		public TypeParameter(string name, params TypeParameterConstraint[] constraints)
			: base(name)
		{
			AddDetailNodes(_Constraints, constraints);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameter; } }
		public ITypeParameterConstraintCollection Constraints { get { return _Constraints; } }
	}

	public class TypeParameterConstraint : LanguageElement, ITypeParameterConstraint
	{
		public TypeParameterConstraint(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameterConstraint; } }
	}

	public class NewTypeParameterConstraint : TypeParameterConstraint, INewTypeParameterConstraint
	{
		/// <summary>
		/// Each keyword constraint is named by its keyword, so Name is "new", "class" or "struct".
		/// </summary>
		public NewTypeParameterConstraint()
			: base("new")
		{
		}
	}

	public class ClassTypeParameterConstraint : TypeParameterConstraint, IClassTypeParameterConstraint
	{
		public ClassTypeParameterConstraint()
			: base("class")
		{
		}
	}

	public class StructTypeParameterConstraint : TypeParameterConstraint, IStructTypeParameterConstraint
	{
		public StructTypeParameterConstraint()
			: base("struct")
		{
		}
	}

	public class NamedTypeParameterConstraint : TypeParameterConstraint, INamedTypeParameterConstraint
	{
		ITypeReferenceExpression _TypeReference;

		/// <summary>
		/// typeReference must not be null, as its Name is read before the body runs; where T :
		/// IComparable gives a constraint named "IComparable".
		/// </summary>
		public NamedTypeParameterConstraint(ITypeReferenceExpression typeReference)
			: base(typeReference.Name)
		{
			_TypeReference = typeReference;
			AddDetailNode(typeReference as LanguageElement);
		}

		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
	}

	/// <summary>
	/// A using directive (using Util;) or a using alias (using U = Util.Helper;).
	/// </summary>
	public class NamespaceReference : LanguageElement, INamespaceReference
	{
		/// <summary>
		/// The alias name; null for a plain directive, and IsAlias tests only this.
		/// </summary>
		IExpression _NameExpression;
		IExpression _Expression;

		/// <summary>
		/// expression must not be null, as its Name becomes the element's name; using Util; gives
		/// Name "Util".
		/// </summary>
		public NamespaceReference(IExpression expression)
			: base(expression.Name)
		{
			_Expression = expression;
			AddDetailNode(expression as LanguageElement);
		}
		/// <summary>
		/// Runs the one-argument constructor first, then replaces Name: using U = Util.Helper; ends
		/// with Name "U" and Expression Util.Helper. The target is attached before the alias name,
		/// so DetailNodes holds them in that order.
		/// </summary>
		public NamespaceReference(IExpression nameExpression, IExpression expression)
			: this(expression)
		{
			_NameExpression = nameExpression;
			Name = nameExpression.Name;
			AddDetailNode(nameExpression as LanguageElement);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public IExpression NameExpression { get { return _NameExpression; } }
		public IExpression Expression { get { return _Expression; } }
		/// <summary>
		/// UsingDeclarationResolver skips aliases, so an alias never resolves a name there.
		/// </summary>
		public bool IsAlias { get { return _NameExpression != null; } }
	}

	/// <summary>
	/// extern alias Name; it names an assembly reference of the project.
	/// </summary>
	public class ExternAlias : LanguageElement, IExternAlias
	{
		/// <summary>
		/// ProjectElement.FindAssemblyByAlias matches this name against each reference's Aliases.
		/// </summary>
		public ExternAlias(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExternDirective; } }
	}

	/// <summary>
	/// : base(...) or : this(...) of a constructor.
	/// </summary>
	public class ConstructorInitializer : LanguageElement, IConstructorInitializerElement, IWithArguments
	{
		InitializerTarget _Target;
		ExpressionCollection _Arguments = new ExpressionCollection();

		/// <summary>
		/// InitializerTarget.Ancestor gives the name "base"; any other value gives "this".
		/// </summary>
		public ConstructorInitializer(InitializerTarget target, params IExpression[] arguments)
			: base(target == InitializerTarget.Ancestor ? "base" : "this")
		{
			_Target = target;
			AddDetailNodes(_Arguments, arguments);
		}

		public InitializerTarget Target { get { return _Target; } }
		public IExpressionCollection Args { get { return _Arguments; } }
	}

	/// <summary>
	/// A block of statements, such as the body of an if or a loop.
	/// </summary>
	public class Block : LanguageElement, IStatement
	{
		/// <summary>
		/// Reports Statement, the same element type as UsingDeclarationStatement, so ElementType
		/// alone does not tell them apart.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
	}

	/// <summary>
	/// Basic's With block: .Name inside it refers to a member of Expression.
	/// </summary>
	public class With : LanguageElement, IWithStatement
	{
		IExpression _Expression;

		/// <summary>
		/// Uses the parameterless base constructor, so the block has no name.
		/// </summary>
		public With(IExpression expression)
		{
			_Expression = expression;
			AddDetailNode(expression as LanguageElement);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.With; } }
		public IExpression Expression { get { return _Expression; } }
	}

	/// <summary>
	/// A C++ using declaration (using N::name;) or using namespace directive as a statement.
	/// </summary>
	public class UsingDeclarationStatement : LanguageElement, IUsingDeclarationStatement
	{
		NamespaceReference _NamespaceReference;

		/// <summary>
		/// The reference is a detail node of the statement, not a child; UsingDeclarationResolver
		/// finds the statement among the scope's Children and unwraps it to reach the reference.
		/// </summary>
		public UsingDeclarationStatement(NamespaceReference namespaceReference)
		{
			_NamespaceReference = namespaceReference;
			AddDetailNode(namespaceReference);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
		public INamespaceReference NamespaceReference { get { return _NamespaceReference; } }
	}
}
