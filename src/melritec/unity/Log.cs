using System;
using System.IO;
using UnityEngine;

namespace melritec.unity
{
	// The game's log: each line goes to the console (Debug.Log*) and, once setLogFile was called, to the log file.
	public static class Log
	{
		private static string logFile;

		public static void error(string fmt, params object[] args)
		{
			string text = Format(fmt, args);
			Debug.LogError(text);
			Write("ERROR", text);
		}

		public static void warning(string fmt, params object[] args)
		{
			string text = Format(fmt, args);
			Debug.LogWarning(text);
			Write("WARNING", text);
		}

		public static void message(string fmt, params object[] args)
		{
			string text = Format(fmt, args);
			Debug.Log(text);
			Write("MESSAGE", text);
		}

		// Prints where the log is written.
		public static void show()
		{
			if (checkLogFile())
				Debug.Log("Log file: " + logFile);
			else
				Debug.Log("Log file is not set");
		}

		public static bool checkLogFile()
		{
			return logFile != null;
		}

		// Starts a new log file at path (its folder is created when missing).
		public static void setLogFile(string path)
		{
			// Takes the full path first, so a bare file name still yields a folder to create.
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			// Any existing file at path is emptied.
			File.WriteAllText(path, "");
			logFile = path;
		}

		// Callers also pass ready-made strings with no arguments: those are not formatted.
		private static string Format(string fmt, object[] args)
		{
			// Text containing braces and passed alone would make string.Format throw.
			if (args == null || args.Length == 0)
				return fmt;
			return string.Format(fmt, args);
		}

		private static void Write(string level, string text)
		{
			// Before setLogFile is called, lines reach only the console.
			if (logFile == null)
				return;
			// The file is opened and appended on every call. Times are local.
			File.AppendAllText(logFile, string.Format("{0:HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, level, text, Environment.NewLine));
		}
	}
}
