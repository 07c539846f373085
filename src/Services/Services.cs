using System;
using System.Collections.Specialized;
using System.Diagnostics;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Languages "CSharp", "Basic" and "C/C++": keywords, built-in type names and case rules.
	/// </summary>
	public class LanguageService : ILanguageService
	{
		public bool SupportsRootMembers()
		{
			throw new NotImplementedException();
		}
		public bool SupportsImplicitPointers()
		{
			throw new NotImplementedException();
		}
		public bool SupportsNestedNamespaceSearch()
		{
			throw new NotImplementedException();
		}
		public string GetLanguageID(IElement element)
		{
			throw new NotImplementedException();
		}
		public bool IsClassInstanceKeyword(string languageID, string name)
		{
			throw new NotImplementedException();
		}
		public bool IsBaseInstanceKeyword(string languageID, string name)
		{
			throw new NotImplementedException();
		}
		public bool IsQualifiedName(string name, string languageID)
		{
			throw new NotImplementedException();
		}
		public bool IsBuiltInType(string name)
		{
			throw new NotImplementedException();
		}
		public string GetFullTypeName(string typeName)
		{
			throw new NotImplementedException();
		}
		public string GetFullTypeName(string typeName, string languageID)
		{
			throw new NotImplementedException();
		}
		public bool IsBasicEventExpression(IExpression expression)
		{
			throw new NotImplementedException();
		}
		public string GetBasicEventName(IExpression expression)
		{
			throw new NotImplementedException();
		}

		public bool IsBasic { get { throw new NotImplementedException(); } }
		public bool IsCPlusPlus { get { throw new NotImplementedException(); } }
	}

	/// <summary>
	/// The active project, and the namespaces a web site imports in its web.config.
	/// </summary>
	public class SourceModelService : ISourceModelService
	{
		IProjectElement _ActiveProject;

		public StringCollection GetAspImportedNamespaces(ProjectElement project)
		{
			throw new NotImplementedException();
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
			ProfilingTask profilingTask = task as ProfilingTask;
			if (profilingTask == null)
				return;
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
