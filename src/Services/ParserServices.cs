/*
 * Holds the language, source-model and profiling services in static fields shared by the whole
 * process, each starting as a default instance. A setter swaps the service for every later caller,
 * and a null passed in is stored and returned as is.
 */
using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The services the resolver uses. A host sets its own; each has a working default.
	/// </summary>
	public static class ParserServices
	{
		static ILanguageService _LanguageService = new LanguageService();
		static ISourceModelService _SourceModelService = new SourceModelService();
		static IProfilingService _ProfilingService = new ProfilingService();

		public static void SetLanguageService(ILanguageService service)
		{
			_LanguageService = service;
		}
		public static void SetSourceModelService(ISourceModelService service)
		{
			_SourceModelService = service;
		}
		public static void SetProfilingService(IProfilingService service)
		{
			_ProfilingService = service;
		}

		public static ILanguageService LanguageService { get { return _LanguageService; } }
		public static ISourceModelService SourceModelService { get { return _SourceModelService; } }
		public static IProfilingService ProfilingService { get { return _ProfilingService; } }
	}
}
