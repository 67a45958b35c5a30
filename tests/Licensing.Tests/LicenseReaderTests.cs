/*
 * Checks LicenseReader's refusals, the test-host name check and the selection of the subscription
 * from a license's product entries. Each bad license must throw a LicenseException whose message
 * is exactly the expected string.
 */
using CynoNor.Licensing;

namespace Licensing.Tests;

public class LicenseReaderTests
{
    /// <summary>
    /// Both container cases come from TestSupport.UnsignedLicense with a single version field
    /// raised to 2; the third case expects the decoder's generic error.
    /// </summary>
    public static TheoryData<string, string> BadLicenses => new()
    {
        { TestSupport.UnsignedLicense(containerVersion: 2), Strings.LicenseContainerVersionInvalid },
        { TestSupport.UnsignedLicense(payloadVersion: 2), Strings.LicenseVersionInvalid },
        { "AQAAAA==", Strings.LicenseDecoderUnknownError },
    };

    [Theory]
    [MemberData(nameof(BadLicenses))]
    public void ReadLicense_RefusesWithItsError(string license, string message)
    {
        var error = Assert.Throws<LicenseException>(() => LicenseReader.ReadLicense(license, LicensePublicKeyHolder.PublicKey));
        Assert.Equal(message, error.Message);
    }

    [Fact]
    public void TestHostDetector_MatchesWholeNamesIgnoringCase()
    {
        // Names match only as whole names, with case ignored, so "testhost.x86" does not count;
        // null returns false rather than throwing.
        Assert.True(TestHostDetector.IsTestHost("TestHost"));
        Assert.True(TestHostDetector.IsTestHost("resharpertestrunner"));
        Assert.False(TestHostDetector.IsTestHost("testhost.x86"));
        Assert.False(TestHostDetector.IsTestHost(null!));
    }

    [Fact]
    public void TryGetSubscription_KeepsTheHighestProductEntry()
    {
        var license = new LicenseInformation();
        // A license with no products has no subscription.
        Assert.False(license.TryGetSubscription(out _));

        // Unknown, non-product and bare entries are skipped, and Business outranks indie; casting
        // the enum gives the product name "product:business".
        license.Products = ["usage:sdk", "product:indie", (ProductEntry)AvaloniaLicenseSubscription.Business, "product:nonsense", "Business"];
        Assert.True(license.TryGetSubscription(out var subscription));
        Assert.Equal(AvaloniaLicenseSubscription.Business, subscription);
        Assert.Equal("product:business", license.Products[2].ProductName);
    }
}
