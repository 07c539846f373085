/*
 * Builds a Host.Body method whose parameters supply typed names, then checks the types
 * SourceTreeResolver gives to operators, operand wrappers, arrays, object creation, implicitly
 * typed locals, lambdas, queries, generic and framework calls, XML expressions and declarations
 * that refer to themselves. Resolve attaches a new element to Body and names its type, and TypeOf
 * resolves an expression that is already in the tree. The file's usings let List, Func, Enumerable
 * and Dictionary resolve to framework types. A fresh instance per test keeps nodes added to Body
 * from carrying over between tests.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	/// <summary>
	/// namespace Shapes { delegate int Transform(int value); class Vector { operator +, unary - }
	/// class Circle { public double Radius; } class Host { void Apply(Transform f); void Filter(Func&lt;int, bool&gt; f);
	/// void Body(int[] numbers, List&lt;int&gt; list, IEnumerable&lt;int&gt; sequence, Circle c, Vector v, int i,
	/// Dictionary&lt;string, List&lt;int&gt;&gt; groups) { ... } } }
	/// </summary>
	public class ExpressionsTests
	{
		readonly SourceTreeResolver _Resolver = new SourceTreeResolver();
		readonly Method _Body;

		/// <summary>
		/// Builds a type reference whose type arguments are simple names. Nested arguments have to
		/// be added separately.
		/// </summary>
		static TypeReferenceExpression T(string name, params string[] typeArguments)
		{
			TypeReferenceExpression type = new TypeReferenceExpression(name);
			foreach (string typeArgument in typeArguments)
				type.AddTypeArgument(new TypeReferenceExpression(typeArgument));
			return type;
		}
		static PrimitiveExpression Lit(object value, PrimitiveType type)
		{
			return new PrimitiveExpression(value, type);
		}
		static ElementReferenceExpression Ref(string name)
		{
			return new ElementReferenceExpression(name);
		}
		/// <summary>
		/// Sets public visibility and returns the same member, so it can be used inline.
		/// </summary>
		static M Public<M>(M member) where M : Member
		{
			member.Visibility = MemberVisibility.Public;
			return member;
		}

		public ExpressionsTests()
		{
			SourceFile file = new ProjectElement("Shapes", Path.GetTempPath()).AddFile(new SourceFile("Shapes.cs"));
			file.UsingList.Add("System.Collections.Generic", "System.Collections.Generic");
			file.UsingList.Add("System", "System");
			file.UsingList.Add("System.Linq", "System.Linq");
			LanguageElement shapes = file.AddNode(new Namespace("Shapes"));
			shapes.AddNode(Public(new DelegateDefinition("Transform", T("int"), new Param("value", T("int")))));
			LanguageElement vector = shapes.AddNode(Public(new Class("Vector")));
			// User-defined operators are modelled as static methods named op_Addition and
			// op_UnaryNegation, and v + v and -v resolve through them.
			vector.AddNode(Public(new Method("op_Addition", T("Vector"), new Param("a", T("Vector")), new Param("b", T("Vector"))) { IsStatic = true }));
			vector.AddNode(Public(new Method("op_UnaryNegation", T("Vector"), new Param("a", T("Vector"))) { IsStatic = true }));
			shapes.AddNode(Public(new Class("Circle"))).AddNode(Public(new Variable("Radius", T("double"))));
			LanguageElement host = shapes.AddNode(new Class("Host"));
			host.AddNode(new Method("Apply", T("void"), new Param("f", T("Transform"))));
			host.AddNode(new Method("Filter", T("void"), new Param("f", T("Func", "int", "bool"))));
			// Dictionary<string, List<int>> is built in two steps because T accepts only simple
			// names.
			TypeReferenceExpression groups = T("Dictionary", "string");
			groups.AddTypeArgument(T("List", "int"));
			_Body = (Method)host.AddNode(new Method("Body", T("void"), new Param("numbers", new TypeReferenceExpression(T("int"), TypeReferenceType.Array, 1)),
				new Param("list", T("List", "int")), new Param("sequence", T("IEnumerable", "int")), new Param("c", T("Circle")), new Param("v", T("Vector")), new Param("i", T("int")), new Param("groups", groups)));
		}

		/// <summary>
		/// Adds the expression (or local) to the method body and gives the full name of its type (or
		/// of a reference to the local).
		/// </summary>
		string Resolve(LanguageElement element)
		{
			_Body.AddNode(element);
			// A local Variable is not an expression, so a reference to it by name is added to Body
			// and resolved in its place.
			IElement type = _Resolver.ResolveExpression(element as IExpression ?? (IExpression)_Body.AddNode(Ref(element.Name)));
			return type == null ? null : type.FullName;
		}
		string TypeOf(IExpression expression)
		{
			return _Resolver.ResolveExpression(expression).FullName;
		}

		[Fact]
		public void Operators_PromoteNumbersConcatenateCompareOrCallUserDefinedOperators()
		{
			// Numeric operands promote to the wider type: int + long gives long, and int * double
			// gives double. Adding a string concatenates, and comparisons and && give bool.
			Assert.Equal("System.Int64", Resolve(new BinaryOperatorExpression(Lit(1, PrimitiveType.Integer), BinaryOperatorType.Add, Lit(2L, PrimitiveType.Long))));
			Assert.Equal("System.Double", Resolve(new BinaryOperatorExpression(Ref("i"), BinaryOperatorType.Multiply, Lit(1.5, PrimitiveType.Double))));
			Assert.Equal("System.String", Resolve(new BinaryOperatorExpression(Lit("n", PrimitiveType.String), BinaryOperatorType.Add, Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new RelationalOperation(Ref("i"), BinaryOperatorType.LessThan, Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new BinaryOperatorExpression(Ref("i"), BinaryOperatorType.IdentityEquality, Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new LogicalOperation(Lit(true, PrimitiveType.Bool), "&&", Lit(false, PrimitiveType.Bool))));
			Assert.Equal("Shapes.Vector", Resolve(new BinaryOperatorExpression(Ref("v"), BinaryOperatorType.Add, Ref("v"))));
			// uint + int gives long, a type that holds both ranges. Likewise ~ on a byte gives
			// int, and - on a uint gives long.
			Assert.Equal("System.Int64", Resolve(new BinaryOperatorExpression(Lit(1u, PrimitiveType.UInteger), BinaryOperatorType.Add, Ref("i"))));

			Assert.Equal("Shapes.Vector", Resolve(new UnaryOperatorExpression(UnaryOperatorType.UnaryNegation, Ref("v"))));
			Assert.Equal("System.Int32", Resolve(new UnaryOperatorExpression(UnaryOperatorType.Complement, Lit((byte)1, PrimitiveType.Byte))));
			Assert.Equal("System.Int64", Resolve(new UnaryOperatorExpression(UnaryOperatorType.UnaryNegation, Lit(1u, PrimitiveType.UInteger))));
			// Increment and decrement keep int. The null literal has no type, so Resolve gives
			// null.
			Assert.Equal("System.Int32", Resolve(new UnaryIncrement(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new UnaryDecrement(Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new LogicalInversion(Lit(true, PrimitiveType.Bool))));
			Assert.Null(Resolve(Lit(null, PrimitiveType.Null)));
		}

		[Fact]
		public void OperandWrappers_TakeTheTypeOfTheirOperandOrTarget()
		{
			// A conditional takes the common type of its branches: the double field with 0.0 gives
			// double, and int with long gives long.
			Assert.Equal("System.Double", Resolve(new ConditionalExpression(Lit(true, PrimitiveType.Bool), new ElementReferenceExpression("Radius", Ref("c")), Lit(0.0, PrimitiveType.Double))));
			Assert.Equal("System.Int64", Resolve(new ConditionalExpression(Lit(true, PrimitiveType.Bool), Ref("i"), Lit(2L, PrimitiveType.Long))));
			// An assignment takes its target's type, and casts, as, is, typeof, sizeof and default
			// give their usual result types. checked, unchecked, parentheses, ref and address-of
			// pass the operand's type through.
			Assert.Equal("System.Int32", Resolve(new AssignmentExpression(Ref("i"), Lit(2, PrimitiveType.Integer))));
			Assert.Equal("System.Int64", Resolve(new TypeCastExpression(T("long"), Ref("i"))));
			Assert.Equal("Shapes.Circle", Resolve(new ConditionalTypeCast(Ref("v"), T("Circle"))));
			Assert.Equal("System.Boolean", Resolve(new TypeCheck(Ref("v"), T("Circle"))));
			Assert.Equal("System.Type", Resolve(new TypeOfExpression(T("Circle"))));
			Assert.Equal("System.Int32", Resolve(new SizeOfExpression(T("long"))));
			Assert.Equal("Shapes.Circle", Resolve(new DefaultValueExpression(T("Circle"))));
			Assert.Equal("System.Int32", Resolve(new CheckedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new UncheckedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new ParenthesizedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new ArgumentDirectionExpression(ArgumentDirection.Ref, Ref("i"))));
			Assert.Equal("Shapes.Circle", Resolve(new AddressOfExpression(Ref("c"))));
		}

		[Fact]
		public void Arrays_TakeTheirElementTypeOrTheBestCommonTypeOfTheirInitializers()
		{
			// new int[3] is Int32[], while an untyped new[] { 1, 2L } takes the best common
			// element type, giving Int64[].
			Assert.Equal("System.Int32[]", Resolve(new ArrayCreateExpression(T("int"), null, Lit(3, PrimitiveType.Integer))));
			ArrayInitializerExpression initializer = new ArrayInitializerExpression(Lit(1, PrimitiveType.Integer), Lit(2L, PrimitiveType.Long));
			Assert.Equal("System.Int64[]", Resolve(new ArrayCreateExpression(new TypeReferenceExpression(null, TypeReferenceType.Array, 1), initializer)));
			// pair is implicitly typed from new[] { 3 }, so indexing it gives int, and indexing
			// new double[i] gives double.
			_Body.AddNode(new Variable("pair", T("var"), new ArrayCreateExpression(new TypeReferenceExpression(null, TypeReferenceType.Array, 1), new ArrayInitializerExpression(Lit(3, PrimitiveType.Integer)))) { IsImplicit = true });
			Assert.Equal("System.Int32", Resolve(new IndexerExpression(Ref("pair"), Lit(1, PrimitiveType.Integer))));
			Assert.Equal("System.Double", Resolve(new IndexerExpression(new ArrayCreateExpression(T("double"), null, Ref("i")), Ref("i"))));
			// Casts to an array type and a nullable type return the very TypeReferenceExpression
			// they were given, which Assert.Same checks.
			TypeReferenceExpression ints = new TypeReferenceExpression(T("int"), TypeReferenceType.Array, 1), nullableInt = new TypeReferenceExpression(T("int"), TypeReferenceType.Nullable, 0);
			Assert.Same(ints, _Resolver.ResolveExpression((IExpression)_Body.AddNode(new TypeCastExpression(ints, Ref("i")))));
			Assert.Same(nullableInt, _Resolver.ResolveExpression((IExpression)_Body.AddNode(new ConditionalTypeCast(Ref("i"), nullableInt))));
		}

		[Fact]
		public void ObjectCreation_GivesAnonymousTypesAndResolvesInitializedMembers()
		{
			// A creation with no type but with an initializer gives an anonymous type. Its members
			// are named X and, taken from c.Radius, Radius, and Radius is typed double.
			ObjectCreationExpression anonymous = new ObjectCreationExpression(null);
			anonymous.ObjectInitializer = new ObjectInitializerExpression(new MemberInitializerExpression("X", Lit(1, PrimitiveType.Integer)), new ElementReferenceExpression("Radius", Ref("c")));
			Resolve(anonymous);
			IElement[] members = ((ITypeElement)_Resolver.ResolveExpression(anonymous)).Members.GetEnumerable().ToArray();
			Assert.Equal(new[] { "X", "Radius" }, members.Select(member => member.Name));
			Assert.Equal("System.Double", _Resolver.ResolveElementType(members[1]).FullName);

			// A member access with an empty source inside an object initializer binds to the
			// object being created, here a Circle.
			ElementReferenceExpression inInitializer = new ElementReferenceExpression("Radius", new MemberAccessExpression());
			MemberInitializerExpression radius = new MemberInitializerExpression("Radius", inInitializer);
			ObjectCreationExpression circle = new ObjectCreationExpression(T("Circle"));
			circle.ObjectInitializer = new ObjectInitializerExpression(radius);
			Assert.Equal("Shapes.Circle", Resolve(circle));
			Assert.Equal("System.Double", TypeOf(radius));
			Assert.Equal("System.Double", TypeOf(inInitializer));
			Assert.Equal("Shapes.Circle", TypeOf(inInitializer.Source));

			// Inside a With block, an empty-source access binds to the With's target, c.
			ElementReferenceExpression inWith = new ElementReferenceExpression("Radius", new MemberAccessExpression());
			_Body.AddNode(new With(Ref("c"))).AddNode(inWith);
			Assert.Equal("System.Double", TypeOf(inWith));
			Assert.Equal("Shapes.Circle", TypeOf(inWith.Source));
		}

		[Fact]
		public void ImplicitlyTypedLocals_TakeTheTypeOfTheirValueOrOfTheElementsTheyIterate()
		{
			// var takes its value's type, or the element type of what it iterates: int[],
			// List<int>, IEnumerable<int> and double[] give int, int, int and double.
			Assert.Equal("System.Int64", Resolve(new Variable("a", T("var"), Lit(1L, PrimitiveType.Long)) { IsImplicit = true }));
			Assert.Equal("System.Int32", Resolve(new Variable("n", T("var")) { IsImplicit = true, IterationExpression = Ref("numbers") }));
			Assert.Equal("System.Int32", Resolve(new Variable("item", T("var")) { IsImplicit = true, IterationExpression = Ref("list") }));
			Assert.Equal("System.Int32", Resolve(new Variable("e", T("var")) { IsImplicit = true, IterationExpression = Ref("sequence") }));
			ArrayCreateExpression doubles = new ArrayCreateExpression(T("double"), null, Lit(2, PrimitiveType.Integer));
			Assert.Equal("System.Double", Resolve(new Variable("d", T("var")) { IsImplicit = true, IterationExpression = doubles }));
		}

		[Fact]
		public void LambdasAndAnonymousMethods_TakeTheDelegateTypeOfTheParameterTheyArePassedTo()
		{
			// Neither x nor z is declared with a type. They are typed from the delegate that the
			// argument slot expects: Transform gives x int, and Func<int, bool> gives z int.
			ElementReferenceExpression x = Ref("x");
			LambdaExpression lambda = new LambdaExpression(x, new Param("x", null));
			AnonymousMethodExpression anonymousMethod = new AnonymousMethodExpression(new Block(), new Param("y", T("int")));
			ElementReferenceExpression z = Ref("z");
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Apply", null), lambda));
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Apply", null), anonymousMethod));
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Filter", null), new LambdaExpression(z, new Param("z", null))));
			Assert.Equal("Shapes.Transform", TypeOf(lambda));
			Assert.Equal("System.Int32", TypeOf(x));
			Assert.Equal("Shapes.Transform", TypeOf(anonymousMethod));
			Assert.Equal("System.Int32", TypeOf(z));
		}

		[Fact]
		public void Query_RangeVariableTakesTheElementTypeOfItsSource()
		{
			ElementReferenceExpression x = Ref("x");
			// The range variable x over list is int, so x * 2L gives long for the whole query.
			QueryExpression query = new QueryExpression(new BinaryOperatorExpression(x, BinaryOperatorType.Multiply, Lit(2L, PrimitiveType.Long)));
			query.AddNode(new QueryIdent("x", null, Ref("list")));
			Assert.Equal("System.Int64", Resolve(query));
			Assert.Equal("System.Int32", TypeOf(x));
		}

		[Fact]
		public void FrameworkGenericAndExtensionMethods_TakeTypeArgumentsFromTheArguments()
		{
			// First on List<int> and on IEnumerable<int>, whether called in static or extension
			// form, gives int. A var that iterates list.Select(q => q * 1.5) is double, with q
			// typed int.
			Assert.Equal("System.Int32", Resolve(new MethodCallExpression(new MethodReferenceExpression("First", Ref("Enumerable")), Ref("list"))));
			Assert.Equal("System.Int32", Resolve(new MethodCallExpression(new MethodReferenceExpression("First", Ref("list")))));
			Assert.Equal("System.Int32", Resolve(new MethodCallExpression(new MethodReferenceExpression("First", Ref("sequence")))));
			ElementReferenceExpression q = Ref("q");
			LambdaExpression selector = new LambdaExpression(new BinaryOperatorExpression(q, BinaryOperatorType.Multiply, Lit(1.5, PrimitiveType.Double)), new Param("q", null));
			QueryExpression query = new QueryExpression(new MethodCallExpression(new MethodReferenceExpression("Select", Ref("list")), selector));
			Assert.Equal("System.Double", Resolve(new Variable("d", T("var")) { IsImplicit = true, IterationExpression = query }));
			Assert.Equal("System.Int32", TypeOf(q));
		}

		[Fact]
		public void ConstructedTypes_KeepTheirTypeArgumentsWhenInferredAndInTheirNestedTypes()
		{
			// Pick is generic in T and is added to Host. Called with two List<int> arguments, it
			// keeps List<int> as its type, so indexing the result gives int.
			Method pick = (Method)_Body.Parent.AddNode(new Method("Pick", T("T"), new Param("a", T("T")), new Param("b", T("T"))));
			pick.AddTypeParameter(new TypeParameter("T"));
			Assert.Equal("System.Int32", Resolve(new IndexerExpression(new MethodCallExpression(new MethodReferenceExpression("Pick", null), Ref("list"), Ref("list")), Lit(0, PrimitiveType.Integer))));
			// groups.First() keeps its type arguments, so its Key is string. Iterating Keys also
			// gives string.
			Assert.Equal("System.String", Resolve(new ElementReferenceExpression("Key", new MethodCallExpression(new MethodReferenceExpression("First", Ref("groups"))))));
			Assert.Equal("System.String", Resolve(new Variable("key", T("var")) { IsImplicit = true, IterationExpression = new ElementReferenceExpression("Keys", Ref("groups")) }));
			// groups.Values.First() gives List<int> with the type argument kept, as NameOf shows.
			MethodCallExpression firstValue = new MethodCallExpression(new MethodReferenceExpression("First", new ElementReferenceExpression("Values", Ref("groups"))));
			_Body.AddNode(firstValue);
			Assert.Equal("System.Collections.Generic.List`1<System.Int32>", CallsTests.NameOf(_Resolver, _Resolver.ResolveExpression(firstValue)));
		}

		[Fact]
		public void XmlExpressions_HaveTheTypesOfSystemXmlLinq()
		{
			// An XML literal that holds a processing instruction is an XDocument, and one without
			// it is an XElement.
			XmlExpression document = new XmlExpression();
			document.AddNode(new XmlProcessingInstruction("xml"));
			Assert.Equal("System.Xml.Linq.XElement", Resolve(new XmlExpression()));
			Assert.Equal("System.Xml.Linq.XDocument", Resolve(document));
			Assert.Equal("System.Xml.Linq.XElement", Resolve(new XmlNode("item")));
			// Child access gives IEnumerable`1, a FullName without its type argument. Iterating it
			// gives XElement, an attribute gives string, and GetXmlNamespace gives XNamespace.
			XmlElementReferenceExpression children = new XmlElementReferenceExpression("item", new XmlExpression());
			Assert.Equal("System.Collections.Generic.IEnumerable`1", Resolve(children));
			Assert.Equal("System.Xml.Linq.XElement", Resolve(new Variable("child", T("var")) { IsImplicit = true, IterationExpression = children }));
			Assert.Equal("System.String", Resolve(new XmlAttributeReferenceExpression("id", new XmlExpression())));
			Assert.Equal("System.Xml.Linq.XNamespace", Resolve(new GetXmlNamespaceOperator("ns")));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ResolutionThatComesBackToItself_EndsWithNull(bool withResolvingCache)
		{
			// The same checks run with and without a resolving cache.
			if (withResolvingCache)
				_Resolver.SetResolvingCache(new ResolvingCache());
			// var self = self + 1 and var items = new[] { 1, items } both depend on themselves,
			// and each resolves to null.
			BinaryOperatorExpression selfSum = new BinaryOperatorExpression(Ref("self"), BinaryOperatorType.Add, Lit(1, PrimitiveType.Integer));
			Assert.Null(Resolve(new Variable("self", T("var"), selfSum) { IsImplicit = true }));
			ArrayInitializerExpression withItself = new ArrayInitializerExpression(Lit(1, PrimitiveType.Integer), Ref("items"));
			Assert.Null(Resolve(new Variable("items", T("var"), new ArrayCreateExpression(new TypeReferenceExpression(null, TypeReferenceType.Array, 1), withItself)) { IsImplicit = true }));
		}
	}
}
