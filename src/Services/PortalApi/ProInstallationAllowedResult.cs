namespace DRADEREX.Eclipse.Toolbox.Services.PortalApi;

/// <summary>
/// The portal's answer to whether Pro may be installed for a Classic serial number (a licence
/// check).
/// </summary>
public class ProInstallationAllowedResult
{
    public enum ApprovalStatus { Allowed, InvalidClassicSerialNumber, ClassicLicenseExpired }

    public ApprovalStatus Approval { get; set; }
}
