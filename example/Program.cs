/*
 * Builds a small in-memory source tree for a two-class hierarchy and asks a SourceTreeResolver
 * what several names, calls and expressions in it bind to, printing each answer. It then writes
 * two entries into a CacheFileSystem and reads them back. The tree is assembled top-down with
 * AddNode, and its result is cast back to the node's own type so that children can be added under
 * it. Every node is attached before the first query is made. The cache part stands on its own and
 * removes its temporary folder at the end.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

/// <summary>
/// What a caller of the library does: builds a small C# project in code, asks the resolver about
/// it, then keeps two files in a cache file system.
/// </summary>
static class Program
{
	static TypeReferenceExpression Type(string name)
	{
		return new TypeReferenceExpression(name);
	}

	/// <summary>
	/// A null element prints as "(nothing)", so a failed lookup still gives a line instead of
	/// throwing.
	/// </summary>
	static string Describe(IElement element)
	{
		return element == null ? "(nothing)" : element.FullName + " [" + element.ElementType + "]";
	}

	/// <summary>
	/// Finds the declarations that match the call's source and arguments, with the flag set to
	/// false. Only the first match is described, together with its first parameter's type, which is
	/// what tells the int and double Scale overloads apart. It assumes the first match has at least
	/// one parameter, which holds for both Scale methods here.
	/// </summary>
	static string DescribeCall(SourceTreeResolver resolver, MethodCallExpression call)
	{
		IElementCollection methods = resolver.FindMethodDeclarations(call.Source, call.Arguments, false);
		if (methods.Count == 0)
			return "(nothing)";
		Param parameter = (Param)((IWithParameters)methods[0]).Parameters[0];
		return Describe(methods[0]) + " taking " + parameter.Type.Name;
	}

	static void Main()
	{
		// namespace Shapes {
		//   class Shape { public string Name; }
		//   class Circle : Shape {
		//     double _Radius;
		//     public Circle(double radius) { }
		//     public double Radius { get; }
		//     public void Scale(int factor) { }
		//     public void Scale(double factor) { }
		//     void Grow() { double step = 1.5; Scale(2); Scale(step); Name; _Radius + step; }
		//   } }
		ProjectElement project = new ProjectElement("Shapes", Path.GetTempPath());
		SourceFile file = project.AddFile(new SourceFile("Shapes.cs"));
		Namespace shapes = (Namespace)file.AddNode(new Namespace("Shapes"));
		Class shape = (Class)shapes.AddNode(new Class("Shape"));
		shape.AddNode(new Variable("Name", Type("string")) { Visibility = MemberVisibility.Public });
		Class circle = (Class)shapes.AddNode(new Class("Circle"));
		circle.AddAncestor(Type("Shape"));
		circle.AddNode(new Variable("_Radius", Type("double")));
		// A constructor is given no return type and is flagged with IsConstructor.
		circle.AddNode(new Method("Circle", null, new Param("radius", Type("double"))) { IsConstructor = true, Visibility = MemberVisibility.Public });
		circle.AddNode(new Property("Radius", Type("double")) { Visibility = MemberVisibility.Public });
		circle.AddNode(new Method("Scale", Type("void"), new Param("factor", Type("int"))) { Visibility = MemberVisibility.Public });
		circle.AddNode(new Method("Scale", Type("void"), new Param("factor", Type("double"))) { Visibility = MemberVisibility.Public });
		Method grow = (Method)circle.AddNode(new Method("Grow", Type("void")));
		grow.AddNode(new Variable("step", Type("double"), new PrimitiveExpression(1.5, PrimitiveType.Double)) { NameRange = new TextRange(10, 12, 10, 16) });
		// An int literal argument, to be matched against the two Scale overloads.
		MethodCallExpression scaleByInt = new MethodCallExpression(new MethodReferenceExpression("Scale", null), new PrimitiveExpression(2, PrimitiveType.Integer));
		// The argument is a reference to the local step, not a literal, so choosing the overload
		// depends on resolving step's declared type, double.
		MethodCallExpression scaleByStep = new MethodCallExpression(new MethodReferenceExpression("Scale", null), new ElementReferenceExpression("step") { NameRange = new TextRange(12, 11, 12, 15) });
		ElementReferenceExpression name = new ElementReferenceExpression("Name") { NameRange = new TextRange(13, 5, 13, 9) };
		// Adds the field _Radius to the local step; both sides are declared double.
		BinaryOperatorExpression sum = new BinaryOperatorExpression(new ElementReferenceExpression("_Radius"), BinaryOperatorType.Add, new ElementReferenceExpression("step") { NameRange = new TextRange(14, 15, 14, 19) });
		grow.AddNode(scaleByInt);
		grow.AddNode(scaleByStep);
		grow.AddNode(name);
		grow.AddNode(sum);

		SourceTreeResolver resolver = new SourceTreeResolver();
		IElement sourceType;
		// Only the first element of the returned collection is shown; the source type returned
		// through the out parameter is not used.
		Console.WriteLine("Name binds to:            " + Describe(resolver.FindDeclarationForExpression(name, true, out sourceType)[0]));
		Console.WriteLine("Scale(2) calls:           " + DescribeCall(resolver, scaleByInt));
		Console.WriteLine("Scale(step) calls:        " + DescribeCall(resolver, scaleByStep));
		// Circle declares Shape as its only ancestor; each resolved base type is printed on its
		// own line.
		foreach (ITypeElement baseType in resolver.ResolveBaseTypes(circle))
			Console.WriteLine("Circle derives from:      " + Describe(baseType));
		Console.WriteLine("_Radius + step is:        " + Describe(resolver.ResolveExpression(sum)));
		// Looks up the keyword type name int from the scope of Grow.
		Console.WriteLine("int is:                   " + Describe(resolver.ResolveType(grow, "int")));

		string folder = Path.Combine(Path.GetTempPath(), "StructuralParserExample");
		Directory.CreateDirectory(folder);
		// The cache keeps its data and its index in two separate files in the same temporary
		// folder.
		CacheFileSystem cache = new CacheFileSystem(Path.Combine(folder, "cache.dat"), Path.Combine(folder, "cache.idx"));
		// Entries are keyed by the hashed form of a plain name, so a read must hash the same name
		// again to find its entry.
		cache.Write(CacheUtils.GetHashedFileName("first"), new MemoryStream(Encoding.UTF8.GetBytes("first file")));
		// The second entry is 1000 zero bytes, so only its length is printed when it is read back.
		cache.Write(CacheUtils.GetHashedFileName("second"), new MemoryStream(new byte[1000]));
		// StreamReader reads UTF-8 by default, which matches how the first entry was written.
		Console.WriteLine("Cache holds first:        " + new StreamReader(cache.Read(CacheUtils.GetHashedFileName("first"))).ReadToEnd());
		Console.WriteLine("Cache holds second:       " + cache.Read(CacheUtils.GetHashedFileName("second")).Length + " bytes");
		// The cache is closed before the folder that holds its two files is deleted.
		cache.Close();
		Directory.Delete(folder, true);
	}
}
