// Stand-in for the Unity engine: Debug (the console) and UnityException.
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class Debug
	{
		/// <summary>Stand-in only: how many errors were logged (LogError, LogException and the
		/// exceptions that the frame loop caught in scripts) since the last EngineHost.Reset.</summary>
		public static int errorCount;

		public static void Log (object message) => Console.WriteLine (Text (message));
		public static void LogWarning (object message) => Console.WriteLine ("WARNING: " + Text (message));

		public static void LogError (object message)
		{
			errorCount++;
			Console.WriteLine ("ERROR: " + Text (message));
		}

		/// <summary>The exception with its stack trace, without the stand-in's reflection frames.</summary>
		public static void LogException (Exception exception)
		{
			errorCount++;
			StringBuilder sb = new StringBuilder ("ERROR: ").Append (exception.GetType ().FullName).Append (": ").Append (exception.Message);
			foreach (string line in (exception.StackTrace ?? "").Split ('\n'))
				if (!line.Contains (" System.Reflection.") && !line.Contains ("InvokeStub_") && !line.Contains (" UnityEngine.Lifecycle."))
					sb.Append ('\n').Append (line.TrimEnd ());
			Console.WriteLine (sb.ToString ());
		}

		static string Text (object message) => message == null ? "Null" : message.ToString ();
	}

	public class UnityException : Exception { }
}
