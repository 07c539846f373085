using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One assembly file. It reads the file's metadata and gives its types and namespaces as lite
	/// elements, and serves as their assembly model.
	/// </summary>
	public class AssemblyReference : IAssemblyModel
	{
		string _FilePath;
		List<string> _Aliases = new List<string>();

		public AssemblyReference(string filePath)
		{
			_FilePath = filePath;
		}

		public static string CoreLibraryPath { get { return typeof(object).Assembly.Location; } }
		public static AssemblyReference Get(string path)
		{
			throw new NotImplementedException();
		}
		public static AssemblyReferenceCollection GetFrameworkAssemblies()
		{
			throw new NotImplementedException();
		}

		public IElement FindElementByFullName(string fullName, bool includeNamespaces, bool isCaseSensitive)
		{
			throw new NotImplementedException();
		}
		public IElement FindElementByFullName(string fullName, bool isCaseSensitive)
		{
			return FindElementByFullName(fullName, false, isCaseSensitive);
		}

		public string FilePath { get { return _FilePath; } }
		public List<string> Aliases { get { return _Aliases; } }
		public string[] FriendAssemblyNames { get { throw new NotImplementedException(); } }
	}

	public class AssemblyReferenceCollection : List<AssemblyReference>
	{
	}
}
