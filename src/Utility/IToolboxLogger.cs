namespace DRADEREX.Eclipse.Toolbox.Utility;

/// <summary>
/// Logger interface used for handling of logging.
/// </summary>
public interface IToolboxLogger
{
    void Trace(string message);
    void Debug(string message);
    void Info(string message);
    void Warn(string message);
    /// <summary>
    /// Both arguments may be null. The shown callers pass either an exception alone or an exception
    /// with context text.
    /// </summary>
    void Error(Exception? exception, string? message = null);
}
