namespace DRADEREX.Eclipse.Toolbox.Services.PortalApi;

/// <summary>
/// The portal's answer to whether an installed Pro server may be upgraded (a licence check).
/// </summary>
public class ProUpgradeAllowedResult
{
    public enum UpgradeAllowedStatus { Allowed, NotAllowed }

    public class UpgradeResolution
    {
        public string? Message { get; set; }
        public string? MoreInfoUrl { get; set; }
    }

    public UpgradeAllowedStatus Status { get; set; }
    public UpgradeResolution Resolution { get; set; } = new();
}
