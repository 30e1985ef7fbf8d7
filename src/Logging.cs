using System.Collections.Generic;

/// <summary>A filter gives false to drop the record.</summary>
public delegate bool LogFilter(LogRecord record);

/// <summary>Turns a record into the text a handler writes.</summary>
public delegate string LogFormatter(LogRecord record);

/// <summary>
/// The levels of the loggers. Loggers are made by their users and not kept here by name, so a
/// logger has no parents to pass its records on to.
/// </summary>
public static class Logging
{
	/// <summary>Levels at or below this are off.</summary>
	public static int disabledLevel = 0;

	public static string GetLevelName(int level)
	{
		switch (level)
		{
		case 10: return "DEBUG";
		case 20: return "INFO";
		case 30: return "WARNING";
		case 40: return "ERROR";
		case 50: return "CRITICAL";
		}
		return "Level " + level;
	}

	public static IEnumerable<Logger> GetParentLoggers(string name)
	{
		return new Logger[0];
	}
}
