/*
 * Builds the shapes source tree from the class summary, then checks which method, constructor,
 * delegate and extension-method declarations SourceTreeResolver picks for calls, and what types it
 * gives calls, indexers and object creations. Each test adds its expressions under Run through
 * Call, so the resolver sees them in Drawing's body, where c is a Circle field. Some tests first
 * add more members to Circle or Drawing. xUnit builds a new instance for every test, so each test
 * starts with a fresh tree. The Basic test swaps the global language service and puts the default
 * back in finally, and the "ParserServices" collection keeps tests in that collection from running
 * in parallel.
 */
using DevExpress.SolriNex.Core;
using System.Linq;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
  /// <summary>
  /// namespace Shapes {
  ///   class Shape { public Shape(string name); public string Describe(); }
  ///   delegate double ScaledHandler(double factor);
  ///   class Circle : Shape {
  ///     public Circle(double radius) : base("circle"); public Circle() : this(1.0);
  ///     public int Scale(int f); public double Scale(double f); public double this[int i];
  ///     public ScaledHandler OnScaled; public void Apply(ScaledHandler h);
  ///   }
  ///   static class CircleExtensions { double Perimeter(this Circle c); int Describe(this Circle c); }
  ///   class Drawing { Circle c; void Run() { ...the expressions of each test... } }
  /// }
  /// </summary>
  [Collection("ParserServices")]
  public class CallsTests
  {
    /// <summary>
    /// Declarations that the assertions compare against by identity.
    /// </summary>
    Class _Circle;
    Method _ShapeCtor, _CircleCtor, _DefaultCtor, _ScaleInt, _ScaleDouble, _Describe, _Perimeter, _Run;
    DelegateDefinition _Handler;
    ConstructorInitializer _BaseCall, _ThisCall;
    /// <summary>
    /// One resolver serves every lookup in a test, including lookups on members that the test adds
    /// later.
    /// </summary>
    SourceTreeResolver _Resolver = new SourceTreeResolver();

    public CallsTests()
    {
      // The file is the root of the tree, and every later node hangs below the Shapes namespace in
      // it.
      SourceFile file = new ProjectElement("Shapes", "/tmp").AddFile(new SourceFile("Shapes.cs"));
      Namespace shapes = (Namespace)file.AddNode(new Namespace("Shapes"));
      Class shape = Add(shapes, new Class("Shape"));
      // Constructors carry a null return type with IsConstructor set, and they are named after
      // their class.
      _ShapeCtor = Add(shape, new Method("Shape", null, new Param("name", T("string"))) { IsConstructor = true });
      _Describe = Add(shape, new Method("Describe", T("string")));
      _Handler = Add(shapes, new DelegateDefinition("ScaledHandler", T("double"), new Param("factor", T("double"))));
      _Circle = Add(shapes, new Class("Circle"));
      // Circle derives from Shape, so c.Describe() can reach Shape.Describe, as the assertion on
      // the Describe call expects.
      _Circle.AddAncestor(T("Shape"));
      _CircleCtor = Add(_Circle, new Method("Circle", null, new Param("radius", T("double"))) { IsConstructor = true });
      // The base("circle") initializer of Circle(double); the Constructors test expects it to
      // resolve to Shape(string).
      _BaseCall = (ConstructorInitializer)_CircleCtor.AddNode(new ConstructorInitializer(InitializerTarget.Ancestor, new PrimitiveExpression("circle", PrimitiveType.String)));
      _DefaultCtor = Add(_Circle, new Method("Circle", null) { IsConstructor = true });
      // The this(1.0) initializer of Circle(); it resolves to Circle(double).
      _ThisCall = (ConstructorInitializer)_DefaultCtor.AddNode(new ConstructorInitializer(InitializerTarget.ThisClass, new PrimitiveExpression(1.0, PrimitiveType.Double)));
      _ScaleInt = Add(_Circle, new Method("Scale", T("int"), new Param("f", T("int"))));
      _ScaleDouble = Add(_Circle, new Method("Scale", T("double"), new Param("f", T("double"))));
      // The indexer is modelled as a property named "this" with an int parameter, and c[0] is
      // expected to be double.
      Add(_Circle, new Property("this", T("double"), new Param("i", T("int"))));
      // A delegate-typed field, so a call through OnScaled resolves to ScaledHandler.
      Add(_Circle, new Variable("OnScaled", T("ScaledHandler")));
      Add(_Circle, new Method("Apply", T("void"), new Param("h", T("ScaledHandler"))));
      Class extensions = Add(shapes, new Class("CircleExtensions") { IsStatic = true });
      _Perimeter = Add(extensions, new Method("Perimeter", T("double"), new Param("c", T("Circle"))) { IsStatic = true, IsExtensionMethod = true });
      // This extension Describe competes with the inherited instance Describe, and the test
      // expects only the instance method to be found.
      Add(extensions, new Method("Describe", T("int"), new Param("c", T("Circle"))) { IsStatic = true, IsExtensionMethod = true });
      Class drawing = Add(shapes, new Class("Drawing"));
      // The field c is the receiver of almost every call built through C().
      Add(drawing, new Variable("c", T("Circle")));
      _Run = Add(drawing, new Method("Run", T("void")));
    }

    /// <summary>
    /// Members are made public before they are attached so that Drawing can reach them. The node
    /// returned by AddNode is cast back to the caller's type.
    /// </summary>
    static T Add<T>(LanguageElement parent, T member) where T : Member
    {
      member.Visibility = MemberVisibility.Public;
      return (T)parent.AddNode(member);
    }
    static TypeReferenceExpression T(string name) { return new TypeReferenceExpression(name); }
    static PrimitiveExpression Int(int value) { return new PrimitiveExpression(value, PrimitiveType.Integer); }
    static PrimitiveExpression Double(double value) { return new PrimitiveExpression(value, PrimitiveType.Double); }
    /// <summary>
    /// Returns a new unqualified reference to the field c on every call, so each expression gets
    /// its own node.
    /// </summary>
    static ElementReferenceExpression C() { return new ElementReferenceExpression("c"); }

    /// <summary>
    /// Attaches the call under Run so the resolver has a scope for it, and returns it typed as a
    /// call.
    /// </summary>
    MethodCallExpression Call(IExpression source, params IExpression[] arguments)
    {
      return (MethodCallExpression)_Run.AddNode(new MethodCallExpression(source, arguments));
    }
    /// <summary>
    /// Builds c.name(arguments).
    /// </summary>
    MethodCallExpression Call(string name, params IExpression[] arguments)
    {
      return Call(new MethodReferenceExpression(name, C()), arguments);
    }
    /// <summary>
    /// Passes false as the third argument on every call. With filterByArguments false, every
    /// overload with a matching name comes back, whether or not it fits the arguments.
    /// </summary>
    IElementCollection Methods(MethodCallExpression call, bool filterByArguments)
    {
      return _Resolver.FindMethodDeclarations(call.Source, call.Arguments, false, filterByArguments);
    }

    [Fact]
    public void MethodsOverloadsExtensionMethodsAndDelegates()
    {
      // Overloads are chosen by argument type: an int argument picks Scale(int), and a double
      // argument picks Scale(double).
      Assert.Equal(new IElement[] { _ScaleInt }, Methods(Call("Scale", Int(2)), true));
      Assert.Equal(new IElement[] { _ScaleDouble }, Methods(Call("Scale", Double(2.0)), true));
      // No Scale overload takes two arguments. With filtering the result is empty, and without it
      // both overloads come back in declaration order.
      MethodCallExpression wrongCount = Call("Scale", Int(1), Int(2));
      Assert.Empty(Methods(wrongCount, true));
      Assert.Equal(new IElement[] { _ScaleInt, _ScaleDouble }, Methods(wrongCount, false));
      Assert.Equal(new IElement[] { _Describe }, Methods(Call("Describe"), true));
      // Perimeter is declared in CircleExtensions, yet it is found with c as the receiver, both
      // through the call and through the bare reference alone.
      Assert.Equal(new IElement[] { _Perimeter }, Methods(Call("Perimeter"), true));
      Assert.Equal(new IElement[] { _Perimeter }, _Resolver.FindDeclarationForExpression(Call("Perimeter").Source));

      IElementCollection overloads = new IElementCollection { _ScaleInt, _ScaleDouble };
      ExpressionCollection arguments = new ExpressionCollection { Double(2.0) };
      // Filtering a ready-made overload list by a double argument keeps only Scale(double). When
      // false is passed as the third argument, both entries stay.
      Assert.Equal(new IElement[] { _ScaleDouble }, _Resolver.FilterMembers(overloads, arguments));
      Assert.Equal(2, _Resolver.FilterMembers(overloads, arguments, false).Count);

      // Invoking the delegate field directly resolves to the delegate definition itself.
      MethodCallExpression throughField = Call(new ElementReferenceExpression("OnScaled", C()), Double(2.0));
      Assert.Equal(new IElement[] { _Handler }, _Resolver.FindMethodOrDelegateDeclarations(throughField.Source, throughField.Arguments));
      // An explicit OnScaled.Invoke(2.0) finds a single member named Invoke, and the call takes
      // the delegate's return type, System.Double.
      MethodCallExpression invoke = Call(new MethodReferenceExpression("Invoke", throughField.Source), Double(2.0));
      Assert.Equal("Invoke", Assert.Single(_Resolver.FindMethodOrDelegateDeclarations(invoke.Source, invoke.Arguments)).Name);
      Assert.Equal("System.Double", _Resolver.ResolveExpression(invoke).FullName);
      Assert.Single(Methods(invoke, true));
      // Two Make overloads that differ only by parameter type. The string argument "a" makes the
      // reference resolve to the string overload alone.
      Add(_Circle, new Method("Make", T("ScaledHandler"), new Param("i", T("int"))));
      Method makeFromText = Add(_Circle, new Method("Make", T("ScaledHandler"), new Param("s", T("string"))));
      Assert.Equal(new IElement[] { makeFromText }, _Resolver.FindDeclarationForExpression(Call("Make", new PrimitiveExpression("a", PrimitiveType.String)).Source));

      // An uninvoked c.Scale is a method group, and on its own it yields both overloads in
      // declaration order.
      ElementReferenceExpression group = new ElementReferenceExpression("Scale", C());
      _Run.AddNode(group);
      Assert.Equal(new IElement[] { _ScaleInt, _ScaleDouble }, _Resolver.ResolveMethodGroup(group).Children);
      // The same group passed to Apply(ScaledHandler) narrows to Scale(double), which matches the
      // delegate's double(double) signature. The expression then takes the delegate as its type.
      ElementReferenceExpression passed = new ElementReferenceExpression("Scale", C());
      Call("Apply", passed);
      Assert.Equal(new IElement[] { _ScaleDouble }, _Resolver.ResolveMethodGroup(passed).Children);
      Assert.Same(_Handler, _Resolver.ResolveExpression(passed));
    }

    [Fact]
    public void BetterOverloadComesFirst()
    {
      // Widen(7) fits both overloads. The long overload is listed first and gives the call its
      // type, System.Int64, so the result is ordered best match first.
      Method widenDouble = Add(_Circle, new Method("Widen", T("double"), new Param("v", T("double"))));
      Method widenLong = Add(_Circle, new Method("Widen", T("long"), new Param("v", T("long"))));
      // With a Circle argument, Take(Shape) ranks ahead of Take(object).
      Add(_Circle, new Method("Take", T("void"), new Param("o", T("object"))));
      Method takeShape = Add(_Circle, new Method("Take", T("void"), new Param("s", T("Shape"))));
      // With two string arguments, the fixed Join(string, string) ranks ahead of the params
      // string[] form. Only the first entry is checked.
      Add(_Circle, new Method("Join", T("void"), new Param("parts", new TypeReferenceExpression(T("string"), TypeReferenceType.Array, 1)) { Direction = ArgumentDirection.ParamArray }));
      Method join = Add(_Circle, new Method("Join", T("void"), new Param("a", T("string")), new Param("b", T("string"))));
      PrimitiveExpression text = new PrimitiveExpression("a", PrimitiveType.String);
      MethodCallExpression widen = Call("Widen", Int(7));
      Assert.Equal(new IElement[] { widenLong, widenDouble }, Methods(widen, true));
      Assert.Equal("System.Int64", _Resolver.ResolveExpression(widen).FullName);
      Assert.Same(takeShape, Methods(Call("Take", C()), true)[0]);
      Assert.Same(join, Methods(Call("Join", text, text), true)[0]);
    }

    /// <summary>
    /// Class Account: Sub New(owner As String), Sub New(). Class SavingsAccount Inherits Account: Sub New(rate As Double).
    /// </summary>
    [Fact]
    public void Basic_MeNewCallsOwnConstructorsOnly()
    {
      // The language service is global state, so the finally block restores the default one even
      // when an assertion fails.
      ParserServices.SetLanguageService(new LanguageService(LanguageService.Basic));
      try
      {
        // A separate Basic project, so Me, MyBase and New are read with Basic rules.
        LanguageElement bank = new ProjectElement("Bank", "/tmp") { Language = LanguageService.Basic }.AddFile(new SourceFile("Bank.vb")).AddNode(new Namespace("Bank"));
        Class account = Add(bank, new Class("Account"));
        Method ownerConstructor = Add(account, new Method("New", null, new Param("owner", T("String"))) { IsConstructor = true });
        Add(account, new Method("New", null) { IsConstructor = true });
        Class savings = Add(bank, new Class("SavingsAccount"));
        // Here the base class is set through PrimaryAncestor.
        savings.PrimaryAncestor = T("Account");
        Add(savings, new Method("New", null, new Param("rate", T("Double"))) { IsConstructor = true });
        // A method with a null return type, like a Sub, that hosts the New calls.
        Method run = Add(savings, new Method("Run", null));
        SourceTreeResolver resolver = new SourceTreeResolver();
        // Builds a New call on the given receiver inside Run and filters the candidates by the
        // arguments.
        IElementCollection New(IExpression me, params IExpression[] arguments)
        {
          MethodCallExpression call = (MethodCallExpression)run.AddNode(new MethodCallExpression(new MethodReferenceExpression("New", me), arguments));
          return resolver.FindMethodDeclarations(call.Source, call.Arguments, false, true);
        }
        PrimitiveExpression branch = new PrimitiveExpression("branch", PrimitiveType.String);
        // SavingsAccount declares only New(rate As Double), so Me.New("branch") finds nothing,
        // because Account's constructors are not searched. MyBase.New("branch") finds Account's
        // New(owner As String).
        Assert.Empty(New(new ThisReferenceExpression { Name = "Me" }, branch));
        Assert.Equal(new IElement[] { ownerConstructor }, New(new BaseReferenceExpression { Name = "MyBase" }, branch));
      }
      finally
      {
        ParserServices.SetLanguageService(new LanguageService());
      }
    }

    [Fact]
    public void GenericMethodsCalledWithoutTypeArguments_TakeThemFromTheArguments()
    {
      // Pick(a, b) is generic in T and is called without type arguments. Two int arguments make T
      // Int32, and Int32 becomes the call's type.
      Method pick = Add(_Circle, new Method("Pick", T("T"), new Param("a", T("T")), new Param("b", T("T"))));
      pick.AddTypeParameter(new TypeParameter("T"));
      // Last(T[]) given new Circle[2] infers T as Circle, so the call resolves to the Circle class
      // element itself.
      Method last = Add(_Circle, new Method("Last", T("T"), new Param("items", new TypeReferenceExpression(T("T"), TypeReferenceType.Array, 1))));
      last.AddTypeParameter(new TypeParameter("T"));
      Assert.Equal("System.Int32", _Resolver.ResolveExpression(Call("Pick", Int(2), Int(3))).FullName);
      Assert.Same(_Circle, _Resolver.ResolveExpression(Call("Last", new ArrayCreateExpression(T("Circle"), null, Int(2)))));
    }

    /// <summary>
    /// The type's full name, with its type arguments' for a constructed type.
    /// </summary>
    internal static string NameOf(ISourceTreeResolver resolver, IElement type)
    {
      // Only a LiteTypeElement that has type arguments is treated as constructed. Any other type
      // gives its FullName, and null gives null.
      LiteTypeElement constructed = type as LiteTypeElement;
      if (constructed == null || constructed.TypeArguments == null)
        return type == null ? null : type.FullName;
      // Each type argument is resolved and named recursively, so nested arguments keep their own
      // brackets. For example, List`1 over int gives
      // "System.Collections.Generic.List`1<System.Int32>".
      return type.FullName + "<" + string.Join(", ", Enumerable.Range(0, constructed.TypeArguments.Count).Select(i => NameOf(resolver, resolver.ResolveExpression(constructed.TypeArguments[i])))) + ">";
    }

    /// <summary>
    /// using System; using System.Linq; in Drawing: string Glue(string[] parts); void Body(int[] slots, string[] words, string label).
    /// </summary>
    [Fact]
    public void ArraysAsArguments_MatchArraysOfTheSameElementTypeSystemArrayAndItsCollectionInterfaces()
    {
      ((SourceFile)_Run.FirstFile).UsingList.Add("System", "System");
      ((SourceFile)_Run.FirstFile).UsingList.Add("System.Linq", "System.Linq");
      // Glue and Body are added to Drawing, Run's parent. Body's parameters supply typed names for
      // the calls built inside it.
      Method glue = Add(_Run.Parent, new Method("Glue", T("string"), new Param("parts", new TypeReferenceExpression(T("string"), TypeReferenceType.Array, 1))));
      Method body = Add(_Run.Parent, new Method("Body", T("void"), new Param("slots", new TypeReferenceExpression(T("int"), TypeReferenceType.Array, 1)),
        new Param("words", new TypeReferenceExpression(T("string"), TypeReferenceType.Array, 1)), new Param("label", T("string"))));
      // Attaches each call under Body, so slots, words and label resolve as Body's parameters.
      MethodCallExpression In(string name, IExpression source, params IExpression[] arguments)
      {
        return (MethodCallExpression)body.AddNode(new MethodCallExpression(new MethodReferenceExpression(name, source), arguments));
      }
      string TypeOf(IExpression expression) { return NameOf(_Resolver, _Resolver.ResolveExpression(expression)); }
      ElementReferenceExpression Ref(string name) { return new ElementReferenceExpression(name); }

      // String.Concat(words) has a single match, and that match's first parameter is a params
      // array, so string[] is passed as the array itself.
      MethodCallExpression concat = In("Concat", Ref("String"), Ref("words"));
      IParameterElement values = (IParameterElement)((IWithParameters)Assert.Single(Methods(concat, true))).Parameters[0];
      Assert.Equal(ArgumentDirection.ParamArray, values.Direction);
      Assert.Equal("System.String", TypeOf(concat));
      // label.Split(',') returns string[], which as a nested argument selects Glue(string[]).
      MethodCallExpression glued = In("Glue", null, In("Split", Ref("label"), new PrimitiveExpression(',', PrimitiveType.Char)));
      Assert.Equal(new IElement[] { glue }, Methods(glued, true));
      Assert.Equal("System.String", TypeOf(glued));
      // Array.Clear(slots) matches because an int[] argument fits a System.Array parameter.
      MethodCallExpression clear = In("Clear", Ref("Array"), Ref("slots"));
      Assert.Equal("System.Array", ((IParameterElement)((IWithParameters)Assert.Single(Methods(clear, true))).Parameters[0]).Type.FullSignature);
      Assert.Equal("System.Void", TypeOf(clear));

      // int[] is accepted as IEnumerable<int>, so Enumerable.Sum gives Int32, and Array.AsReadOnly
      // infers T as int.
      Assert.Equal("System.Int32", TypeOf(In("Sum", Ref("Enumerable"), Ref("slots"))));
      Assert.Equal("System.Collections.ObjectModel.ReadOnlyCollection`1<System.Int32>", TypeOf(In("AsReadOnly", Ref("Array"), Ref("slots"))));
      ElementReferenceExpression q = Ref("q"), s = Ref("s");
      // slots.Select(q => q * 2.0) is an extension call whose lambda returns double, so the result
      // is IEnumerable<double>.
      Assert.Equal("System.Collections.Generic.IEnumerable`1<System.Double>", TypeOf(In("Select", Ref("slots"), new LambdaExpression(new BinaryOperatorExpression(q, BinaryOperatorType.Multiply, Double(2.0)), new Param("q", null)))));
      // A query that wraps slots.Where(s => s > 0) keeps the element type, giving
      // IEnumerable<int>.
      QueryExpression query = new QueryExpression(new MethodCallExpression(new MethodReferenceExpression("Where", Ref("slots")), new LambdaExpression(new RelationalOperation(s, BinaryOperatorType.GreaterThan, Int(0)), new Param("s", null))));
      body.AddNode(query);
      Assert.Equal("System.Collections.Generic.IEnumerable`1<System.Int32>", TypeOf(query));
    }

    /// <summary>
    /// using System; using System.Linq; using System.Collections.Generic; using System.Threading.Tasks;
    /// in Drawing: int Total(List&lt;int&gt; xs); double Total(List&lt;double&gt; xs);
    /// void Sums(List&lt;int&gt; numbers, string label) { var rates = new List&lt;double&gt;(); ... }.
    /// </summary>
    [Fact]
    public void Overloads_AreToldApartByTypeArgumentsAndByWhatALambdaReturns()
    {
      foreach (string imported in new[] { "System", "System.Linq", "System.Collections.Generic", "System.Threading.Tasks" })
        ((SourceFile)_Run.FirstFile).UsingList.Add(imported, imported);
      // Builds a List reference with one type argument.
      TypeReferenceExpression List(string typeArgument) { TypeReferenceExpression list = T("List"); list.AddTypeArgument(T(typeArgument)); return list; }
      // The two Total overloads differ only in the type argument of their List parameter.
      Add(_Run.Parent, new Method("Total", T("int"), new Param("xs", List("int"))));
      Add(_Run.Parent, new Method("Total", T("double"), new Param("xs", List("double"))));
      Method sums = Add(_Run.Parent, new Method("Sums", T("void"), new Param("numbers", List("int")), new Param("label", T("string"))));
      // rates is implicitly typed from new List<double>(), so its type comes from the initializer.
      sums.AddNode(new Variable("rates", T("var"), new ObjectCreationExpression(List("double"))) { IsImplicit = true });
      ElementReferenceExpression Ref(string name) { return new ElementReferenceExpression(name); }
      // Adds the call under Sums and names its type, type arguments included.
      string TypeOf(string name, IExpression source, params IExpression[] arguments)
      {
        return NameOf(_Resolver, _Resolver.ResolveExpression((IExpression)sums.AddNode(new MethodCallExpression(new MethodReferenceExpression(name, source), arguments))));
      }
      LambdaExpression Lambda(LanguageElement body, params Param[] parameters) { return new LambdaExpression(body, parameters); }

      // On a List<double>, Sum and Max pick their double overloads, both in extension form and as
      // a static call on Enumerable.
      Assert.Equal("System.Double", TypeOf("Sum", Ref("rates")));
      Assert.Equal("System.Double", TypeOf("Sum", Ref("Enumerable"), Ref("rates")));
      Assert.Equal("System.Double", TypeOf("Max", Ref("rates")));
      // Total(rates) picks the List<double> overload and gives double, while Total(numbers) gives
      // int.
      Assert.Equal("System.Double", TypeOf("Total", null, Ref("rates")));
      Assert.Equal("System.Int32", TypeOf("Total", null, Ref("numbers")));

      // numbers.Sum(n => n * 2.0) picks the selector overload whose lambda returns double. A
      // decimal literal makes Average return Decimal instead.
      Assert.Equal("System.Double", TypeOf("Sum", Ref("numbers"), Lambda(new BinaryOperatorExpression(Ref("n"), BinaryOperatorType.Multiply, Double(2.0)), new Param("n", null))));
      Assert.Equal("System.Decimal", TypeOf("Average", Ref("numbers"), Lambda(new BinaryOperatorExpression(Ref("n"), BinaryOperatorType.Multiply, new PrimitiveExpression(1.5m, PrimitiveType.Decimal)), new Param("n", null))));
      // Task.Run with an empty block gives Task, while a lambda returning label gives
      // Task<string>.
      Assert.Equal("System.Threading.Tasks.Task", TypeOf("Run", Ref("Task"), Lambda(new Block())));
      Assert.Equal("System.Threading.Tasks.Task`1<System.String>", TypeOf("Run", Ref("Task"), Lambda(Ref("label"))));
    }

    [Fact]
    public void Constructors()
    {
      // new Circle(2.0) finds Circle(double).
      ObjectCreationExpression creation = (ObjectCreationExpression)_Run.AddNode(new ObjectCreationExpression(T("Circle"), Double(2.0)));
      Assert.Equal(new IElement[] { _CircleCtor }, _Resolver.FindConstructors(creation, creation.Args));
      // The base initializer finds Shape's constructor, and the this initializer finds
      // Circle(double).
      Assert.Equal(new IElement[] { _ShapeCtor }, _Resolver.FindConstructors(_BaseCall, _BaseCall.Args));
      Assert.Equal(new IElement[] { _CircleCtor }, _Resolver.FindConstructors(_ThisCall, _ThisCall.Args));
      // Passing the class element with no arguments finds the parameterless constructor.
      Assert.Equal(new IElement[] { _DefaultCtor }, _Resolver.FindConstructors(_Circle, new ExpressionCollection()));
      // A bare Circle reference with the argument 3 still finds Circle(double), which is the only
      // one-argument Circle constructor.
      MethodReferenceExpression reference = (MethodReferenceExpression)_Run.AddNode(new MethodReferenceExpression("Circle", null));
      Assert.Equal(new IElement[] { _CircleCtor }, _Resolver.FindConstructors(reference, new ExpressionCollection { Int(3) }));
    }

    [Fact]
    public void TypesOfCallsAndIndexers()
    {
      // ResolveType from Run's scope returns the same double element that the call, delegate and
      // indexer resolutions return, which Assert.Same checks by identity.
      IElement doubleType = _Resolver.ResolveType(_Run, "double");
      Assert.Equal("System.Int32", _Resolver.ResolveExpression(Call("Scale", Int(2))).FullName);
      Assert.Same(doubleType, _Resolver.ResolveExpression(Call("Scale", Double(2.0))));
      Assert.Same(doubleType, _Resolver.ResolveExpression(Call(new ElementReferenceExpression("OnScaled", C()), Double(2.0))));
      // c[0] takes the type of the "this" property, double.
      Assert.Same(doubleType, _Resolver.ResolveExpression(_Run.AddNode(new IndexerExpression(C(), Int(0))) as IExpression));
      Assert.Same(_Circle, _Resolver.ResolveExpression(_Run.AddNode(new ObjectCreationExpression(T("Circle"), Double(2.0))) as IExpression));
      // The reference c.Describe alone resolves to the method's return type, and Run, which is
      // void, gives System.Void.
      Assert.Equal("System.String", _Resolver.ResolveExpression(Call("Describe").Source).FullName);
      Assert.Equal("System.Void", _Resolver.ResolveExpression(Call(new MethodReferenceExpression("Run", null)).Source).FullName);
    }
  }
}
