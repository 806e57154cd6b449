namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// The Classic contract file C:\eclipse\cont.dat: one "Key=Value" pair per line, of which the
/// Toolbox reads SerialNumber.
/// </summary>
public class ContDat
{
    public string SerialNumber { get; set; } = string.Empty;
}

public static class ContDatExtensions
{
    /// <summary>
    /// Found only when a non-empty SerialNumber line is in the text.
    /// </summary>
    public static (bool, ContDat) TryParse(this string contDatText)
    {
        var serialNumber = contDatText.Split('\n')
            .Select(line => line.Split(['='], 2))
            .Where(pair => pair.Length == 2 && pair[0].Trim().Equals(nameof(ContDat.SerialNumber), StringComparison.OrdinalIgnoreCase))
            .Select(pair => pair[1].Trim())
            .FirstOrDefault();

        return string.IsNullOrEmpty(serialNumber) ? (false, null!) : (true, new ContDat { SerialNumber = serialNumber! });
    }
}
