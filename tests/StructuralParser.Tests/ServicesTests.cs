using System;
using System.IO;
using System.Linq;
using DevExpress.SolriNex.Core;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
  public class LanguageServiceTests
  {
    [Fact]
    public void BuiltInTypeNames_MapToFullNames_PerLanguage()
    {
      LanguageService service = new LanguageService();
      Assert.True(service.IsBuiltInType("int"));
      Assert.Equal("System.Int32", service.GetFullTypeName("int"));
      Assert.Equal("System.Int32", service.GetFullTypeName("Integer", "Basic"));
      Assert.Equal("System.Int32", service.GetFullTypeName("INTEGER", "Basic"));
      Assert.Equal("Foo", service.GetFullTypeName("Foo", "CSharp"));
      Assert.False(new LanguageService("Basic").IsBuiltInType("int"));
    }

    [Fact]
    public void InstanceKeywords_FollowTheLanguage()
    {
      LanguageService service = new LanguageService();
      Assert.True(service.IsClassInstanceKeyword("CSharp", "this"));
      Assert.True(service.IsClassInstanceKeyword("Basic", "me"));
      Assert.False(service.IsClassInstanceKeyword("CSharp", "Me"));
      Assert.True(service.IsBaseInstanceKeyword("CSharp", "base"));
      Assert.True(service.IsBaseInstanceKeyword("Basic", "MyBase"));
      Assert.True(service.IsBaseInstanceKeyword("C/C++", "__super"));
      Assert.False(service.IsBaseInstanceKeyword("CSharp", "MyBase"));
    }

    [Fact]
    public void GetLanguageID_ComesFromFileExtensionElseProject()
    {
      ProjectElement project = new ProjectElement("Site", null);
      project.Language = "Basic";
      LanguageElement member = new LanguageElement("M");
      project.AddFile(new SourceFile("a.cs")).AddNode(member);
      LanguageService service = new LanguageService();
      Assert.Equal("CSharp", service.GetLanguageID(member));
      Assert.Equal("Basic", service.GetLanguageID(project.AddFile(new SourceFile("b.vb"))));
      Assert.Equal("C/C++", service.GetLanguageID(project.AddFile(new SourceFile("c.h"))));
      Assert.Equal("Basic", service.GetLanguageID(project.AddFile(new SourceFile("Default.aspx"))));
      Assert.Equal("CSharp", service.GetLanguageID(new LanguageElement("Loose")));
    }
  }

  public class SourceModelServiceTests
  {
    [Fact]
    public void GetAspImportedNamespaces_ReadsWebConfig()
    {
      string folder = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        ProjectElement project = new ProjectElement("Site", folder);
        SourceModelService service = new SourceModelService();
        Assert.Empty(service.GetAspImportedNamespaces(project));
        File.WriteAllText(Path.Combine(folder, "web.config"),
          "<configuration><system.web><pages><namespaces>" +
          "<add namespace=\"System.Linq\"/><clear/><add namespace=\"My.Site\"/>" +
          "</namespaces></pages></system.web></configuration>");
        Assert.Equal(new[] { "System.Linq", "My.Site" }, service.GetAspImportedNamespaces(project).Cast<string>());
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }
  }
}
