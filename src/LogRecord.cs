/*
 * Log entry whose fields are set only in its constructor: logger name, level, message template,
 * arguments, stack trace, exception and creation time. Level names come from Logging.GetLevelName,
 * and formattedMessage fills in the arguments only when there are some.
 */
using System;
using System.Diagnostics;

public class LogRecord
{
    private string _message;
    private object[] _args;
    private DateTime _time;

    public LogRecord(string loggerName, int level, string message, object[] args, StackTrace stackTrace, Exception exception)
    {
        this.loggerName = loggerName;
        this.level = level;
        this._message = message;
        this._args = args;
        this.stackTrace = stackTrace;
        this.exception = exception;
        // The time is read from the local clock when the record is built, not when a handler emits
        // it.
        this._time = DateTime.Now;
    }

    public string loggerName { get; private set; }
    public int level { get; private set; }

    public string levelName
    {
        get { return Logging.GetLevelName(this.level); }
    }

    public string message
    {
        get { return this._message; }
    }

    public object[] args
    {
        get { return this._args; }
    }

    public string formattedMessage
    {
        get
        {
            // With null or empty args the raw message is returned, so braces in it stay as plain
            // text; with message "hp {0}" and args [5] the result is "hp 5".
            if (this._args != null && this._args.Length >= 1)
            {
                return string.Format(this._message, this._args);
            }
            return this._message;
        }
    }

    public StackTrace stackTrace { get; private set; }
    public Exception exception { get; private set; }

    public DateTime time
    {
        get { return this._time; }
    }
}
