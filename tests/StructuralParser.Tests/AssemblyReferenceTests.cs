using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: InternalsVisibleTo("StructuralParser.Friend")]
[assembly: InternalsVisibleTo("StructuralParser.SignedFriend, PublicKey=00240000048000009400000006020000002400005253413100040000010001004b86c4cb78549b34bab61a3b1800e23bfeb5b3ec390074041536a7e3cbd97f5f04cf0f857155a8928eaa29ebfd11cfbbad3ba70efea7bda3226c6a8d370a4cd303f714486b6ebc225985a638471e6ef571cc92a4613c00b8fa65d61ccee0cbe5f36330c9a01f4183559f1bef24cc2917c6d913e3a541333a1d05d9bed22b38cb")]

namespace DevExpress.SolriNex.StructuralParser.Tests
{
	public class AssemblyReferenceTests
	{
		static AssemblyReference Core { get { return AssemblyReference.Get(AssemblyReference.CoreLibraryPath); } }

		static IMethodElement FindMethod(ITypeElement type, string name, int parameterCount)
		{
			return type.Members.GetEnumerable().OfType<IMethodElement>().First(m => m.Name == name && m.Parameters.Count == parameterCount);
		}

		[Fact]
		public void CoreTypes_ComeWithAncestorsAndMembers()
		{
			ITypeElement stringType = (ITypeElement)Core.FindElementByFullName("System.String", false, true);
			Assert.Equal(LanguageElementType.Class, stringType.ElementType);
			Assert.True(stringType.InReferencedAssembly);
			Assert.Equal("System.Object", stringType.PrimaryAncestor.FullSignature);
			IMethodElement substring = FindMethod(stringType, "Substring", 1);
			Assert.Equal("System.String", substring.Type.FullSignature);
			Assert.Equal("System.Int32", ((IParameterElement)substring.Parameters[0]).Type.FullSignature);
			Assert.True(FindMethod(stringType, "String", 1).IsConstructor);
			IParameterElement joined = (IParameterElement)stringType.Members.GetEnumerable().OfType<IMethodElement>()
				.First(m => m.Name == "Join" && m.Parameters.Count == 2 && ((IParameterElement)m.Parameters[1]).Type.FullSignature == "System.String[]").Parameters[1];
			Assert.Equal(ArgumentDirection.ParamArray, joined.Direction);
			Assert.Equal(LanguageElementType.Struct, Core.FindElementByFullName("System.Int32", true).ElementType);
			Assert.Equal(LanguageElementType.Interface, Core.FindElementByFullName("System.IComparable", true).ElementType);
			Assert.Equal(LanguageElementType.Enum, Core.FindElementByFullName("System.Environment.SpecialFolder", true).ElementType);
			Assert.NotNull(Core.FindElementByFullName("System.ObsoleteAttribute", true));

			AssemblyReferenceCollection framework = AssemblyReference.GetFrameworkAssemblies();
			Assert.Same(Core, framework[0]);
			Assert.Null(Core.FindElementByFullName("System.Xml.Linq.XElement", true));
			Assert.Contains(framework, a => a.FindElementByFullName("System.Xml.Linq.XElement", true) != null);
		}

		[Fact]
		public void GenericType_HasTypeParameterNestedTypeAndGenericReferences()
		{
			ITypeElement list = (ITypeElement)Core.FindElementByFullName("System.Collections.Generic.List`1", true);
			Assert.Equal("List", list.Name);
			Assert.Equal("T", list.TypeParameters[0].Name);
			ITypeElement enumerator = list.Members.GetEnumerable().OfType<ITypeElement>().Single(t => t.Name == "Enumerator");
			Assert.Equal("System.Collections.Generic.List`1.Enumerator", enumerator.FullName);
			Assert.Same(enumerator, Core.FindElementByFullName("System.Collections.Generic.List`1.Enumerator", true));
			ITypeReferenceExpression enumerable = Enumerable.Range(0, list.SecondaryAncestors.Count).Select(i => list.SecondaryAncestors[i])
				.Single(a => a.FullSignature == "System.Collections.Generic.IEnumerable`1");
			Assert.Equal("T", enumerable.TypeArguments[0].Name);
			Assert.Equal("T", ((IParameterElement)FindMethod(list, "Add", 1).Parameters[0]).Type.Name);
			Assert.Same(list, FindMethod(list, "Add", 1).Type.Parent.Parent);
		}

		[Fact]
		public void Lookup_FindsNamespacesOnlyWhenAskedAndIgnoresCaseWhenAsked()
		{
			INamespaceElement system = Core.FindElementByFullName("System", true, true) as INamespaceElement;
			Assert.NotNull(system);
			Assert.Null(Core.FindElementByFullName("System", false, true));
			Assert.Equal("System.Collections", Core.FindElementByFullName("System.Collections", true, true).FullName);
			IElement stringType = Core.FindElementByFullName("system.string", false, false);
			Assert.Same(Core.FindElementByFullName("System.String", false, true), stringType);
			Assert.Null(Core.FindElementByFullName("system.string", false, true));
			Assert.Contains(stringType, system.Children.GetEnumerable());
		}

		[Fact]
		public void FriendAssemblyNames_ComeFromInternalsVisibleToWithoutPublicKey()
		{
			Assert.Equal("System.Private.CoreLib", Core.AssemblyName);
			AssemblyReference tests = AssemblyReference.Get(typeof(AssemblyReferenceTests).Assembly.Location);
			Assert.Equal(new[] { "StructuralParser.Friend", "StructuralParser.SignedFriend" }, tests.FriendAssemblyNames.OrderBy(n => n));
		}
	}
}
