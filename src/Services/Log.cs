using System;
using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.General
{
	public static class Log
	{
		/// <summary>
		/// Writes the message to System.Diagnostics.Trace.
		/// </summary>
		public static void SendMsg(string message)
		{
			Trace.WriteLine(message);
		}
	}
}
