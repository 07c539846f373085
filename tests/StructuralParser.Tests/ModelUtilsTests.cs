using System.Collections.Generic;
using Xunit;

namespace DevExpress.SolriNex.StructuralParser.Tests
{
  public class ModelUtilsTests
  {
    [Fact]
    public void GenericNames_MatchBySignaturePartOrPlainName()
    {
      TypeReferenceExpression list = new TypeReferenceExpression("List");
      list.AddTypeArgument(new TypeReferenceExpression("Int32"));

      Assert.Equal("List`1", LiteModelUtils.GetSignaturePart(list));
      Assert.True(LiteModelUtils.HasGenericNameSeparator("List`1"));
      Assert.False(LiteModelUtils.HasGenericNameSeparator("List"));
      Assert.True(LiteModelUtils.NamesMatch(list, "List`1", true));
      Assert.True(LiteModelUtils.NamesMatch(list, "list", false));
      Assert.False(LiteModelUtils.NamesMatch(list, "List", true, true));
      Assert.False(LiteModelUtils.NamesMatch(list, "list", true));
    }

    [Fact]
    public void ReplaceAccessOperators_TurnsCppOperatorsIntoDots()
    {
      Assert.Equal("A.B", SourceModelUtils.ReplaceAccessOperators("A::B"));
      Assert.Equal("A.B.C", SourceModelUtils.ReplaceAccessOperators("A::B->C"));
    }

    [Fact]
    public void Filters_SortAMixedMemberList()
    {
      LiteClassElement shape = new LiteClassElement("Shape");
      LiteClassElement inner = new LiteClassElement("Inner") { Visibility = MemberVisibility.Private };
      LitePropertyElement area = new LitePropertyElement("Area", null);
      LiteMemberElement count = new LiteMemberElement("Count") { IsStatic = true, Visibility = MemberVisibility.Internal };
      BaseVariable size = new BaseVariable("_size", new TypeReferenceExpression("Int32"));
      shape.AddMember(inner);
      shape.AddMember(area);
      shape.AddMember(count);
      shape.AddMember(size);
      BaseVariable local = new BaseVariable("x", new TypeReferenceExpression("Int32"));
      new MethodCall(new ElementReferenceExpression("Draw")).AddNode(local);
      IElementCollection members = (IElementCollection)shape.Members;

      Assert.Equal(new IElement[] { area }, ElementFilters.Property.Apply(members).ToArray());
      Assert.Equal(new IElement[] { inner }, ElementFilters.Type.Apply(members).ToArray());
      Assert.Empty(ElementFilters.Method.Apply(members));
      Assert.True(ElementFilters.IsTypeOrNamespace(inner));
      Assert.False(ElementFilters.IsTypeOrNamespace(area));
      Assert.True(ElementFilters.IsMember(size));
      Assert.False(ElementFilters.IsLocal(size));
      Assert.True(ElementFilters.IsLocal(local));
      Assert.False(ElementFilters.IsMember(local));
      Assert.False(ElementFilters.IsConstructor(area));

      MemberVisibilityFilter nonPublic = new MemberVisibilityFilter(new List<MemberVisibility> { MemberVisibility.Public });
      Assert.Equal(new IElement[] { inner, count, size }, ElementCollector.Filter(shape.Members, new InversionFilter(nonPublic)).ToArray());
      Assert.Equal(new IElement[] { area }, LiteModelUtils.FindMembers(shape, "AREA", false, false).ToArray());
    }

    [Fact]
    public void ResolvingCache_KeepsAStoredNull()
    {
      ResolvingCache cache = new ResolvingCache();
      ElementReferenceExpression expression = new ElementReferenceExpression("a");
      cache.AddResolvedElement(expression, null);

      Assert.True(cache.ContainsResolvedElement(expression));
      Assert.Null(cache.GetResolvedElement(expression));
      Assert.False(cache.ContainsResolvedElement(new ElementReferenceExpression("a")));
      Assert.False(cache.ContainsResolvedMethodGroup(expression));
    }
  }
}
