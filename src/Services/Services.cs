using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Xml;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Languages "CSharp", "Basic" and "C/C++": keywords, built-in type names and case rules.
	/// The element-free members describe the service's own language.
	/// </summary>
	public class LanguageService : ILanguageService
	{
		public const string CSharp = "CSharp";
		public const string Basic = "Basic";
		public const string CPlusPlus = "C/C++";
		const string BasicEventSuffix = "Event";

		static Dictionary<string, string> _Extensions = Table(StringComparer.OrdinalIgnoreCase,
			".cs", CSharp, ".vb", Basic, ".cpp", CPlusPlus, ".h", CPlusPlus, ".hpp", CPlusPlus,
			".c", CPlusPlus, ".cc", CPlusPlus, ".cxx", CPlusPlus);
		static Dictionary<string, Dictionary<string, string>> _BuiltInTypes = new Dictionary<string, Dictionary<string, string>>
		{
			{ CSharp, Table(StringComparer.Ordinal,
				"bool", "System.Boolean", "byte", "System.Byte", "sbyte", "System.SByte", "char", "System.Char",
				"decimal", "System.Decimal", "double", "System.Double", "float", "System.Single",
				"int", "System.Int32", "uint", "System.UInt32", "long", "System.Int64", "ulong", "System.UInt64",
				"short", "System.Int16", "ushort", "System.UInt16", "object", "System.Object",
				"string", "System.String", "void", "System.Void", "nint", "System.IntPtr", "nuint", "System.UIntPtr") },
			{ Basic, Table(StringComparer.OrdinalIgnoreCase,
				"Boolean", "System.Boolean", "Byte", "System.Byte", "SByte", "System.SByte", "Char", "System.Char",
				"Date", "System.DateTime", "Decimal", "System.Decimal", "Double", "System.Double", "Single", "System.Single",
				"Integer", "System.Int32", "UInteger", "System.UInt32", "Long", "System.Int64", "ULong", "System.UInt64",
				"Short", "System.Int16", "UShort", "System.UInt16", "Object", "System.Object", "String", "System.String") },
			{ CPlusPlus, Table(StringComparer.Ordinal,
				"bool", "System.Boolean", "char", "System.SByte", "wchar_t", "System.Char", "short", "System.Int16",
				"int", "System.Int32", "long", "System.Int32", "float", "System.Single", "double", "System.Double",
				"void", "System.Void") }
		};

		string _LanguageID;

		public LanguageService()
			: this(CSharp)
		{
		}
		public LanguageService(string languageID)
		{
			_LanguageID = languageID;
		}

		static Dictionary<string, string> Table(StringComparer comparer, params string[] pairs)
		{
			Dictionary<string, string> table = new Dictionary<string, string>(comparer);
			for (int i = 0; i < pairs.Length; i += 2)
				table.Add(pairs[i], pairs[i + 1]);
			return table;
		}
		static bool IsKeyword(string languageID, string name, string csharp, string basic, string cpp)
		{
			if (languageID == Basic)
				return String.Equals(name, basic, StringComparison.OrdinalIgnoreCase);
			return name == (languageID == CPlusPlus ? cpp : csharp);
		}

		public bool SupportsRootMembers()
		{
			return IsCPlusPlus;
		}
		/// <summary>
		/// True where a class-typed value is itself a reference (C#, Basic); in C/C++ "new T" and "&amp;x" give pointers.
		/// </summary>
		public bool SupportsImplicitPointers()
		{
			return !IsCPlusPlus;
		}
		/// <summary>
		/// True where an imported namespace makes its nested namespaces reachable by their short names
		/// (Basic Imports, C++ using namespace); a C# using directive imports only types.
		/// </summary>
		public bool SupportsNestedNamespaceSearch()
		{
			return _LanguageID != CSharp;
		}
		/// <summary>
		/// The language of the element's file by extension; else (web pages too) its project's; else the service's own.
		/// </summary>
		public string GetLanguageID(IElement element)
		{
			string languageID;
			ISourceFile file = element.FirstFile;
			if (file != null && _Extensions.TryGetValue(Path.GetExtension(file.Name), out languageID))
				return languageID;
			ProjectElement project = element.Project as ProjectElement;
			if (project != null && project.Language != null)
				return project.Language;
			return _LanguageID;
		}
		public bool IsClassInstanceKeyword(string languageID, string name)
		{
			return IsKeyword(languageID, name, "this", "Me", "this");
		}
		public bool IsBaseInstanceKeyword(string languageID, string name)
		{
			return IsKeyword(languageID, name, "base", "MyBase", "__super");
		}
		public bool IsQualifiedName(string name, string languageID)
		{
			return name.Contains(".") || (languageID == CPlusPlus && name.Contains("::"));
		}
		public bool IsBuiltInType(string name)
		{
			return _BuiltInTypes[_LanguageID].ContainsKey(name);
		}
		public string GetFullTypeName(string typeName)
		{
			return GetFullTypeName(typeName, _LanguageID);
		}
		/// <summary>
		/// The full name of a built-in type alias ("int" gives "System.Int32"); any other name is returned unchanged.
		/// </summary>
		public string GetFullTypeName(string typeName, string languageID)
		{
			Dictionary<string, string> table;
			string fullName;
			if (_BuiltInTypes.TryGetValue(languageID, out table) && table.TryGetValue(typeName, out fullName))
				return fullName;
			return typeName;
		}
		/// <summary>
		/// A Basic reference to the hidden field of an event: "ClickEvent" for the event Click.
		/// </summary>
		public bool IsBasicEventExpression(IExpression expression)
		{
			return GetBasicEventName(expression) != null;
		}
		public string GetBasicEventName(IExpression expression)
		{
			string name = expression == null ? null : expression.Name;
			if (!(expression is IReferenceExpression) || GetLanguageID(expression) != Basic
				|| name.Length <= BasicEventSuffix.Length || !name.EndsWith(BasicEventSuffix, StringComparison.OrdinalIgnoreCase))
				return null;
			return name.Substring(0, name.Length - BasicEventSuffix.Length);
		}

		public bool IsBasic { get { return _LanguageID == Basic; } }
		public bool IsCPlusPlus { get { return _LanguageID == CPlusPlus; } }
	}

	/// <summary>
	/// The active project, and the namespaces a web site imports in its web.config.
	/// </summary>
	public class SourceModelService : ISourceModelService
	{
		IProjectElement _ActiveProject;

		/// <summary>
		/// The namespaces under configuration/system.web/pages/namespaces in the project folder's web.config;
		/// empty when there is no such file or section.
		/// </summary>
		public StringCollection GetAspImportedNamespaces(ProjectElement project)
		{
			StringCollection namespaces = new StringCollection();
			string path = project.GetFullPath("web.config");
			if (!File.Exists(path))
				return namespaces;
			XmlDocument document = new XmlDocument();
			document.Load(path);
			foreach (XmlElement add in document.SelectNodes("configuration/system.web/pages/namespaces/add[@namespace]"))
				namespaces.Add(add.GetAttribute("namespace"));
			return namespaces;
		}

		public IProjectElement ActiveProject
		{
			get { return _ActiveProject; }
			set { _ActiveProject = value; }
		}
	}

	/// <summary>
	/// Times a task and reports it through the log.
	/// </summary>
	public class ProfilingService : IProfilingService
	{
		class ProfilingTask : IProfilingTask
		{
			public string Name;
			public Stopwatch Watch = Stopwatch.StartNew();
		}

		bool _NeedProfileResolving;

		public IProfilingTask StartTask(string name)
		{
			ProfilingTask task = new ProfilingTask();
			task.Name = name;
			return task;
		}
		public void EndTask(IProfilingTask task)
		{
			ProfilingTask profilingTask = (ProfilingTask)task;
			profilingTask.Watch.Stop();
			Log.SendMsg(profilingTask.Name + ": " + profilingTask.Watch.ElapsedMilliseconds + " ms");
		}

		public bool NeedProfileResolving
		{
			get { return _NeedProfileResolving; }
			set { _NeedProfileResolving = value; }
		}
	}
}
