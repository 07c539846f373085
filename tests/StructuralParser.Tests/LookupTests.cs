using DevExpress.SolriNex.Core;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	/// <summary>
	/// file 1: using Util; using H = Util.Helper;
	///         namespace Shapes { class Shape { string Name; } class Circle : Shape { double Radius;
	///           void Grow() { use1; double step = 1; use2; { double inner; } use3; Circle c; } } }
	/// file 2: namespace Util { public class Helper { } }
	/// </summary>
	public class LookupTests
	{
		readonly ProjectElement _Project = new ProjectElement("Shapes", "/tmp");
		readonly Class _Shape = new Class("Shape");
		readonly Class _Circle = new Class("Circle");
		/// <summary>
		/// Protected, so it is visible from derived classes but is found through the base type and
		/// not in Circle itself.
		/// </summary>
		readonly Variable _Name = new Variable("Name", new TypeReferenceExpression("string")) { Visibility = MemberVisibility.Protected };
		readonly Variable _Radius = new Variable("Radius", new TypeReferenceExpression("double"));
		readonly Class _Helper = new Class("Helper") { Visibility = MemberVisibility.Public };
		readonly Method _Grow = new Method("Grow", new TypeReferenceExpression("void"));
		readonly Variable _Step;
		readonly Block _Inner = new Block();

		public LookupTests()
		{
			SourceFile file = _Project.AddFile(new SourceFile("Shapes.cs"));
			file.UsingList.Add("Util", "Util");
			file.AddNode(new NamespaceReference(new ElementReferenceExpression("Util")) { NameRange = new TextRange(1, 1, 1, 6) });
			ElementReferenceExpression aliasTarget = new ElementReferenceExpression("Helper", new ElementReferenceExpression("Util"));
			aliasTarget.NameRange = new TextRange(2, 15, 2, 21);
			file.AddNode(new NamespaceReference(new ElementReferenceExpression("H"), aliasTarget));
			Namespace shapes = (Namespace)file.AddNode(new Namespace("Shapes"));
			shapes.AddNode(_Shape).AddNode(_Name);
			shapes.AddNode(_Circle);
			// The base is given only by name, so the resolver must find Shape in the same
			// namespace.
			_Circle.AddAncestor(new TypeReferenceExpression("Shape"));
			_Circle.AddNode(_Radius);
			_Circle.AddNode(_Grow);
			_Grow.AddNode(Statement("use1", 10));
			_Step = (Variable)_Grow.AddNode(new Variable("step", new TypeReferenceExpression("double")) { NameRange = new TextRange(11, 10, 11, 14) });
			_Grow.AddNode(Statement("use2", 12));
			_Grow.AddNode(_Inner);
			_Inner.AddNode(new Variable("inner", new TypeReferenceExpression("double")) { NameRange = new TextRange(13, 1, 13, 2) });
			_Grow.AddNode(Statement("use3", 14));
			_Grow.AddNode(new Variable("c", new TypeReferenceExpression("Circle")) { NameRange = new TextRange(15, 10, 15, 11) });

			SourceFile util = _Project.AddFile(new SourceFile("Util.cs"));
			util.AddNode(new Namespace("Util")).AddNode(_Helper);
		}

		/// <summary>
		/// An empty Block with a name and a name range on its line, used only to mark a statement
		/// position.
		/// </summary>
		static LanguageElement Statement(string name, int line)
		{
			return new Block { Name = name, NameRange = new TextRange(line, 1, line, 5) };
		}

		/// <summary>
		/// A reference placed as a statement at the given line of Grow.
		/// </summary>
		ElementReferenceExpression Use(IExpression reference, int line)
		{
			// Callers pass only element references, so the cast always succeeds here.
			ElementReferenceExpression expression = (ElementReferenceExpression)reference;
			expression.NameRange = new TextRange(line, 5, line, 9);
			LanguageElement statement = line == 13 ? _Inner : _Grow;
			statement.AddNode(expression);
			return expression;
		}

		static ElementReferenceExpression Ref(string name, IExpression source = null)
		{
			return new ElementReferenceExpression(name, source);
		}

		[Fact]
		public void Locals_AreFoundOnlyAfterTheirDeclarationAndInsideTheirBlock()
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			Assert.Same(_Step, resolver.FindFirstDeclaration(Use(Ref("step"), 12)));
			Assert.Empty(resolver.FindDeclarationForExpression(Use(Ref("step"), 10)));
			Assert.Empty(resolver.FindDeclarationForExpression(Use(Ref("inner"), 14)));
			Assert.NotNull(resolver.FindFirstDeclaration(Use(Ref("inner"), 13)));
		}

		[Fact]
		public void Members_AreFoundInTheTypeItsBasesAndThroughQualifiers()
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			Assert.Same(_Radius, resolver.FindFirstDeclaration(Use(Ref("Radius"), 12)));
			// Name is protected in the base Shape and is still found from Circle.
			Assert.Same(_Name, resolver.GetDeclaration(Use(Ref("Name"), 12)));
			Assert.Same(_Radius, resolver.FindFirstDeclaration(Use(Ref("Radius", new ThisReferenceExpression()), 12)));
			IElement sourceType;
			// The out parameter reports the type searched, Circle, which is found through the
			// declared type of the local c.
			IElementCollection found = resolver.FindDeclarationForExpression(Use(Ref("Radius", Ref("c")), 16), out sourceType);
			Assert.Same(_Radius, found[0]);
			Assert.Same(_Circle, sourceType);
			_Grow.AddNode(new Variable("n", new TypeReferenceExpression(new TypeReferenceExpression("int"), TypeReferenceType.Nullable, 0)) { NameRange = new TextRange(15, 10, 15, 11) });
			Assert.Equal("HasValue", resolver.FindFirstDeclaration(Use(Ref("HasValue", Ref("n")), 16)).Name);
			Assert.Empty(resolver.FindDeclarationForExpression(Use(Ref("Unknown"), 12)));
			// A null expression gives an empty collection from FindDeclarationForExpression and
			// null from FindFirstDeclaration.
			Assert.Empty(resolver.FindDeclarationForExpression(null));
			Assert.Null(resolver.FindFirstDeclaration(null));
			// A constructor named Circle does not capture the qualifier: Circle.Radius still
			// resolves through the type.
			_Circle.AddNode(new Method("Circle", null) { IsConstructor = true });
			Assert.Same(_Radius, resolver.FindFirstDeclaration(Use(Ref("Radius", Ref("Circle")), 12)));
		}

		/// <summary>
		/// Circle { int count; void Scale(int f); void Scale(double f); Grow() { ...; var count = 5; count; c.Scale(1, 2); } };
		/// Square.cs: namespace Shapes { class Shape { } class Square : Shape { void Draw() { Name; } } }.
		/// </summary>
		[Fact]
		public void Lookups_LocalsHideMembersTheFilterFollowsTheFlagBasesUseTheirDeclaration()
		{
			_Circle.AddNode(new Variable("count", new TypeReferenceExpression("int")));
			Variable count = (Variable)_Grow.AddNode(new Variable("count", null) { IsImplicit = true, NameRange = new TextRange(16, 10, 16, 15) });
			Method[] scale = { new Method("Scale", null, new Param("f", new TypeReferenceExpression("int"))), new Method("Scale", null, new Param("f", new TypeReferenceExpression("double"))) };
			_Circle.AddNode(scale[0]);
			_Circle.AddNode(scale[1]);
			// c.Scale(1, 2) passes two arguments, yet neither overload takes two. With false
			// passed to FindDeclarationForExpression, both overloads still come back in
			// declaration order.
			MethodReferenceExpression call = new MethodReferenceExpression("Scale", Ref("c"));
			_Grow.AddNode(new MethodCallExpression(call, new PrimitiveExpression(1, PrimitiveType.Integer), new PrimitiveExpression(2, PrimitiveType.Integer)));
			call.NameRange = new TextRange(18, 5, 18, 9);
			// Square.cs declares a second, empty Shape in namespace Shapes. Name inside Square
			// still resolves to the field in Shapes.cs's Shape.
			LanguageElement square = _Project.AddFile(new SourceFile("Square.cs")).AddNode(new Namespace("Shapes"));
			square.AddNode(new Class("Shape"));
			Class squareClass = (Class)square.AddNode(new Class("Square"));
			squareClass.AddAncestor(new TypeReferenceExpression("Shape"));
			ElementReferenceExpression name = (ElementReferenceExpression)squareClass.AddNode(new Method("Draw", null)).AddNode(Ref("Name"));

			SourceTreeResolver resolver = new SourceTreeResolver();
			Assert.Same(count, resolver.FindFirstDeclaration(Use(Ref("count"), 17)));
			Assert.Equal(scale, resolver.FindDeclarationForExpression(call, false).ToArray());
			Assert.Same(_Name, resolver.FindFirstDeclaration(name));
		}

		[Fact]
		public void Types_AreFoundThroughUsingsFullNamesAliasesAndGlobal()
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			// Helper is found four ways: through the using, as Util.Helper, through the alias H,
			// and from global::Util.Helper.
			Assert.Same(_Helper, resolver.FindFirstDeclaration(Use(Ref("Helper"), 12)));
			Assert.Same(_Helper, resolver.FindFirstDeclaration(Use(Ref("Helper", Ref("Util")), 12)));
			Assert.Same(_Helper, resolver.FindFirstDeclaration(Use(Ref("H"), 12)));
			Assert.Same(_Helper, resolver.FindFirstDeclaration(Use(Ref("Helper", Ref("Util", new QualifiedAliasExpression("global"))), 12)));
			Assert.Same(_Circle, resolver.Resolve(_Grow, "Shapes.Circle")[0]);
			Assert.True(resolver.IsTypeReference(_Helper, Use(Ref("Helper"), 12)));
			// System.Threading.Tasks is not declared in the project, so Task comes from a
			// referenced framework assembly.
			ElementReferenceExpression tasks = Ref("Tasks", Ref("Threading", Ref("System")));
			Assert.Equal("System.Threading.Tasks.Task", resolver.FindFirstDeclaration(Use(Ref("Task", tasks), 12)).FullName);
			Assert.Equal("System.Nullable", resolver.FindFirstDeclaration(Use(Ref("Nullable", Ref("System")), 12)).FullName);
			MethodCallExpression fromResult = (MethodCallExpression)_Grow.AddNode(new MethodCallExpression(new MethodReferenceExpression("FromResult", Ref("Task", tasks)), Ref("step")));
			// FromResult applied to the double local step infers the generic
			// Task`1<System.Double>.
			Assert.Equal("System.Threading.Tasks.Task`1<System.Double>", CallsTests.NameOf(resolver, resolver.ResolveExpression(fromResult)));
			Assert.Equal("System.Threading.Tasks.Task", resolver.ResolveExpression(Use(Ref("CompletedTask", Ref("Task", tasks)), 12)).FullName);
			TypeReferenceExpression list = new TypeReferenceExpression("List", Ref("Generic", Ref("Collections", Ref("System"))));
			list.AddTypeArgument(new TypeReferenceExpression("int"));
			Assert.Equal("System.Collections.Generic.List`1<System.Int32>", CallsTests.NameOf(resolver, resolver.ResolveExpression((IExpression)_Grow.AddNode(new ObjectCreationExpression(list)))));
			// With ResolveAliases on, H yields its AliasDeclaration instead of the aliased class.
			resolver.Options.ResolveAliases = true;
			Assert.IsType<AliasDeclaration>(resolver.FindFirstDeclaration(Use(Ref("H"), 12)));
		}

		/// <summary>
		/// namespace Shapes { namespace Util { class Helper { } } ... class Circle { class H { } ... } }
		/// </summary>
		[Fact]
		public void Aliases_ResolveWhereDeclaredAndYieldToEnclosingTypes()
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			// Adds Shapes.Util.Helper next to the classes. H still resolves to the root
			// Util.Helper because the alias is declared at file level, outside Shapes.
			_Shape.Parent.AddNode(new Namespace("Util")).AddNode(new Class("Helper"));
			Assert.Same(_Helper, resolver.FindFirstDeclaration(Use(Ref("H"), 12)));
			Assert.Same(_Helper, resolver.ResolveType(_Grow, "H"));
			// A nested class H in Circle is nearer to Grow than the alias, so a type lookup for H
			// now returns the nested class.
			Class nested = (Class)_Circle.AddNode(new Class("H"));
			Assert.Same(nested, resolver.ResolveType(_Grow, "H"));
		}

		[Fact]
		public void Visibility_FollowsProjectsAndFriendAssemblies()
		{
			ProjectElement other = new ProjectElement("Other", "/tmp");
			Class internalType = new Class("Hidden") { Visibility = MemberVisibility.Internal };
			other.AddFile(new SourceFile("Other.cs")).AddNode(internalType);
			Namespace ns = (Namespace)other.AddFile(new SourceFile("Other2.cs")).AddNode(new Namespace("OtherNs"));
			// Namespaces and public types are visible across projects. Internal types are visible
			// only to friends, and private types are visible to no other project.
			Assert.True(SourceTreeResolver.IsVisibleFromImports(_Project, ns));
			Assert.True(SourceTreeResolver.IsVisibleFromImports(_Project, _Shape));
			Assert.True(SourceTreeResolver.IsVisibleFromImports(other, _Helper));
			Assert.False(SourceTreeResolver.IsVisibleFromImports(_Project, internalType));
			// Adding the project name "Shapes" as a friend of Other makes Other's internal type
			// visible to it.
			other.FriendAssemblies.Add("Shapes");
			Assert.True(SourceTreeResolver.IsVisibleFromImports(_Project, internalType));
			Assert.False(SourceTreeResolver.IsVisibleFromImports(_Project, ns.AddNode(new Class("Secret") { Visibility = MemberVisibility.Private })));
			// The library's InternalsVisibleTo names the tests' assembly as its friend.
			IElement sortedList = AssemblyReference.Get(typeof(SourceTreeResolver).Assembly.Location).FindElementByFullName(typeof(ReadOnlySortedList).FullName, false, true);
			// The same internal library type is hidden from the Shapes project but visible to a
			// project named like the friend assembly.
			Assert.False(SourceTreeResolver.IsVisibleFromImports(_Project, sortedList));
			Assert.True(SourceTreeResolver.IsVisibleFromImports(new ProjectElement("StructuralParser.Tests", "/tmp"), sortedList));
		}

		[Fact]
		public void Caches_GiveTheSameAnswers()
		{
			SourceTreeResolver resolver = new SourceTreeResolver();
			// With a cache and an active project set, the loop asks each question twice, so the
			// second answer comes from the cache and must be the same object.
			resolver.SetResolvingCache(new ResolvingCache());
			resolver.SetActiveProject(_Project);
			for (int i = 0; i < 2; i++)
			{
				Assert.Same(_Radius, resolver.FindFirstDeclaration(Use(Ref("Radius"), 12)));
				Assert.Same(_Helper, resolver.ResolveType(_Grow, "Helper"));
			}
			// A Shape nested in Inner is found from inside Inner, while lookups from Grow still
			// reach the namespace-level Shape. Cached answers stay tied to their scope.
			Class inner = (Class)_Circle.AddNode(new Class("Inner"));
			Class innerShape = (Class)inner.AddNode(new Class("Shape"));
			Assert.Same(innerShape, resolver.Resolve(inner, "Shape")[0]);
			Assert.Same(_Shape, resolver.Resolve(_Grow, "Shape")[0]);
		}

		[Fact]
		public void Names_JoinPartsAndPartialTypesGatherTheirDeclarations()
		{
			// GetFullName skips empty parts and turns "::" into dots, so "A", "" and "B::C" give
			// "A.B.C". A null first part is dropped.
			Assert.Equal("A.B.C", SourceTreeResolver.GetFullName("A", "", "B::C"));
			Assert.Equal("B", SourceTreeResolver.GetFullName(null, "B"));
			SourceTreeResolver resolver = new SourceTreeResolver();
			// _Helper.Parent.Parent is the Util.cs file. A second Circle in namespace Shapes there
			// is a partial part, listed after the fixture's Circle.
			LanguageElement circle = _Helper.Parent.Parent.AddNode(new Namespace("Shapes")).AddNode(new Class("Circle"));
			Assert.Equal(new object[] { _Circle, circle }, resolver.FindAllPartialDeclarations(_Circle).ToArray());
			Variable area = (Variable)circle.AddNode(new Variable("Area", new TypeReferenceExpression("double")));
			// Area, declared only in the second part, is visible both from a method of that part
			// and from Grow in the first.
			Assert.Same(area, resolver.FindFirstDeclaration((IExpression)circle.AddNode(new Method("Draw", null)).AddNode(Ref("Area"))));
			Assert.Same(area, resolver.FindFirstDeclaration(Use(Ref("Area"), 12)));
			// A type from a referenced assembly has a single declaration, itself.
			IElement money = resolver.ResolveType(_Grow, "System.Decimal");
			resolver.SetActiveProject(_Project);
			Assert.Equal(new object[] { money }, resolver.FindAllPartialDeclarations(money).ToArray());
			// A prototype attached to no file or class has no realization.
			Assert.Null(resolver.FindRealization(new MethodPrototype("Grow", null)));
		}

		[Fact]
		public void Basic_IgnoresCase()
		{
			// In C#, "RADIUS" does not match Radius.
			Assert.Empty(new SourceTreeResolver().FindDeclarationForExpression(Use(Ref("RADIUS"), 12)));
			// Switching the project to Basic makes the case-insensitive lookup of "RADIUS" find
			// Radius in the .vb file.
			_Project.Language = LanguageService.Basic;
			SourceFile vb = _Project.AddFile(new SourceFile("Circle.vb"));
			Class circle = (Class)vb.AddNode(new Class("Circle2"));
			Variable radius = (Variable)circle.AddNode(new Variable("Radius", new TypeReferenceExpression("Double")));
			Method grow = (Method)circle.AddNode(new Method("Grow", null));
			ElementReferenceExpression use = (ElementReferenceExpression)grow.AddNode(Ref("RADIUS"));
			Assert.Same(radius, new SourceTreeResolver().FindFirstDeclaration(use));
		}
	}
}
