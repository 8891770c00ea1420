/*
 * Adapts DbUp's upgrade logging to an NLog logger. DbUp's three Write calls forward to the
 * matching info, warning and error methods. Each Log method writes only when its level is enabled,
 * so messages at switched-off levels are never formatted.
 */
using System;
using DbUp.Engine.Output;
using NLog;

namespace Expert.Utils;

public sealed class DbUpNLogAdapter : IUpgradeLog
{
    private readonly Logger _log;

    public DbUpNLogAdapter(Logger log)
    {
        // A null logger is rejected here so that no later call needs its own null check.
        _log = log ?? throw new ArgumentNullException(nameof(log));
    }

    public void WriteInformation(string format, params object[] args) =>
        LogInformation(format, args);

    public void WriteWarning(string format, params object[] args) =>
        LogWarning(format, args);

    public void WriteError(string format, params object[] args) =>
        LogError(format, args);

    public void LogTrace(string format, params object[] args)
    {
        // Checking the level first skips the NLog call and its formatting of args when trace
        // output is off. The other levels follow the same pattern.
        if (_log.IsTraceEnabled)
        {
            _log.Trace(format, args);
        }
    }

    public void LogDebug(string format, params object[] args)
    {
        if (_log.IsDebugEnabled)
        {
            _log.Debug(format, args);
        }
    }

    public void LogInformation(string format, params object[] args)
    {
        if (_log.IsInfoEnabled)
        {
            _log.Info(format, args);
        }
    }

    public void LogWarning(string format, params object[] args)
    {
        if (_log.IsWarnEnabled)
        {
            _log.Warn(format, args);
        }
    }

    public void LogError(string format, params object[] args)
    {
        if (_log.IsErrorEnabled)
        {
            _log.Error(format, args);
        }
    }

    /// <summary>
    /// This overload passes the exception to NLog along with the message, so its details are logged
    /// too.
    /// </summary>
    public void LogError(Exception ex, string format, params object[] args)
    {
        if (_log.IsErrorEnabled)
        {
            _log.Error(ex, format, args);
        }
    }
}
