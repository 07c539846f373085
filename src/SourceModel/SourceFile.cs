using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A parsed file: its name is its path; UsingList holds the names of its namespace references
	/// and AssemblyList the assembly files it names.
	/// </summary>
	public class SourceFile : LanguageElement, ISourceFile
	{
		SortedList _UsingList = new SortedList();
		SortedList _AssemblyList = new SortedList();
		StringCollection _Includes = new StringCollection();

		public SourceFile(string path)
			: base(path)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SourceFile; } }
		public override string FullName { get { return Name; } }
		public override ISourceFile FirstFile { get { return this; } }
		public new ProjectElement Project { get { return Parent as ProjectElement; } }
		public SortedList UsingList { get { return _UsingList; } }
		public SortedList AssemblyList { get { return _AssemblyList; } }
		/// <summary>
		/// The files a C++ file includes, by path or file name.
		/// </summary>
		public StringCollection Includes { get { return _Includes; } }
	}

	/// <summary>
	/// A file of a project together with what a name filter kept of it.
	/// </summary>
	public class FilteredSourceFile
	{
		ISourceFile _File;

		public FilteredSourceFile(ISourceFile file)
		{
			_File = file;
		}

		public ISourceFile File { get { return _File; } }
	}

	/// <summary>
	/// The root elements of one file, as the project's source model keeps them: the file's own
	/// node list, so nodes added after the file joined the project are seen.
	/// </summary>
	public class FileReferencesCache
	{
		IElementCollection _LiteElements;

		public FileReferencesCache(IElementCollection liteElements)
		{
			_LiteElements = liteElements;
		}

		public IElementCollection LiteElements { get { return _LiteElements; } }
	}

	/// <summary>
	/// Maps each file of a project to a FileReferencesCache of its root elements.
	/// </summary>
	public class ProjectSourceModelCache
	{
		Hashtable _FileTables = new Hashtable();

		public IElementCollection GetFileSnapshotList(string fileName)
		{
			foreach (DictionaryEntry entry in _FileTables)
			{
				SourceFile file = (SourceFile)entry.Key;
				if (file.Name == fileName || file.Project.GetFullPath(file.Name) == fileName)
					return ((FileReferencesCache)entry.Value).LiteElements;
			}
			return null;
		}

		public Hashtable FileTables { get { return _FileTables; } }
	}
}
