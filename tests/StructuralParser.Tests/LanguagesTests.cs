/*
 * Builds small in-memory projects and checks which declaration the source-tree resolver picks
 * under the rules of Basic, C++, web pages and XAML. The Basic and C++ tests install a language
 * service in the static ParserServices through ResolverFor and put a default service back in a
 * finally block. That state is shared by the whole process, so the class joins the
 * "ParserServices" collection, which turns off parallel runs. The web page and XAML tests
 * construct a resolver directly and do not touch the service. Use attaches each reference to a
 * body with a name range, so every lookup starts from a real position in the tree.
 */
using DevExpress.SolriNex.Core;
using DevExpress.Xml;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	/// <summary>
	/// The tests that set the static language service run alone.
	/// </summary>
	[CollectionDefinition("ParserServices", DisableParallelization = true)]
	public class ParserServicesCollection
	{
	}

	/// <summary>
	/// Joining the collection keeps the tests that swap the static language service from running at
	/// the same time as others in it.
	/// </summary>
	[Collection("ParserServices")]
	public class LanguagesTests
	{
		/// <summary>
		/// The optional source becomes the qualifier, so Ref("Count", Ref("CsLib")) stands for
		/// CsLib.Count.
		/// </summary>
		static ElementReferenceExpression Ref(string name, IExpression source = null)
		{
			return new ElementReferenceExpression(name, source);
		}
		/// <summary>
		/// Nested sources spell dotted type names; the innermost source is the leftmost part of the
		/// name.
		/// </summary>
		static TypeReferenceExpression TypeRef(string name, IExpression source = null)
		{
			return new TypeReferenceExpression(name, source);
		}
		/// <summary>
		/// Gives the expression a name range at columns 5 to 9 of the given line and adds it as a
		/// child of body. It returns the same typed object, so callers can pass it straight to a
		/// resolver call.
		/// </summary>
		static T Use<T>(LanguageElement body, T expression, int line) where T : LanguageElement
		{
			expression.NameRange = new TextRange(line, 5, line, 9);
			body.AddNode(expression);
			return expression;
		}
		/// <summary>
		/// Installs the service for languageID before creating the resolver. The caller must
		/// restore the default service afterwards, or later tests in the process would run under
		/// this language.
		/// </summary>
		static SourceTreeResolver ResolverFor(string languageID)
		{
			ParserServices.SetLanguageService(new LanguageService(languageID));
			return new SourceTreeResolver();
		}

		/// <summary>
		/// Lib.vb: Namespace AppLib / Module Helpers / Function Answer() As Integer. Root.vb: Module Globals / Function Answer().
		/// Cs.cs: namespace CsLib { Module Tools { int Count() } class Cs { void M() } }.
		/// My.vb: Namespace My / Module MyProject / Property Forms As MyForms / Class MyForms.
		/// Forms.vb: Namespace System.Windows.Forms / Class Form.
		/// Main.vb: Namespace App / Class Form1 Inherits System.Windows.Forms.Form / Class Base (Sub New()) /
		/// Class ItemList (Default Property Item(i As Integer) As String) / Class Widget Inherits Base
		/// (Sub New(x As Integer), Event Click, Property Items As ItemList, Sub Run(), Property Rates As Double()).
		/// </summary>
		[Fact]
		public void Basic_ModulesMyFormsEventsNewMeMyBaseAndDefaultIndexers()
		{
			// Cs.cs also sits in this Basic project, yet the lookup from inside it stays
			// case-sensitive.
			ProjectElement project = new ProjectElement("WinApp", "/tmp/winapp") { Language = LanguageService.Basic };
			// Answer lives in a module inside namespace AppLib, so here it is reached only through
			// the AppLib qualifier.
			Method answer = new Method("Answer", TypeRef("Integer")) { IsStatic = true };
			project.AddFile(new SourceFile("Lib.vb")).AddNode(new Namespace("AppLib")).AddNode(new Module("Helpers")).AddNode(answer);
			// This module sits at the file root. An unqualified "answer" from Widget.Run picks
			// this method rather than the one in AppLib.
			Method rootAnswer = (Method)project.AddFile(new SourceFile("Root.vb")).AddNode(new Module("Globals")).AddNode(new Method("Answer", TypeRef("Integer")));
			LanguageElement csLib = project.AddFile(new SourceFile("Cs.cs")).AddNode(new Namespace("CsLib"));
			// A C# module member that Basic code reaches as CsLib.Count. From C# code, the
			// lower-case "count" finds nothing.
			Method count = (Method)csLib.AddNode(new Module("Tools")).AddNode(new Method("Count", TypeRef("int")));
			Method cs = (Method)csLib.AddNode(new Class("Cs")).AddNode(new Method("M", null));
			// The My namespace, its MyProject module and its static Forms property of type MyForms
			// let My.Forms.Form1 resolve to the Form1 class itself.
			Module myProject = new Module("MyProject");
			project.AddFile(new SourceFile("My.vb")).AddNode(new Namespace("My")).AddNode(myProject);
			myProject.AddNode(new Class("MyForms"));
			myProject.AddNode(new Property("Forms", TypeRef("MyForms")) { IsStatic = true });
			// Declares System.Windows.Forms.Form in source, as three nested namespaces, so Form1's
			// qualified ancestor resolves inside the project.
			project.AddFile(new SourceFile("Forms.vb")).AddNode(new Namespace("System")).AddNode(new Namespace("Windows")).AddNode(new Namespace("Forms"))
				.AddNode(new Class("Form"));

			LanguageElement app = project.AddFile(new SourceFile("Main.vb")).AddNode(new Namespace("App"));
			Class form1 = (Class)app.AddNode(new Class("Form1"));
			// The chain reads inside out: Form's source is Forms, whose source is Windows, whose
			// source is System.
			form1.PrimaryAncestor = TypeRef("Form", TypeRef("Forms", TypeRef("Windows", TypeRef("System"))));
			Class baseClass = (Class)app.AddNode(new Class("Base"));
			Method baseNew = (Method)baseClass.AddNode(new Method("New", null) { IsConstructor = true });
			Class itemList = (Class)app.AddNode(new Class("ItemList"));
			// Item takes an Integer parameter, so it is a parameterized property of ItemList.
			itemList.AddNode(new Property("Item", TypeRef("String"), new Param("i", TypeRef("Integer"))));
			Class widget = (Class)app.AddNode(new Class("Widget"));
			widget.PrimaryAncestor = TypeRef("Base");
			// This constructor takes one Integer, so Me.New(1) must pick it and not Base's
			// parameterless New.
			Method widgetNew = (Method)widget.AddNode(new Method("New", null, new Param("x", TypeRef("Integer"))) { IsConstructor = true });
			// The Basic reference "ClickEvent" is expected to resolve to this Click event.
			Event click = (Event)widget.AddNode(new Event("Click", TypeRef("EventHandler")));
			Property items = (Property)widget.AddNode(new Property("Items", TypeRef("ItemList")));
			Method run = (Method)widget.AddNode(new Method("Run", null));
			// Rates is a rank-1 array of Double, and Rates(1) below is written as a call that must
			// still list the property.
			Property rates = (Property)widget.AddNode(new Property("Rates", new TypeReferenceExpression(TypeRef("Double"), TypeReferenceType.Array, 1)));

			try
			{
				SourceTreeResolver resolver = ResolverFor(LanguageService.Basic);
				// With a resolving cache set, every lookup below also goes through the cached
				// path.
				resolver.SetResolvingCache(new ResolvingCache());
				Assert.Same(rootAnswer, resolver.FindFirstDeclaration(Use(run, Ref("answer"), 10)));
				// "INTEGER" in capitals still maps to the framework type System.Int32, so Basic
				// type names ignore case.
				Assert.Equal("System.Int32", resolver.ResolveType(run, "INTEGER").FullName);
				Assert.Empty(resolver.FindDeclarationForExpression(Use(cs, Ref("count", Ref("CsLib")), 1)));
				Assert.Same(count, resolver.FindFirstDeclaration(Use(run, Ref("Count", Ref("CsLib")), 19)));
				Assert.Same(answer, resolver.FindFirstDeclaration(Use(run, Ref("answer", Ref("AppLib")), 11)));
				Assert.Same(form1, resolver.FindFirstDeclaration(Use(run, Ref("Form1", Ref("Forms", Ref("My"))), 12)));
				Assert.Same(click, resolver.FindFirstDeclaration(Use(run, Ref("ClickEvent"), 13)));
				// MyBase.New resolves to Base's constructor because Widget's primary ancestor is
				// Base.
				Assert.Same(baseNew, resolver.FindFirstDeclaration(Use(run, new MethodCallExpression(new MethodReferenceExpression("New", new BaseReferenceExpression { Name = "MyBase" })), 14)));
				Assert.Same(widgetNew, resolver.FindFirstDeclaration(Use(run, new MethodCallExpression(new MethodReferenceExpression("New", new ThisReferenceExpression { Name = "Me" }), new PrimitiveExpression(1, PrimitiveType.Integer)), 15)));
				Assert.Same(widget, resolver.ResolveExpression(Use(run, new ThisReferenceExpression { Name = "Me" }, 16)));
				Assert.Same(baseClass, resolver.ResolveExpression(Use(run, new BaseReferenceExpression { Name = "MyBase" }, 17)));
				// Items(0) is written as a method call, and the declarations found must include
				// the Items property. Contains allows other candidates in the result.
				Assert.Contains(items, resolver.FindDeclarationForExpression(Use(run, new MethodCallExpression(new MethodReferenceExpression("Items", null), new PrimitiveExpression(0, PrimitiveType.Integer)), 18)));
				Assert.Contains(rates, resolver.FindDeclarationForExpression(Use(run, new MethodCallExpression(new MethodReferenceExpression("Rates", null), new PrimitiveExpression(1, PrimitiveType.Integer)), 19)));
			}
			finally
			{
				// Runs even when an assertion fails, so the Basic service never leaks into other
				// tests.
				ParserServices.SetLanguageService(new LanguageService());
			}
		}

		/// <summary>
		/// lib.h: struct Point { int x; }; typedef Point PointAlias; namespace Lib { class Widget { static int count; }; int create(); }
		/// namespace Util { int helper(); }
		/// main.cpp: #include "lib.h"; using namespace Lib; using Util::helper; int main() { Point* p; const int limit;
		/// volatile int level; const volatile int both; ... }
		/// mesh.cpp: namespace Lib { int tessellate(); }. island.cpp (includes nothing): void island() { main; }
		/// shape.cpp: class Shape { void draw(int); }; void log(); void Widget::draw(int) { } void Shape::draw(double) { }
		/// void Shape::draw(int) { } void log() { }
		/// </summary>
		[Fact]
		public void CPlusPlus_IncludesUsingsTypedefsPointersQualifiersReopenedNamespacesAndFileRoots()
		{
			// Marks the project as C++; its files carry no language of their own.
			ProjectElement project = new ProjectElement("Native", "/tmp/native") { Language = LanguageService.CPlusPlus };
			SourceFile header = project.AddFile(new SourceFile("lib.h"));
			Struct point = (Struct)header.AddNode(new Struct("Point"));
			Variable x = (Variable)point.AddNode(new Variable("x", TypeRef("int")));
			// A typedef is a Variable flagged IsTypeDef. Resolving the type PointAlias yields the
			// Point struct itself.
			header.AddNode(new Variable("PointAlias", TypeRef("Point")) { IsTypeDef = true });
			LanguageElement lib = header.AddNode(new Namespace("Lib"));
			Class widget = (Class)lib.AddNode(new Class("Widget"));
			Method create = (Method)lib.AddNode(new Method("create", TypeRef("int")));
			Variable count = (Variable)widget.AddNode(new Variable("count", TypeRef("int")) { IsStatic = true });
			// helper sits in Util and becomes visible unqualified only through the using
			// declaration added to main.cpp.
			Method helper = (Method)header.AddNode(new Namespace("Util")).AddNode(new Method("helper", TypeRef("int")));

			SourceFile main = project.AddFile(new SourceFile("main.cpp"));
			// The header's declarations reach main.cpp through this include. island.cpp has no
			// include, and looking up "main" from it finds nothing.
			main.Includes.Add("lib.h");
			// using namespace Lib lets create and tessellate be found unqualified.
			main.AddNode(new UsingDeclarationStatement(new NamespaceReference(Ref("Lib"))));
			// A qualified NamespaceReference stands for the using declaration Util::helper, which
			// brings in one member.
			main.AddNode(new NamespaceReference(Ref("helper", Ref("Util"))));
			Method body = (Method)main.AddNode(new Method("main", TypeRef("int")));
			// p is a pointer to Point, and p.x is still expected to resolve to Point.x.
			Use(body, new Variable("p", new TypeReferenceExpression(TypeRef("Point"), TypeReferenceType.Pointer, 0)), 2);
			// limit is const, level is volatile and both is both. The checks below read these
			// qualifiers back from resolved types.
			Variable limit = Use(body, new Variable("limit", TypeRef("int")) { IsConst = true }, 3);
			Variable level = Use(body, new Variable("level", TypeRef("int")) { IsVolatile = true }, 4);
			Use(body, new Variable("both", TypeRef("int")) { IsConst = true, IsVolatile = true }, 5);
			// mesh.cpp reopens Lib in a file main.cpp does not include. tessellate is still found
			// both unqualified and as Lib::tessellate.
			Method tessellate = (Method)project.AddFile(new SourceFile("mesh.cpp")).AddNode(new Namespace("Lib")).AddNode(new Method("tessellate", TypeRef("int")));
			Method island = (Method)project.AddFile(new SourceFile("island.cpp")).AddNode(new Method("island", null));
			SourceFile shape = new SourceFile("shape.cpp");
			// The prototype draw(int) belongs to Shape. Three out-of-class draw bodies follow, and
			// only one of them matches it.
			MethodPrototype draw = (MethodPrototype)shape.AddNode(new Class("Shape")).AddNode(new MethodPrototype("draw", TypeRef("void"), new Param("n", TypeRef("int"))));
			MethodPrototype log = (MethodPrototype)shape.AddNode(new MethodPrototype("log", TypeRef("void")));
			// Widget::draw(int) has the right parameter but the wrong qualifier, and
			// Shape::draw(double) has the right qualifier but the wrong parameter type.
			// FindRealization must skip both and return Shape::draw(int).
			shape.AddNode(new Method("draw", TypeRef("void"), new Param("n", TypeRef("int"))) { NameQualifier = Ref("Widget") });
			shape.AddNode(new Method("draw", TypeRef("void"), new Param("n", TypeRef("double"))) { NameQualifier = Ref("Shape") });
			LanguageElement drawBody = shape.AddNode(new Method("draw", TypeRef("void"), new Param("n", TypeRef("int"))) { NameQualifier = Ref("Shape") });
			// A free log body matches the free prototype. FindPrototypes returns exactly that one
			// prototype.
			Method logBody = (Method)shape.AddNode(new Method("log", TypeRef("void")));
			project.AddFile(shape);

			try
			{
				SourceTreeResolver resolver = ResolverFor(LanguageService.CPlusPlus);
				Assert.Same(point, resolver.ResolveExpression(Use(body, TypeRef("Point"), 10)));
				Assert.Same(create, resolver.FindFirstDeclaration(Use(body, Ref("create"), 11)));
				Assert.Same(helper, resolver.FindFirstDeclaration(Use(body, Ref("helper"), 12)));
				Assert.Same(point, resolver.ResolveExpression(Use(body, TypeRef("PointAlias"), 13)));
				Assert.Same(x, resolver.FindFirstDeclaration(Use(body, Ref("x", Ref("p")), 14)));
				Assert.Same(count, resolver.FindFirstDeclaration(Use(body, Ref("count", Ref("Widget", Ref("Lib"))), 15)));
				Assert.Same(tessellate, resolver.FindFirstDeclaration(Use(body, Ref("tessellate"), 17)));
				Assert.Same(tessellate, resolver.FindFirstDeclaration(Use(body, Ref("tessellate", Ref("Lib")), 18)));
				Assert.Empty(resolver.FindDeclarationForExpression(Use(island, Ref("main"), 2)));

				// new Point resolves to a pointer type reference whose base type resolves back to
				// the Point struct.
				ITypeReferenceExpression created = Assert.IsAssignableFrom<ITypeReferenceExpression>(resolver.ResolveExpression(Use(body, new ObjectCreationExpression(TypeRef("Point")), 16)));
				Assert.Equal(TypeReferenceType.Pointer, created.TypeReferenceType);
				Assert.Same(point, resolver.ResolveExpression(created.BaseType));

				// ResolveElementType returns a LiteMemberElement that keeps const and volatile
				// separate on System.Int32.
				LiteMemberElement constType = Assert.IsAssignableFrom<LiteMemberElement>(resolver.ResolveElementType(limit));
				LiteMemberElement volatileType = Assert.IsAssignableFrom<LiteMemberElement>(resolver.ResolveElementType(level));
				Assert.Equal("System.Int32", constType.FullName);
				Assert.True(constType.IsConst && !constType.IsVolatile);
				Assert.True(volatileType.IsVolatile && !volatileType.IsConst);
				// Taking the address of both yields a pointer type that carries both qualifiers.
				LitePointerTypeReferenceExpression pointer = Assert.IsType<LitePointerTypeReferenceExpression>(resolver.ResolveExpression(Use(body, new AddressOfExpression(Ref("both")), 17)));
				Assert.True(pointer.IsConst && pointer.IsVolatile);

				Assert.Same(drawBody, resolver.FindRealization(draw));
				Assert.Same(logBody, resolver.FindRealization(log));
				Assert.Equal(new IMemberElement[] { log }, resolver.FindPrototypes(logBody));
			}
			finally
			{
				ParserServices.SetLanguageService(new LanguageService());
			}
		}

		/// <summary>
		/// Site.master: a server tag MainContent (added after the file joined the project).
		/// Default.aspx: &lt;%@ Page MasterPageFile="~/Site.master" Inherits="_Default" %&gt;, class _Default { string Title;
		/// a content tag naming MainContent; tags, and an HTML element inside a panel, using Title }.
		/// Lost.aspx: MasterPageFile="Gone.master" (no such file), class Lost { a content tag naming MainContent }.
		/// web.config imports System.Text, for a web site only.
		/// </summary>
		[Fact]
		public void WebPages_MasterPageControlsPageClassAndServerTags()
		{
			// A real temporary folder is needed because the resolver reads web.config from the
			// project's folder.
			string folder = System.IO.Directory.CreateTempSubdirectory().FullName;
			// Registers System.Text as a page namespace. The assertions at the end show it takes
			// effect only once the project is a web site.
			System.IO.File.WriteAllText(folder + "/web.config", "<configuration><system.web><pages><namespaces><add namespace=\"System.Text\"/></namespaces></pages></system.web></configuration>");
			ProjectElement project = new ProjectElement("Site", folder);
			SourceFile master = project.AddFile(new SourceFile("Site.master"));
			// A server-side tag in the master page; content tags in pages that name Site.master as
			// their master resolve to it.
			Variable mainContent = (Variable)master.AddNode(new Variable("MainContent", TypeRef("ContentPlaceHolder")) { IsAspxTag = true, IsRunAtServer = true });
			SourceFile page = project.AddFile(new SourceFile("Default.aspx"));
			PageDirective directive = (PageDirective)page.AddNode(new PageDirective());
			// "~/" makes the master page path relative to the application root.
			directive.AddAttribute("MasterPageFile", "~/Site.master");
			HtmlAttribute inherits = directive.AddAttribute("Inherits", "_Default");
			Class pageClass = (Class)page.AddNode(new Class("_Default"));
			Variable title = (Variable)pageClass.AddNode(new Variable("Title", TypeRef("string")));
			ElementReferenceExpression placeHolderId = Ref("MainContent");
			// The placeholder ID is the content tag's reference, so MainContent resolves across
			// files through MasterPageFile.
			pageClass.AddNode(new Variable("Content1", TypeRef("Content"), placeHolderId) { IsAspxTag = true, IsRunAtServer = true, NodeLink = new HtmlElement("asp:Content") });
			ElementReferenceExpression inServerTag = Ref("Title");
			ElementReferenceExpression inClientTag = Ref("Title");
			// Label1 runs at the server and sees the page class's Title. Label2 is a client tag,
			// and the same name finds nothing there.
			pageClass.AddNode(new Variable("Label1", TypeRef("Label"), inServerTag) { IsAspxTag = true, IsRunAtServer = true });
			pageClass.AddNode(new Variable("Label2", TypeRef("Label"), inClientTag) { IsAspxTag = true });
			LanguageElement panel = pageClass.AddNode(new Variable("Panel1", TypeRef("Panel")) { IsAspxTag = true, IsRunAtServer = true });
			HtmlElement div = (HtmlElement)panel.AddNode(new HtmlElement("div"));
			ElementReferenceExpression inHtml = Ref("Title");
			// The reference sits in an attribute of a plain div inside a server panel. It stays
			// unresolved until the div itself gets runat="server", and the same resolver picks
			// that up.
			div.AddAttribute("title", "Title").AddDetailNode(inHtml);
			SourceFile lost = project.AddFile(new SourceFile("Lost.aspx"));
			((PageDirective)lost.AddNode(new PageDirective())).AddAttribute("MasterPageFile", "Gone.master");
			// Lost.aspx names a master file that does not exist, so this placeholder reference
			// resolves to nothing.
			ElementReferenceExpression lostId = Ref("MainContent");
			lost.AddNode(new Class("Lost")).AddNode(new Variable("Content1", TypeRef("Content"), lostId) { IsAspxTag = true, IsRunAtServer = true, NodeLink = new HtmlElement("asp:Content") });

			SourceTreeResolver resolver = new SourceTreeResolver();
			Assert.Same(mainContent, resolver.FindFirstDeclaration(placeHolderId));
			Assert.Empty(resolver.FindDeclarationForExpression(lostId));
			// The Inherits attribute of the page directive resolves to the code class it names.
			Assert.Same(pageClass, resolver.GetDeclaration(inherits));
			Assert.Same(title, resolver.FindFirstDeclaration(inServerTag));
			Assert.Empty(resolver.FindDeclarationForExpression(inClientTag));
			Assert.Empty(resolver.FindDeclarationForExpression(inHtml));
			div.AddAttribute("runat", "server");
			Assert.Same(title, resolver.FindFirstDeclaration(inHtml));
			// StringBuilder is not found while the project is not a web site, even though
			// web.config imports System.Text.
			Assert.Null(resolver.ResolveType(title, "StringBuilder"));
			project.IsWebSite = true;
			// A new resolver, created after IsWebSite is set, applies the web.config import and
			// finds System.Text.StringBuilder.
			Assert.Equal("System.Text.StringBuilder", new SourceTreeResolver().ResolveType(title, "StringBuilder").FullName);
			System.IO.Directory.Delete(folder, true);
		}

		/// <summary>
		/// Window1.xaml: &lt;Window x:Class="App.Window1" Title="Main"&gt;. Window1.xaml.cs: namespace App { partial class Window1 }.
		/// </summary>
		[Fact]
		public void Xaml_TheXClassAttributeNamesTheCodeBehindClass()
		{
			ProjectElement project = new ProjectElement("App", "/tmp/app");
			Class window1 = (Class)project.AddFile(new SourceFile("Window1.xaml.cs")).AddNode(new Namespace("App")).AddNode(new Class("Window1"));
			HtmlElement root = (HtmlElement)project.AddFile(new SourceFile("Window1.xaml")).AddNode(new HtmlElement("Window"));
			// The x:Class value is a namespace-qualified class name, and GetDeclaration maps it to
			// the code-behind class. An ordinary attribute such as Title maps to null.
			HtmlAttribute xClass = root.AddAttribute("x:Class", "App.Window1");
			HtmlAttribute title = root.AddAttribute("Title", "Main");

			SourceTreeResolver resolver = new SourceTreeResolver();
			Assert.Same(window1, resolver.GetDeclaration(xClass));
			Assert.Null(resolver.GetDeclaration(title));
		}
	}
}
