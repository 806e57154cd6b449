/*
 * Adapts log4net to two logging interfaces, and calls through the Microsoft.Extensions.Logging one
 * are routed into the same per-level methods. Configure attaches a size-rolled file and the
 * console to the root logger. Every instance writes through that root, so loggers created before
 * Configure also reach those appenders once it has run.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace DRADEREX.Eclipse.Toolbox.Utility;

public class Logger : Microsoft.Extensions.Logging.ILogger, IToolboxLogger
{
    private readonly ILog _log;

    public Logger(Type type)
    {
        _log = LogManager.GetLogger(type);
    }

    /// <summary>
    /// Maps each level onto a method here, and Critical and None fall to default and are dropped.
    /// Error writes the given exception, or one built from the formatted message when there is
    /// none.
    /// </summary>
    void Microsoft.Extensions.Logging.ILogger.Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        switch (logLevel)
        {
            case Microsoft.Extensions.Logging.LogLevel.Trace:
                Trace(formatter(state, exception));
                break;
            case Microsoft.Extensions.Logging.LogLevel.Debug:
                Debug(formatter(state, exception));
                break;
            case Microsoft.Extensions.Logging.LogLevel.Information:
                Info(formatter(state, exception));
                break;
            case Microsoft.Extensions.Logging.LogLevel.Warning:
                Warn(formatter(state, exception));
                break;
            case Microsoft.Extensions.Logging.LogLevel.Error:
                Error(exception ?? new Exception(formatter(state, exception)));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Every level is reported as enabled, and BeginScope returns null because scopes are not kept.
    /// </summary>
    public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
    {
        return true;
    }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull
    {
        return null;
    }

    public void Trace(string message)
    {
        // ILog has no Trace method, so the underlying logger is called directly. Passing this type
        // as the boundary makes log4net report the caller as the location, not this wrapper.
        _log.Logger.Log(typeof(Logger), log4net.Core.Level.Trace, message, null);
    }

    public void Debug(string message)
    {
        _log.Debug(message);
    }

    public void Info(string message)
    {
        _log.Info(message);
    }

    public void Warn(string message)
    {
        _log.Warn(message);
    }

    public void Error(Exception exception, string? message = null)
    {
        message ??= Helpers.CombineAllExceptionMessages(exception);

        _log.Error(message, exception);
    }

    public static void Configure(string logsDirectory)
    {
        var hierarchy = (Hierarchy)LogManager.GetRepository();

        var layout = new PatternLayout()
        {
            ConversionPattern = "%date [%thread] %level %logger - %message%newline"
        };
        layout.ActivateOptions();

        // Rolls by size: at 10MB the file is moved aside and up to five old copies are kept, while
        // StaticLogFileName keeps the live file under the same name.
        var fileAppender = new RollingFileAppender
        {
            AppendToFile = true,
            File = Path.Combine(logsDirectory, "Eclipse-Toolbox.log"),
            Layout = layout,
            MaxSizeRollBackups = 5,
            MaximumFileSize = "10MB",
            RollingStyle = RollingFileAppender.RollingMode.Size,
            StaticLogFileName = true
        };
        fileAppender.ActivateOptions();
        hierarchy.Root.AddAppender(fileAppender);

        var consoleAppender = new ConsoleAppender
        {
            Layout = layout
        };
        consoleAppender.ActivateOptions();
        hierarchy.Root.AddAppender(consoleAppender);

        // Level All lets every level through to both appenders.
        hierarchy.Root.Level = log4net.Core.Level.All;
        hierarchy.Configured = true;
    }
}
