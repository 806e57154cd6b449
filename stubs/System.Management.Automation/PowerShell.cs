// Stand-in for System.Management.Automation.PowerShell (Windows PowerShell hosting), for the Linux/Mono build.
// Invoke hands the script to pwsh (found on PATH) and relays its information and error records, as they
// arrive, into Streams; other output is dropped, as the real host does not relay it either.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management.Automation.Runspaces;
using System.Text;

namespace System.Management.Automation;

public sealed class PowerShell : IDisposable
{
    // Windows PowerShell's Get-Service, which pwsh on Linux lacks: the service table services/ of the
    // stand-in machine (services/<Name> registered, services/<Name>.pid while it runs), for names or wildcards.
    private const string GetService = @"
function Get-Service([string[]]$Name = '*') {
    $table = Join-Path (Get-Location).Path 'services'
    foreach ($pattern in $Name) {
        $entries = @(Get-ChildItem -LiteralPath $table -File -ErrorAction SilentlyContinue | Where-Object { $_.Name -notmatch '\.(pid|log)$' -and $_.Name -like $pattern })
        if ($entries.Count -eq 0 -and -not [WildcardPattern]::ContainsWildcardCharacters($pattern)) {
            Write-Error ""Cannot find any service with service name '$pattern'.""
        }
        foreach ($entry in $entries) {
            $pidFile = $entry.FullName + '.pid'
            $stat = if (Test-Path -LiteralPath $pidFile) { Get-Content -LiteralPath ('/proc/' + (Get-Content -LiteralPath $pidFile).Trim() + '/stat') -Raw -ErrorAction SilentlyContinue }
            $running = $stat -and $stat.Substring($stat.LastIndexOf(')') + 2, 1) -ne 'Z'
            [pscustomobject]@{ Name = $entry.Name; Status = $(if ($running) { 'Running' } else { 'Stopped' }) }
        }
    }
}
";

    private readonly List<KeyValuePair<string, object>> _parameters = new List<KeyValuePair<string, object>>();
    private string _script;

    private PowerShell()
    {
    }

    public Runspace Runspace { get; set; }

    public PSDataStreams Streams { get; } = new PSDataStreams();

    public static PowerShell Create() => new PowerShell();

    public PowerShell AddScript(string script)
    {
        _script = script ?? throw new ArgumentNullException(nameof(script));
        return this;
    }

    public PowerShell AddParameter(string parameterName, object value)
    {
        if (_script == null)
        {
            throw new InvalidOperationException("A command is required to add a parameter.");
        }

        _parameters.Add(new KeyValuePair<string, object>(parameterName.TrimStart('-'), value));
        return this;
    }

    /// <summary>Blocks until the script ends. Throws RuntimeException when the script stops with an error.</summary>
    public void Invoke()
    {
        if (_script == null)
        {
            throw new InvalidOperationException("No script was added.");
        }

        var scriptPath = Path.Combine(Path.GetTempPath(), "sma-" + Guid.NewGuid().ToString("N") + ".ps1");
        var tag = Guid.NewGuid().ToString("N");
        File.WriteAllText(scriptPath, _script);
        try
        {
            Run(BuildRunner(scriptPath, tag), tag);
        }
        finally
        {
            File.Delete(scriptPath);
        }
    }

    public void Dispose()
    {
    }

    private string BuildRunner(string scriptPath, string tag)
    {
        var call = new StringBuilder("& " + Quote(scriptPath));
        foreach (var parameter in _parameters)
        {
            var value = parameter.Value == null ? "$null" : Quote(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
            call.Append(" -" + parameter.Key + " " + value);
        }

        // One stdout line per record: tag, kind letter, text with \ and newlines escaped.
        // Drive C: is the stand-in machine (the current folder), so scripts' C:\ paths resolve.
        return
            "New-PSDrive -Name C -PSProvider FileSystem -Root (Get-Location).Path | Out-Null\n" +
            GetService +
            "function Out-StandInRecord([string]$kind, [string]$text) { '" + tag + "' + $kind + $text.Replace('\\', '\\\\').Replace(\"`r\", '\\r').Replace(\"`n\", '\\n') }\n" +
            call + " 6>&1 2>&1 | ForEach-Object {\n" +
            "    if ($_ -is [System.Management.Automation.InformationRecord]) {\n" +
            "        Out-StandInRecord 'I' $(if ($null -ne $_.MessageData) { $_.MessageData.ToString() })\n" +
            "    } elseif ($_ -is [System.Management.Automation.ErrorRecord]) {\n" +
            "        Out-StandInRecord 'E' $_.Exception.Message\n" +
            "    }\n" +
            "}\n" +
            "exit 0\n";
    }

    private void Run(string runner, string tag)
    {
        // -EncodedCommand carries the runner past Mono's argument splitting untouched.
        var encoded = Convert.ToBase64String(Encoding.Unicode.GetBytes(runner));
        var startInfo = new ProcessStartInfo("pwsh", "-NoLogo -NoProfile -NonInteractive -OutputFormat Text -EncodedCommand " + encoded)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = new UTF8Encoding(false),
            StandardErrorEncoding = new UTF8Encoding(false),
        };

        string stopMessage = null;
        using (var process = Process.Start(startInfo))
        {
            var stderr = process.StandardError.ReadToEndAsync();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                if (!line.StartsWith(tag, StringComparison.Ordinal) || line.Length < tag.Length + 1)
                {
                    continue;
                }

                var text = Unescape(line.Substring(tag.Length + 1));
                switch (line[tag.Length])
                {
                    case 'I':
                        Streams.Information.Add(new InformationRecord(text));
                        break;
                    case 'E':
                        Streams.Error.Add(new ErrorRecord(new RuntimeException(text)));
                        break;
                }
            }

            process.WaitForExit();
            // A script stopped by a terminating error ends pwsh with a non-zero code.
            if (process.ExitCode != 0)
            {
                stopMessage = $"pwsh exited with code {process.ExitCode}: {stderr.Result.Trim()}";
            }
        }

        if (stopMessage != null)
        {
            throw new RuntimeException(stopMessage);
        }
    }

    private static string Quote(string value) => "'" + value.Replace("'", "''") + "'";

    private static string Unescape(string text)
    {
        var result = new StringBuilder(text.Length);
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == '\\' && i + 1 < text.Length)
            {
                i++;
                result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
            }
            else
            {
                result.Append(text[i]);
            }
        }

        return result.ToString();
    }
}
