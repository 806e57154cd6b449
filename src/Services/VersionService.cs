using System.Configuration;
using System.Text.Json;
using System.Text.Json.Serialization;
using DRADEREX.Eclipse.Toolbox.Services.PortalApi;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Services;

/// <summary>
/// One product's entry in the portal's version list.
/// </summary>
public class VersionInfo
{
    public Version Version { get; set; } = null!;
    public bool Available { get; set; }
    public string? ReleaseNotes { get; set; }
    public string ReleaseNotesUrl { get; set; } = string.Empty;
    public string PackageUrl { get; set; } = string.Empty;
}

/// <summary>
/// The portal's version list, as sent.
/// </summary>
public class ServiceVersions
{
    public string? DisplayMessage { get; set; }
    public VersionInfo? EclipseClassic { get; set; }
    public VersionInfo? EclipseProServer { get; set; }
    public VersionInfo? EclipseProAgent { get; set; }
    public VersionInfo? RavenDb { get; set; }
    public VersionInfo? Supervisor { get; set; }
}

/// <summary>
/// Reads the DRADEREX portal, whose address is the PortalUrl app setting: the version list, loaded
/// once at start, and the Pro install and upgrade approvals. Every entry is null until loaded, or
/// when the portal could not be reached.
/// </summary>
public class VersionService
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(VersionService));
    private static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new JsonStringEnumConverter() } };
    private readonly string _portalUrl = ConfigurationManager.AppSettings["PortalUrl"] ?? "https://portal.vendor.example/";

    public ServiceVersions? ServiceVersions { get; private set; }
    public VersionInfo EclipseClassicVersion => ServiceVersions?.EclipseClassic!;
    public VersionInfo EclipseProServerVersion => ServiceVersions?.EclipseProServer!;
    public VersionInfo EclipseProAgentVersion => ServiceVersions?.EclipseProAgent!;
    public VersionInfo RavenDbVersion => ServiceVersions?.RavenDb!;
    public VersionInfo SupervisorVersion => ServiceVersions?.Supervisor!;

    public async Task LoadAsync()
    {
        var (reached, versions) = await GetAsync<ServiceVersions>("api/versions");
        Logger.Info(reached ? "Loaded the portal's version list" : "The portal's version list could not be loaded");
        ServiceVersions = versions;
    }

    public Task<(bool, ProInstallationAllowedResult)> CheckProInstallAllowedForClassicSerialNumber(string serialNumber)
    {
        return GetAsync<ProInstallationAllowedResult>($"api/pro/install-allowed?serialNumber={Uri.EscapeDataString(serialNumber)}");
    }

    public Task<(bool, ProUpgradeAllowedResult)> CheckProUpgradeAllowed(string serverId)
    {
        return GetAsync<ProUpgradeAllowedResult>($"api/pro/upgrade-allowed?serverId={Uri.EscapeDataString(serverId ?? string.Empty)}");
    }

    /// <summary>
    /// False, with no result, when the portal cannot be reached or answers with an error.
    /// </summary>
    private async Task<(bool, T)> GetAsync<T>(string path)
    {
        try
        {
            using var client = new HttpClient { BaseAddress = new Uri(_portalUrl), Timeout = TimeSpan.FromSeconds(30) };
            using var response = await client.GetAsync(path);
            response.EnsureSuccessStatusCode();
            using var stream = await response.Content.ReadAsStreamAsync();
            return (true, (await JsonSerializer.DeserializeAsync<T>(stream, JsonOptions))!);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            Logger.Error(ex, $"Portal request {path} failed");
            return (false, default!);
        }
    }
}
