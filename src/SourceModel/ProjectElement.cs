using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A project: its source files (child nodes), its assembly references, its imports, its
	/// language and its folder. Its lookups search the declarations of its files, then its
	/// references, then the framework.
	/// </summary>
	public class ProjectElement : LanguageElement, IProjectElement
	{
		string _AssemblyName;
		string _Folder;
		string _Language = LanguageService.CSharp;
		bool _IsWebSite;
		List<string> _FriendAssemblyNames = new List<string>();
		StringCollection _ImportedNamespaces = new StringCollection();
		AssemblyReferenceCollection _References = new AssemblyReferenceCollection();
		ProjectSourceModelCache _SourceModel = new ProjectSourceModelCache();

		public ProjectElement(string assemblyName, string folder)
			: base(assemblyName)
		{
			_AssemblyName = assemblyName;
			_Folder = folder;
		}

		/// <summary>
		/// Adds the file, and its root elements to the project's source model.
		/// </summary>
		public SourceFile AddFile(SourceFile file)
		{
			AddNode(file);
			_SourceModel.FileTables[file] = new FileReferencesCache(file.Nodes);
			return file;
		}

		/// <summary>
		/// References an assembly file, under the extern aliases given.
		/// </summary>
		public AssemblyReference AddReference(string path, params string[] aliases)
		{
			AssemblyReference reference = AssemblyReference.Get(path);
			foreach (string alias in aliases)
				if (!reference.Aliases.Contains(alias))
					reference.Aliases.Add(alias);
			_References.Add(reference);
			return reference;
		}

		public string GetFullPath(string fileName)
		{
			if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(_Folder))
				return fileName;
			if (fileName.StartsWith("~/"))
				fileName = fileName.Substring(2);
			return Path.GetFullPath(Path.Combine(_Folder, fileName.Replace('\\', Path.DirectorySeparatorChar)));
		}

		public bool IsCaseSensitive(IElement element)
		{
			return LiteModelUtils.IsCaseSensitive(element);
		}

		/// <summary>
		/// The file's using directives followed by the project's imports, each once.
		/// </summary>
		public StringCollection GetFileImportedNamespaces(ISourceFile file)
		{
			StringCollection result = new StringCollection();
			SourceFile sourceFile = file as SourceFile;
			if (sourceFile != null)
				foreach (string name in sourceFile.UsingList.Values)
					if (!result.Contains(name))
						result.Add(name);
			foreach (string name in _ImportedNamespaces)
				if (!result.Contains(name))
					result.Add(name);
			return result;
		}

		/// <summary>
		/// A type or namespace of the full name, declared in the project's files, else in its
		/// references, else in the framework.
		/// </summary>
		public IElement FindElementByFullName(string fullName)
		{
			return FindElementByFullName(fullName, IsCaseSensitiveLanguage);
		}
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			if (String.IsNullOrEmpty(fullName))
				return null;
			ISourceFileCollection files = GetAllFiles();
			for (int i = 0; i < files.Count; i++)
			{
				IElement element = LiteModelUtils.FindTypeOrNamespaceByLocation(files[i], fullName, caseSensitive);
				if (element != null)
					return element;
			}
			foreach (AssemblyReference reference in GetAllReferences())
			{
				IElement element = reference.FindElementByFullName(fullName, true, caseSensitive);
				if (element != null)
					return element;
			}
			return null;
		}

		/// <summary>
		/// The references, then the framework assemblies; the runtime's core library is left out
		/// when the project references a core library of its own.
		/// </summary>
		public AssemblyReferenceCollection GetAllReferences()
		{
			AssemblyReferenceCollection result = new AssemblyReferenceCollection();
			result.AddRange(_References);
			bool hasCoreLibrary = _References.Exists(reference => reference.FindElementByFullName("System.Object", true) != null);
			foreach (AssemblyReference reference in AssemblyReference.GetFrameworkAssemblies())
				if (!result.Contains(reference) && !(hasCoreLibrary && reference.FilePath == AssemblyReference.CoreLibraryPath))
					result.Add(reference);
			return result;
		}

		/// <summary>
		/// name in each namespace that encloses start, innermost first, wherever in the project that
		/// namespace is declared.
		/// </summary>
		public IElement FindElementInsideParentNamespace(IElement start, string name)
		{
			for (INamespaceElement current = start == null ? null : start.ParentNamespace; current != null; current = current.ParentNamespace)
			{
				IElement result = FindElementByFullName(current.FullName + "." + name);
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// A root declaration named name in the files that fileName includes, and in theirs.
		/// </summary>
		public IElement FindElementInsideIncludes(string fileName, string name)
		{
			return FindElementInsideIncludes(FindFile(fileName), name, new List<SourceFile>());
		}
		IElement FindElementInsideIncludes(SourceFile file, string name, List<SourceFile> visited)
		{
			if (file == null || visited.Contains(file))
				return null;
			visited.Add(file);
			foreach (string include in file.Includes)
			{
				SourceFile included = FindFile(include);
				if (included == null)
					continue;
				IElement result = LiteModelUtils.FindElement(included.Nodes, name, IsCaseSensitive(included));
				if (result == null)
					result = FindElementInsideIncludes(included, name, visited);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// The project's file of that path or file name.
		/// </summary>
		SourceFile FindFile(string fileName)
		{
			foreach (IElement node in Nodes)
			{
				SourceFile file = node as SourceFile;
				if (file != null && (file.Name == fileName || Path.GetFileName(file.Name) == fileName))
					return file;
			}
			return null;
		}

		/// <summary>
		/// The members of the project's modules (Basic) named name.
		/// </summary>
		public IElementCollection GetModuleMembers(string name)
		{
			IElementCollection result = new IElementCollection();
			foreach (IElement element in AllChildren)
				if (element.ElementType == LanguageElementType.Module)
					result.AddRange(LiteModelUtils.FindElements(element.Children, name, IsCaseSensitive(element), false));
			return result;
		}

		public AssemblyReference FindAssemblyByAlias(string alias)
		{
			return _References.Find(reference => reference.Aliases.Contains(alias));
		}

		/// <summary>
		/// Whether name is a built-in type keyword of start's language, as int or Integer.
		/// </summary>
		public bool IsBuiltInType(IElement start, string name)
		{
			return GetFullTypeName(start, name) != name;
		}
		public string GetFullTypeName(IElement start, string name)
		{
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService.GetFullTypeName(name, languageService.GetLanguageID(start));
		}

		public ISourceFileCollection GetAllFiles()
		{
			FileCollection files = new FileCollection();
			foreach (IElement node in Nodes)
				if (node is ISourceFile)
					files.Add((ISourceFile)node);
			return files;
		}

		/// <summary>
		/// The project's own file of the same name as the given one.
		/// </summary>
		public ISourceFile FindDiskFile(ISourceFile file)
		{
			return file == null ? null : FindFile(file.Name);
		}

		/// <summary>
		/// The files that declare something named name at their root or in a root extern block.
		/// </summary>
		public FilteredSourceFile[] FilterDiskFiles(string name)
		{
			List<FilteredSourceFile> result = new List<FilteredSourceFile>();
			foreach (ISourceFile file in (FileCollection)GetAllFiles())
				foreach (IElement element in file.AllChildren)
					if (element.Name == name)
					{
						result.Add(new FilteredSourceFile(file));
						break;
					}
			return result.ToArray();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Project; } }
		public override IProjectElement Project { get { return this; } }
		public string AssemblyName { get { return _AssemblyName; } }
		/// <summary>
		/// The language ID of the project: "CSharp" (the default), "Basic" or "C/C++".
		/// </summary>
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
		public bool IsCaseSensitiveLanguage { get { return _Language != LanguageService.Basic; } }
		public bool CanUseAspImportedNamespaces { get { return _IsWebSite; } }
		public StringCollection ImportedNamespaces { get { return _ImportedNamespaces; } }
		public ProjectSourceModelCache SourceModel { get { return _SourceModel; } }
	}
}
