/*
 * Tests SourceTreeResolver against a source tree built by hand. The constructor creates a file
 * with two using directives and a Shapes namespace holding an interface, an enum, a struct and
 * several classes with members, then attaches the file to a project. Each fact queries the
 * resolver about type lookup, ancestry, element types, overriding or attributes. The fields hold
 * the nodes that assertions compare by identity. xUnit creates a new instance for every test, so
 * nodes that one test adds to the tree never reach another test.
 */
using System.Collections.Specialized;
using System.Linq;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	/// <summary>
	/// using System, System.Collections.Generic; namespace Shapes { interface IShape : IComparable; enum Kind;
	/// struct Point; class Shape { virtual Draw(), abstract Area(), Move(double), Move(int, int), List&lt;int&gt; Items,
	/// Circle Partner, double Size } class Circle : Shape, IComparable { override Draw(), override Area(),
	/// new Move(int, int) } class A : B; class B : A; class MyAttribute : Attribute; class My }
	/// </summary>
	public class TypesTests
	{
		readonly SourceTreeResolver _Resolver = new SourceTreeResolver();
		readonly Namespace _Shapes = new Namespace("Shapes");
		readonly Interface _IShape = new Interface("IShape");
		readonly Enumeration _Kind = new Enumeration("Kind");
		readonly Class _Shape = new Class("Shape");
		readonly Class _Circle = new Class("Circle");
		readonly Class _A = new Class("A");
		/// <summary>
		/// Assigned in the constructor. _Move is the Move(int, int) overload, not Move(double).
		/// </summary>
		readonly Method _Draw, _Area, _Move, _CircleDraw, _CircleMove;
		readonly Variable _Items, _Partner;
		readonly Property _Size;

		static TypeReferenceExpression Type(string name)
		{
			return new TypeReferenceExpression(name);
		}
		/// <summary>
		/// Returns the node with its concrete type, so a caller can attach it and keep it in a
		/// typed field in one expression.
		/// </summary>
		static T Add<T>(LanguageElement parent, T node) where T : LanguageElement
		{
			parent.AddNode(node);
			return node;
		}

		public TypesTests()
		{
			SourceFile file = new SourceFile("Shapes.cs");
			foreach (string name in new[] { "System", "System.Collections.Generic" })
			{
				// Each directive is recorded both in the file's using list and as a namespace
				// reference node.
				file.UsingList[name] = name;
				file.AddNode(new NamespaceReference(new ElementReferenceExpression(name)));
			}
			file.AddNode(_Shapes);
			_IShape.AddAncestor(Type("IComparable"));
			// Point, B, MyAttribute and My are not kept in fields; tests find them later by name.
			foreach (TypeDeclaration type in new TypeDeclaration[] { _IShape, _Kind, new Struct("Point"), _Shape, _Circle, _A, new Class("B"), new Class("MyAttribute"), new Class("My") })
				_Shapes.AddNode(type);
			// A and B derive from each other. TypeHierarchy expects ResolveAllBaseTypes(A) to
			// return only Shapes.B, so the cycle must not repeat.
			_A.AddAncestor(Type("B"));
			((Class)_Shapes.FindChildByName("B")).AddAncestor(Type("A"));
			((Class)_Shapes.FindChildByName("MyAttribute")).AddAncestor(Type("Attribute"));
			_Draw = Add(_Shape, new Method("Draw", Type("void")) { IsVirtual = true });
			_Area = Add(_Shape, new Method("Area", Type("double")) { IsAbstract = true });
			// The Move(double) overload is there so that signature matching has a same-named
			// candidate to reject.
			Add(_Shape, new Method("Move", Type("void"), new Param("d", Type("double"))));
			_Move = Add(_Shape, new Method("Move", Type("void"), new Param("dx", Type("int")), new Param("dy", Type("int"))));
			// List<int> is a plain reference with one type argument added.
			TypeReferenceExpression listOfInt = Type("List");
			listOfInt.AddTypeArgument(Type("int"));
			_Items = Add(_Shape, new Variable("Items", listOfInt));
			_Partner = Add(_Shape, new Variable("Partner", Type("Circle")));
			_Size = Add(_Shape, new Property("Size", Type("double")));
			_Circle.AddAncestor(Type("Shape"));
			_Circle.AddAncestor(Type("IComparable"));
			_CircleDraw = Add(_Circle, new Method("Draw", Type("void")) { IsOverride = true });
			Add(_Circle, new Method("Area", Type("double")) { IsOverride = true });
			_CircleMove = Add(_Circle, new Method("Move", Type("void"), new Param("dx", Type("int")), new Param("dy", Type("int"))) { IsNew = true });
			// The project is attached last, after the whole tree has been built.
			new ProjectElement("Shapes", "/tmp").AddFile(file);
		}

		[Fact]
		public void TypesByName_CoreAndProjectTypes()
		{
			// Core types are not declared in the tree. They are found by full name, with generic
			// arity written as a backtick suffix, such as Nullable`1.
			Assert.Equal("System.String", _Resolver.ResolveCoreType(_Shape, "System.String").FullName);
			Assert.Equal(new[] { "System.Object", "System.String", "System.Array", "System.ValueType", "System.Enum", "System.Delegate", "System.MulticastDelegate", "System.Nullable`1", "System.Collections.Generic.IEnumerable`1" },
				new[] { _Resolver.ResolveSystemObject(_Shape), _Resolver.ResolveSystemString(_Shape), _Resolver.ResolveSystemArray(_Shape), _Resolver.ResolveSystemValueType(_Shape), _Resolver.ResolveSystemEnumType(_Shape),
					_Resolver.ResolveSystemDelegateType(_Shape), _Resolver.ResolveSystemMultiCastDelegateType(_Shape), _Resolver.ResolveSystemNullable(_Shape), _Resolver.ResolveSystemGenericIEnumerable(_Shape) }.Select(t => t.FullName));
			// The alias int and the name System.Int32 resolve to the same element instance.
			IElement int32 = _Resolver.ResolveType(_Draw, "int");
			Assert.Equal("System.Int32", int32.FullName);
			Assert.Same(int32, _Resolver.ResolveType(_Draw, "System.Int32"));
			Assert.Same(_Circle, _Resolver.ResolveFirst(_Draw, "Circle"));
			// The unresolvable name Nothing is dropped, and the other results keep their input
			// order.
			Assert.Equal(new object[] { _Circle, _Shape }, _Resolver.ResolveList(_Draw, new StringCollection { "Circle", "Nothing", "Shape" }).ToArray());
		}

		[Fact]
		public void TypeHierarchy_AncestorsBaseTypesAndCycles()
		{
			// The first ancestor is the declared base class when there is one. Otherwise it is
			// System.Enum for an enum, System.ValueType for a struct and System.Object for a
			// class. An interface gets its first listed interface, found through using System.
			// System.Object has none.
			Assert.Same(_Shape, _Resolver.ResolveTypeAncestor(_Circle));
			Assert.Equal("System.Enum", _Resolver.ResolveTypeAncestor(_Kind).FullName);
			Assert.Equal("System.ValueType", _Resolver.ResolveTypeAncestor((ITypeElement)_Shapes.FindChildByName("Point")).FullName);
			Assert.Equal("System.IComparable", _Resolver.ResolveTypeAncestor(_IShape).FullName);
			ITypeElement obj = (ITypeElement)_Resolver.ResolveTypeAncestor(_Shape);
			Assert.Equal("System.Object", obj.FullName);
			Assert.Null(_Resolver.ResolveTypeAncestor(obj));
			// Base types include only the direct ancestors, while all base types also include
			// Shape's implied System.Object before the interface.
			Assert.Equal(new[] { "Shapes.Shape", "System.IComparable" }, _Resolver.ResolveBaseTypes(_Circle).Select(t => t.FullName));
			Assert.Equal(new[] { "Shapes.Shape", "System.Object", "System.IComparable" }, _Resolver.ResolveAllBaseTypes(_Circle).Select(t => t.FullName));
			Assert.Equal(new[] { "Shapes.B" }, _Resolver.ResolveAllBaseTypes(_A).Select(t => t.FullName));
			// Only System.IComparable comes back, because Shape is a class.
			Assert.Equal("System.IComparable", Assert.Single(_Resolver.ResolveAncestorInterfaces(_Circle).Cast<ITypeElement>()).FullName);
			Assert.Equal(new object[] { _Shape, _IShape }, _Resolver.ResolveBaseTypesList(_Circle, new StringCollection { "Shape", "IShape" }).ToArray());
			// Type references are resolved as well: Partner's declared type gives Circle.
			Assert.Equal(new object[] { _Circle }, _Resolver.ResolveBaseTypesList(_Circle, new ITypeReferenceExpression[] { _Partner.Type }).ToArray());
			Assert.Equal(new object[] { _Shape, _Resolver.ResolveTypeAncestor(_IShape) }, _Resolver.ResolveBaseTypesList(_Circle, _Circle.SecondaryAncestors).ToArray());
		}

		[Fact]
		public void DeclaredTypes_MembersNullableAndTypeReferences()
		{
			// A field's element type is its declared type; for a property or method, it is the
			// type or return type, here double resolved to System.Double.
			Assert.Same(_Circle, _Resolver.ResolveElementType(_Partner));
			Assert.Equal("System.Double", _Resolver.ResolveElementType(_Size).FullName);
			Assert.Equal("System.Double", _Resolver.ResolveElementType(_Area).FullName);
			// List<int> resolves to an activated generic whose template is List`1. Its members are
			// substituted, so the parameter of Add resolves to System.Int32, and its base types
			// include IEnumerable`1.
			ITypeElement items = (ITypeElement)_Resolver.ResolveElementType(_Items);
			Assert.True(items.IsActivatedGeneric);
			Assert.Equal("System.Collections.Generic.List`1", items.GenericTemplate.FullName);
			IMethodElement add = items.Members.GetEnumerable().OfType<IMethodElement>().First(m => m.Name == "Add");
			Assert.Equal("System.Int32", _Resolver.ResolveElementType(add.Parameters[0]).FullName);
			Assert.Contains(_Resolver.ResolveAllBaseTypes(items), t => t.FullName == "System.Collections.Generic.IEnumerable`1");

			// The Nullable reference kind with rank 0 models int?. Resolving it gives Nullable`1,
			// whose Value property is substituted to System.Int32.
			TypeReferenceExpression nullableInt = Add(_Shape, new Variable("Count", new TypeReferenceExpression(Type("int"), TypeReferenceType.Nullable, 0))).Type as TypeReferenceExpression;
			ITypeElement nullable = (ITypeElement)_Resolver.ResolveNullable(nullableInt);
			Assert.Equal("System.Nullable`1", nullable.FullName);
			IPropertyElement value = nullable.Members.GetEnumerable().OfType<IPropertyElement>().First(p => p.Name == "Value");
			Assert.Equal("System.Int32", _Resolver.ResolveElementType(value).FullName);

			Assert.Same(_Circle, _Resolver.Resolve(_Partner.Type));
			// A reference qualified with System resolves without relying on the using list.
			TypeReferenceExpression comparable = Add(_Shape, new Variable("Other", new TypeReferenceExpression("IComparable", Type("System")))).Type as TypeReferenceExpression;
			Assert.Equal("System.IComparable", _Resolver.Resolve(comparable).FullName);
			Assert.True(((ITypeElement)_Resolver.Resolve(_Items.Type)).IsActivatedGeneric);
			// For a rank-1 array reference, Resolve returns the reference itself, and the
			// variable's element type is an array type reference.
			TypeReferenceExpression circles = Add(_Shape, new Variable("Circles", new TypeReferenceExpression(Type("Circle"), TypeReferenceType.Array, 1))).Type as TypeReferenceExpression;
			Assert.Same(circles, _Resolver.Resolve(circles));
			Assert.True(((ITypeReferenceExpression)_Resolver.ResolveElementType(circles.Parent)).IsArrayType);
		}

		[Fact]
		public void Overriding_BaseMembersAndMatchingSignatures()
		{
			// A virtual or abstract declaration counts as its own base member. An override maps to
			// the member it overrides, and a member marked new has no base member.
			Assert.Same(_Draw, _Resolver.GetBaseMember(_Draw));
			Assert.Same(_Area, _Resolver.GetBaseMember(_Area));
			Assert.Same(_Draw, _Resolver.GetBaseMember(_CircleDraw));
			Assert.Null(_Resolver.GetBaseMember(_CircleMove));
			Assert.True(_Resolver.IsDeclarationOverriden(_Draw, _CircleDraw));
			// Hiding with new does not count as overriding.
			Assert.False(_Resolver.IsDeclarationOverriden(_Move, _CircleMove));
			IElementCollection shapeMembers = new IElementCollection(_Shape.Nodes);
			// Matching goes by signature, so Circle's Move(int, int) finds Move(int, int) and not
			// Move(double).
			Assert.Same(_Move, _Resolver.FindMatchingMember(shapeMembers, _CircleMove));
			Assert.Equal(new IElement[] { _Move }, _Resolver.FindMatchingMembers(shapeMembers, _CircleMove).ToArray());

			// An interface member is the base member of a class method that implements it, even
			// without the override flag.
			Method brush = Add(_IShape, new Method("Brush", Type("void")));
			Class poodle = Add(_Shapes, new Class("Poodle"));
			poodle.AddAncestor(Type("IShape"));
			poodle.AddAncestor(Type("IDisposable"));
			Method poodleBrush = Add(poodle, new Method("Brush", Type("void")));
			Assert.Same(brush, _Resolver.GetBaseMember(poodleBrush));
			Assert.True(_Resolver.IsDeclarationOverriden(brush, poodleBrush));
			// An explicit implementation whose name is qualified with IDisposable resolves to the
			// interface member System.IDisposable.Dispose.
			Method dispose = Add(poodle, new Method("Dispose", Type("void")) { NameQualifier = new ElementReferenceExpression("IDisposable") });
			Assert.Equal("System.IDisposable.Dispose", _Resolver.GetBaseMember(dispose).FullName);
		}

		[Fact]
		public void Attributes_FoundWithSuffixAndOnlyWhenAttributes()
		{
			// Attribute names are also tried with the Attribute suffix. Obsolete resolves to
			// System.ObsoleteAttribute, and My resolves to MyAttribute even though a class My
			// exists. Circle gives null because it is not an attribute type.
			Assert.Equal("System.ObsoleteAttribute", _Resolver.FindAttributeDeclaration(_Circle.AddDetailNode(new AttributeElement("Obsolete", null))).FullName);
			Assert.Equal("Shapes.MyAttribute", _Resolver.FindAttributeDeclaration(_Circle.AddDetailNode(new AttributeElement("My", null))).FullName);
			Assert.Null(_Resolver.FindAttributeDeclaration(_Circle.AddDetailNode(new AttributeElement("Circle", null))));
		}
	}
}
