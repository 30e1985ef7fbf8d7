// Stand-in for UnityEngine.Debug: logs to standard error (and to the log callbacks that Application
// registers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Debug
	{
		internal static readonly List<Application.LogCallback> s_Callbacks = new List<Application.LogCallback>();

		internal static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			foreach (Application.LogCallback callback in s_Callbacks.ToArray()) callback(text, stackTrace ?? "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, exception.StackTrace); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
