/*
 * Checks the TryParse string extension on key=value text: the serialnumber line is found whatever
 * its case or spacing, and a missing key or empty value gives false.
 */
using DRADEREX.Eclipse.Toolbox.Models;

namespace DRADEREX.Eclipse.Toolbox.Tests.Models;

public class ContDatTests
{
    [Fact]
    public void TryParse_ReadsTheSerialNumberLine()
    {
        var (found, contDat) = "Customer=Acme Rolling\r\nserialnumber = CL-100234\r\n".TryParse();

        Assert.True(found);
        Assert.Equal("CL-100234", contDat.SerialNumber);
    }

    [Theory]
    [InlineData("Customer=Acme Rolling")]
    [InlineData("SerialNumber=")]
    public void TryParse_IsFalseWithoutASerialNumber(string text)
    {
        Assert.False(text.TryParse().Item1);
    }
}
