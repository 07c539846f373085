using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A project: its source files (child nodes), its assembly references, its imports, its
	/// language and its folder.
	/// </summary>
	public class ProjectElement : LanguageElement, IProjectElement
	{
		string _AssemblyName;
		string _Folder;
		string _Language;
		bool _IsWebSite;
		List<string> _FriendAssemblyNames = new List<string>();
		StringCollection _ImportedNamespaces = new StringCollection();
		ProjectSourceModelCache _SourceModel = new ProjectSourceModelCache();

		public ProjectElement(string assemblyName, string folder)
			: base(assemblyName)
		{
			_AssemblyName = assemblyName;
			_Folder = folder;
		}

		public SourceFile AddFile(SourceFile file)
		{
			AddNode(file);
			return file;
		}

		public string GetFullPath(string fileName)
		{
			if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(_Folder))
				return fileName;
			return Path.GetFullPath(Path.Combine(_Folder, fileName.Replace('\\', Path.DirectorySeparatorChar)));
		}

		public bool IsCaseSensitive(IElement element)
		{
			throw new NotImplementedException();
		}
		public StringCollection GetFileImportedNamespaces(ISourceFile file)
		{
			throw new NotImplementedException();
		}
		public IElement FindElementByFullName(string fullName)
		{
			throw new NotImplementedException();
		}
		public IElement FindElementInsideParentNamespace(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		public IElement FindElementInsideIncludes(string fileName, string name)
		{
			throw new NotImplementedException();
		}
		public IElementCollection GetModuleMembers(string name)
		{
			throw new NotImplementedException();
		}
		public AssemblyReference FindAssemblyByAlias(string alias)
		{
			throw new NotImplementedException();
		}
		public bool IsBuiltInType(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		public string GetFullTypeName(IElement start, string name)
		{
			throw new NotImplementedException();
		}
		public ISourceFileCollection GetAllFiles()
		{
			FileCollection files = new FileCollection();
			foreach (IElement node in Nodes)
				if (node is ISourceFile)
					files.Add((ISourceFile)node);
			return files;
		}
		public ISourceFile FindDiskFile(ISourceFile file)
		{
			throw new NotImplementedException();
		}
		public FilteredSourceFile[] FilterDiskFiles(string name)
		{
			throw new NotImplementedException();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Project; } }
		public override IProjectElement Project { get { return this; } }
		public string AssemblyName { get { return _AssemblyName; } }
		public string Folder { get { return _Folder; } }
		public string Language
		{
			get { return _Language; }
			set { _Language = value; }
		}
		public bool IsWebSite
		{
			get { return _IsWebSite; }
			set { _IsWebSite = value; }
		}
		public List<string> FriendAssemblies { get { return _FriendAssemblyNames; } }
		public string[] FriendAssemblyNames { get { return _FriendAssemblyNames.ToArray(); } }
		public bool IsCaseSensitiveLanguage { get { throw new NotImplementedException(); } }
		public bool CanUseAspImportedNamespaces { get { return _IsWebSite; } }
		public StringCollection ImportedNamespaces { get { return _ImportedNamespaces; } }
		public ProjectSourceModelCache SourceModel { get { return _SourceModel; } }
	}
}
