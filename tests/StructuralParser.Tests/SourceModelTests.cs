using System.Collections.Specialized;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	public class SourceModelTests
	{
		[Fact]
		public void Project_FindsDeclarationsOfItsFilesAndMergesImports()
		{
			ProjectElement project = new ProjectElement("Shapes", "/tmp");
			SourceFile first = project.AddFile(new SourceFile("A.cs"));
			Class top = (Class)first.AddNode(new Class("Top"));
			Class nested = (Class)top.AddNode(new Class("Nested"));
			Namespace ns = (Namespace)project.AddFile(new SourceFile("B.cs")).AddNode(new Namespace("Util"));
			Class helper = (Class)ns.AddNode(new Class("Helper"));
			Assert.Same(top, project.FindElementByFullName("Top"));
			Assert.Same(nested, project.FindElementByFullName("Top.Nested"));
			Assert.Same(helper, project.FindElementByFullName("Util.Helper"));
			Assert.Same(ns, project.FindElementByFullName("Util"));
			Assert.Null(project.FindElementByFullName("util.helper"));

			first.UsingList.Add("System", "System");
			project.ImportedNamespaces.Add("Util");
			project.ImportedNamespaces.Add("System");
			Assert.Equal(new[] { "System", "Util" }, Strings(project.GetFileImportedNamespaces(first)));

			project.Language = "Basic";
			Assert.Same(helper, project.FindElementByFullName("util.helper"));
		}

		[Fact]
		public void Tree_NavigatesThroughItsParents()
		{
			SourceFile file = new SourceFile("A.cs");
			Namespace ns = (Namespace)file.AddNode(new Namespace("Shapes"));
			Class shape = (Class)ns.AddNode(new Class("Shape"));
			Method draw = (Method)shape.AddNode(new Method("Draw", null));
			ElementReferenceExpression reference = (ElementReferenceExpression)draw.AddNode(new ElementReferenceExpression("x"));
			Assert.Same(shape, reference.GetParent(LanguageElementType.Class));
			Assert.Same(ns, reference.GetParent(LanguageElementType.Namespace));
			Assert.Null(reference.GetParent(LanguageElementType.Interface));
			Assert.True(reference.IsParentedBy(file));
			Assert.False(shape.IsParentedBy(draw));
			Assert.Equal("Shapes.Shape", shape.FullName);
			Assert.Same(file, reference.FirstFile);
			Assert.Same(draw, reference.ParentMethod);
		}

		static string[] Strings(StringCollection strings)
		{
			string[] result = new string[strings.Count];
			strings.CopyTo(result, 0);
			return result;
		}
	}
}
