/*
 * Named logger that decides whether a record passes and fans it out. A record built by the
 * five-argument Log goes through the level check, then this logger's filter, then each registered
 * handler, whose own Handle applies its level and filter before Emit. It is then given once to
 * each logger that Logging.GetParentLoggers returns for this name. The Log methods are marked
 * Conditional, so their calls are compiled away unless ENABLE_LOG is defined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class Logger
{
    private LogFilter _filter;
    private List<LogHandler> _handlers = new List<LogHandler>();

    public Logger(string name)
    {
        this.name = name;
        this.minLevel = 0;
    }

    public string name { get; private set; }
    public int minLevel { get; set; }

    public bool IsEnabledForLevel(int level)
    {
        // Levels at or below Logging.disabledLevel are rejected before the per-logger minimum is
        // checked; with minLevel 20, level 10 fails and level 20 passes.
        if (level <= Logging.disabledLevel)
        {
            return false;
        }
        if (level < this.minLevel)
        {
            return false;
        }
        return true;
    }

    public void AddHandler(LogHandler handler)
    {
        this._handlers.Add(handler);
    }

    public void RemoveHandler(LogHandler handler)
    {
        this._handlers.Remove(handler);
    }

    public void AddFilter(LogFilter filter)
    {
        this._filter += filter;
    }

    public void RemoveFilter(LogFilter filter)
    {
        this._filter -= filter;
    }

    [Conditional("ENABLE_LOG")]
    public void Log(int level, string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogDebug(string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogInfo(string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogWarning(string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogError(string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogCritical(string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void LogException(Exception exception, string message, params object[] args)
    {
        StackTrace stackTrace = null;
    }

    [Conditional("ENABLE_LOG")]
    public void Log(int level, string message, object[] args, StackTrace stackTrace, Exception exception)
    {
        this.Log(new LogRecord(this.name, level, message, args, stackTrace, exception), true);
    }

    private void Log(LogRecord record, bool notifyParents)
    {
        if (!this.IsEnabledForLevel(record.level))
        {
            return;
        }
        // A null filter lets every record through; with several filters combined, invoking the
        // delegate yields only the last one's result.
        if (this._filter != null && !this._filter(record))
        {
            return;
        }
        foreach (LogHandler handler in this._handlers)
        {
            handler.Handle(record);
        }
        // Parents get notifyParents set to false, so they handle the record without forwarding it
        // again.
        if (notifyParents)
        {
            foreach (Logger logger in Logging.GetParentLoggers(this.name))
            {
                logger.Log(record, false);
            }
        }
    }
}
