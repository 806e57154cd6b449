/*
 * Helpers for exception text, version strings and opening addresses. The flattened exception text
 * is what Logger.Error writes when it is given no message, and what the PowerShell runner sends to
 * its error handler.
 */
using System.Diagnostics;

namespace DRADEREX.Eclipse.Toolbox.Utility;

public static class Helpers
{
    /// <summary>
    /// Walks the InnerException chain and stops at the first inner exception with an empty message.
    /// For A wrapping B, the result is Exception: A, then Inner Exceptions:, then B indented, each
    /// on its own line.
    /// </summary>
    public static string CombineAllExceptionMessages(this Exception exception)
    {
        var innerExceptions = string.Empty;
        var innerException = exception.InnerException;
        while (innerException is not null && !string.IsNullOrEmpty(innerException.Message))
        {
            innerExceptions += $"     {innerException.Message}{Environment.NewLine}";
            innerException = innerException.InnerException;
        }

        var combinedMessages = new System.Text.StringBuilder();

        _ = combinedMessages.AppendLine($"Exception: {exception.Message}");
        if (!string.IsNullOrEmpty(innerExceptions))
        {
            _ = combinedMessages.AppendLine("   Inner Exceptions:");
            _ = combinedMessages.AppendLine(innerExceptions);
        }

        return combinedMessages.ToString();
    }

    public static string RemoveTrailingZeroesFromVersion(this string versionStr)
    {
        if (Version.TryParse(versionStr, out var version))
        {
            if (version.Revision == 0)
            {
                return version.ToString(3);
            }
        }
        return versionStr;
    }

    public static void OpenUrl(string url)
    {
        // Mono 6 on Linux no longer hands an address to the desktop's opener, so it is started here.
        if (Type.GetType("Mono.Runtime") != null)
        {
            Process.Start("xdg-open", url);
            return;
        }
        Process.Start(new ProcessStartInfo(url)
        {
            UseShellExecute = true
        });
    }
}
