using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	/// <summary>
	/// namespace Shapes { using System.Collections.Generic; delegate int Transform(int value);
	/// class Vector { static Vector op_Addition(Vector, Vector); static Vector op_UnaryNegation(Vector); }
	/// class Circle { public double Radius; }
	/// class Host { void Apply(Transform f); void Filter(Func&lt;int, bool&gt; f);
	///   void Body(int[] numbers, List&lt;int&gt; list, IEnumerable&lt;int&gt; sequence, Circle c, Vector v, int i) { ... } } }
	/// </summary>
	public class ExpressionsTests
	{
		readonly SourceTreeResolver _Resolver = new SourceTreeResolver();
		readonly Method _Body;

		static TypeReferenceExpression Type(string name, params string[] typeArguments)
		{
			TypeReferenceExpression type = new TypeReferenceExpression(name);
			foreach (string typeArgument in typeArguments)
				type.AddTypeArgument(new TypeReferenceExpression(typeArgument));
			return type;
		}
		static PrimitiveExpression Literal(object value, PrimitiveType type)
		{
			return new PrimitiveExpression(value, type);
		}
		static ElementReferenceExpression Ref(string name)
		{
			return new ElementReferenceExpression(name);
		}

		public ExpressionsTests()
		{
			ProjectElement project = new ProjectElement("Shapes", Path.GetTempPath());
			SourceFile file = project.AddFile(new SourceFile("Shapes.cs"));
			file.UsingList.Add("System.Collections.Generic", "System.Collections.Generic");
			file.UsingList.Add("System", "System");
			Namespace shapes = (Namespace)file.AddNode(new Namespace("Shapes"));
			shapes.AddNode(new DelegateDefinition("Transform", Type("int"), new Param("value", Type("int"))) { Visibility = MemberVisibility.Public });
			Class vector = (Class)shapes.AddNode(new Class("Vector") { Visibility = MemberVisibility.Public });
			vector.AddNode(new Method("op_Addition", Type("Vector"), new Param("a", Type("Vector")), new Param("b", Type("Vector"))) { IsStatic = true, Visibility = MemberVisibility.Public });
			vector.AddNode(new Method("op_UnaryNegation", Type("Vector"), new Param("a", Type("Vector"))) { IsStatic = true, Visibility = MemberVisibility.Public });
			Class circle = (Class)shapes.AddNode(new Class("Circle") { Visibility = MemberVisibility.Public });
			circle.AddNode(new Variable("Radius", Type("double")) { Visibility = MemberVisibility.Public });
			Class host = (Class)shapes.AddNode(new Class("Host"));
			host.AddNode(new Method("Apply", Type("void"), new Param("f", Type("Transform"))));
			host.AddNode(new Method("Filter", Type("void"), new Param("f", Type("Func", "int", "bool"))));
			TypeReferenceExpression numbers = new TypeReferenceExpression(Type("int"), TypeReferenceType.Array, 1);
			_Body = (Method)host.AddNode(new Method("Body", Type("void"), new Param("numbers", numbers), new Param("list", Type("List", "int")),
				new Param("sequence", Type("IEnumerable", "int")), new Param("c", Type("Circle")), new Param("v", Type("Vector")), new Param("i", Type("int"))));
		}

		/// <summary>
		/// Adds the expression to the method body and gives the full name of its type.
		/// </summary>
		string Resolve(Expression expression)
		{
			_Body.AddNode(expression);
			IElement type = _Resolver.ResolveExpression(expression);
			return type == null ? null : type.FullName;
		}
		string ResolveLocal(Variable local, string name)
		{
			_Body.AddNode(local);
			return Resolve(Ref(name));
		}

		[Fact]
		public void Operators_PromoteNumbersConcatenateCompareOrCallUserDefinedOperators()
		{
			Assert.Equal("System.Int64", Resolve(new BinaryOperatorExpression(Literal(1, PrimitiveType.Integer), BinaryOperatorType.Add, Literal(2L, PrimitiveType.Long))));
			Assert.Equal("System.Double", Resolve(new BinaryOperatorExpression(Ref("i"), BinaryOperatorType.Multiply, Literal(1.5, PrimitiveType.Double))));
			Assert.Equal("System.String", Resolve(new BinaryOperatorExpression(Literal("n", PrimitiveType.String), BinaryOperatorType.Add, Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new RelationalOperation(Ref("i"), BinaryOperatorType.LessThan, Literal(2, PrimitiveType.Integer))));
			Assert.Equal("System.Boolean", Resolve(new BinaryOperatorExpression(Ref("i"), BinaryOperatorType.IdentityEquality, Literal(2, PrimitiveType.Integer))));
			Assert.Equal("System.Boolean", Resolve(new LogicalOperation(Literal(true, PrimitiveType.Bool), "&&", Literal(false, PrimitiveType.Bool))));
			Assert.Equal("Shapes.Vector", Resolve(new BinaryOperatorExpression(Ref("v"), BinaryOperatorType.Add, Ref("v"))));

			Assert.Equal("Shapes.Vector", Resolve(new UnaryOperatorExpression(UnaryOperatorType.UnaryNegation, Ref("v"))));
			Assert.Equal("System.Int32", Resolve(new UnaryOperatorExpression(UnaryOperatorType.Complement, Literal((byte)1, PrimitiveType.Byte))));
			Assert.Equal("System.Int32", Resolve(new UnaryIncrement(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new UnaryDecrement(Ref("i"))));
			Assert.Equal("System.Boolean", Resolve(new LogicalInversion(Literal(true, PrimitiveType.Bool))));
		}

		[Fact]
		public void OperandWrappers_TakeTheTypeOfTheirOperandOrTarget()
		{
			Assert.Equal("System.Double", Resolve(new ConditionalExpression(Literal(true, PrimitiveType.Bool), new ElementReferenceExpression("Radius", Ref("c")), Literal(0.0, PrimitiveType.Double))));
			Assert.Equal("System.Int32", Resolve(new AssignmentExpression(Ref("i"), Literal(2, PrimitiveType.Integer))));
			Assert.Equal("System.Int64", Resolve(new TypeCastExpression(Type("long"), Ref("i"))));
			Assert.Equal("Shapes.Circle", Resolve(new ConditionalTypeCast(Ref("v"), Type("Circle"))));
			Assert.Equal("System.Boolean", Resolve(new TypeCheck(Ref("v"), Type("Circle"))));
			Assert.Equal("System.Type", Resolve(new TypeOfExpression(Type("Circle"))));
			Assert.Equal("System.Int32", Resolve(new SizeOfExpression(Type("long"))));
			Assert.Equal("Shapes.Circle", Resolve(new DefaultValueExpression(Type("Circle"))));
			Assert.Equal("System.Int32", Resolve(new CheckedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new UncheckedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new ParenthesizedExpression(Ref("i"))));
			Assert.Equal("System.Int32", Resolve(new ArgumentDirectionExpression(ArgumentDirection.Ref, Ref("i"))));
			Assert.Equal("Shapes.Circle", Resolve(new AddressOfExpression(Ref("c"))));
		}

		[Fact]
		public void Arrays_TakeTheirElementTypeOrTheBestCommonTypeOfTheirInitializers()
		{
			Assert.Equal("System.Int32[]", Resolve(new ArrayCreateExpression(Type("int"), null, Literal(3, PrimitiveType.Integer))));
			ArrayInitializerExpression initializer = new ArrayInitializerExpression(Literal(1, PrimitiveType.Integer), Literal(2L, PrimitiveType.Long));
			Assert.Equal("System.Int64[]", Resolve(new ArrayCreateExpression(new TypeReferenceExpression(null, TypeReferenceType.Array, 1), initializer)));
		}

		[Fact]
		public void ObjectCreation_GivesAnonymousTypesAndResolvesInitializedMembers()
		{
			ObjectCreationExpression anonymous = new ObjectCreationExpression(null);
			anonymous.ObjectInitializer = new ObjectInitializerExpression(new MemberInitializerExpression("X", Literal(1, PrimitiveType.Integer)), new ElementReferenceExpression("Radius", Ref("c")));
			_Body.AddNode(anonymous);
			ITypeElement type = (ITypeElement)_Resolver.ResolveExpression(anonymous);
			Assert.Equal(new[] { "X", "Radius" }, Array.ConvertAll(type.Members.GetEnumerable().ToArray(), member => member.Name));
			Assert.Equal("System.Double", _Resolver.ResolveElementType(type.Members.GetEnumerable().ToArray()[1]).FullName);

			MemberInitializerExpression radius = new MemberInitializerExpression("Radius", new MemberAccessExpression("Radius"));
			ObjectCreationExpression circle = new ObjectCreationExpression(Type("Circle"));
			circle.ObjectInitializer = new ObjectInitializerExpression(radius);
			Assert.Equal("Shapes.Circle", Resolve(circle));
			Assert.Equal("System.Double", _Resolver.ResolveExpression(radius).FullName);
			Assert.Equal("Shapes.Circle", _Resolver.ResolveExpression(radius.Value).FullName);

			MemberAccessExpression inWith = new MemberAccessExpression("Radius");
			With with = new With(Ref("c"));
			with.AddNode(inWith);
			_Body.AddNode(with);
			Assert.Equal("Shapes.Circle", _Resolver.ResolveExpression(inWith).FullName);
		}

		[Fact]
		public void ImplicitlyTypedLocals_TakeTheTypeOfTheirValueOrOfTheElementsTheyIterate()
		{
			Assert.Equal("System.Int64", ResolveLocal(new Variable("a", Type("var"), Literal(1L, PrimitiveType.Long)) { IsImplicit = true }, "a"));
			Assert.Equal("System.Int32", ResolveLocal(new Variable("n", Type("var")) { IsImplicit = true, IterationExpression = Ref("numbers") }, "n"));
			Assert.Equal("System.Int32", ResolveLocal(new Variable("item", Type("var")) { IsImplicit = true, IterationExpression = Ref("list") }, "item"));
			Assert.Equal("System.Int32", ResolveLocal(new Variable("e", Type("var")) { IsImplicit = true, IterationExpression = Ref("sequence") }, "e"));
			ArrayCreateExpression doubles = new ArrayCreateExpression(Type("double"), null, Literal(2, PrimitiveType.Integer));
			Assert.Equal("System.Double", ResolveLocal(new Variable("d", Type("var")) { IsImplicit = true, IterationExpression = doubles }, "d"));
		}

		[Fact]
		public void LambdasAndAnonymousMethods_TakeTheDelegateTypeOfTheParameterTheyArePassedTo()
		{
			ElementReferenceExpression x = Ref("x");
			LambdaExpression lambda = new LambdaExpression(x, new Param("x", null));
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Apply", null), lambda));
			Assert.Equal("Shapes.Transform", _Resolver.ResolveExpression(lambda).FullName);
			Assert.Equal("System.Int32", _Resolver.ResolveExpression(x).FullName);

			AnonymousMethodExpression anonymousMethod = new AnonymousMethodExpression(new Block(), new Param("y", Type("int")));
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Apply", null), anonymousMethod));
			Assert.Equal("Shapes.Transform", _Resolver.ResolveExpression(anonymousMethod).FullName);

			ElementReferenceExpression z = Ref("z");
			_Body.AddNode(new MethodCallExpression(new MethodReferenceExpression("Filter", null), new LambdaExpression(z, new Param("z", null))));
			Assert.Equal("System.Int32", _Resolver.ResolveExpression(z).FullName);
		}

		[Fact]
		public void Query_RangeVariableTakesTheElementTypeOfItsSource()
		{
			ElementReferenceExpression x = Ref("x");
			QueryExpression query = new QueryExpression(new BinaryOperatorExpression(x, BinaryOperatorType.Multiply, Literal(2L, PrimitiveType.Long)));
			query.AddNode(new QueryIdent("x", null, Ref("list")));
			Assert.Equal("System.Int64", Resolve(query));
			Assert.Equal("System.Int32", _Resolver.ResolveExpression(x).FullName);
		}

		[Fact]
		public void XmlExpressions_HaveTheTypesOfSystemXmlLinq()
		{
			XmlExpression element = new XmlExpression();
			XmlExpression document = new XmlExpression();
			document.AddNode(new XmlProcessingInstruction("xml"));
			Assert.Equal("System.Xml.Linq.XElement", Resolve(element));
			Assert.Equal("System.Xml.Linq.XDocument", Resolve(document));
			Assert.Equal("System.Xml.Linq.XElement", Resolve(new XmlNode("item")));
			XmlElementReferenceExpression children = new XmlElementReferenceExpression("item", new XmlExpression());
			_Body.AddNode(children);
			ITypeElement childrenType = (ITypeElement)_Resolver.ResolveExpression(children);
			Assert.Equal("System.Collections.Generic.IEnumerable`1", (childrenType.GenericTemplate ?? childrenType).FullName);
			Assert.Equal("System.String", Resolve(new XmlAttributeReferenceExpression("id", new XmlExpression())));
			Assert.Equal("System.Xml.Linq.XNamespace", Resolve(new GetXmlNamespaceOperator("ns")));
		}

		[Fact]
		public void ResolvingCache_EndsAResolutionThatComesBackToItselfWithNull()
		{
			_Resolver.SetResolvingCache(new ResolvingCache());
			BinaryOperatorExpression selfSum = new BinaryOperatorExpression(Ref("self"), BinaryOperatorType.Add, Literal(1, PrimitiveType.Integer));
			Assert.Null(ResolveLocal(new Variable("self", Type("var"), selfSum) { IsImplicit = true }, "self"));
		}
	}
}
