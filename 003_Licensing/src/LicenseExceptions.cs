// The constructors of the license exceptions whose fields are declared in CynoNor.Licensing.Task.cs.
internal partial class MissingProductException
{
    public MissingProductException(string productName)
    : base(CynoNor.Licensing.Strings.FormatProductNotLicensed(productName))
    {
        this.productName = productName;
    }
}

internal partial class MissingPlatformException
{
    public MissingPlatformException(string platformName)
    : base(CynoNor.Licensing.Strings.FormatPlatformNotLicensed(platformName))
    {
        this.platformName = platformName;
    }
}

internal partial class MissingAppException
{
    // A blank bundle identifier is not part of the check, so the message names the assembly only.
    public MissingAppException(string entryAssemblyName, string bundleIdentifier)
    : base(System.String.IsNullOrWhiteSpace(bundleIdentifier)
        ? CynoNor.Licensing.Strings.FormatAppIdentifierNotLicensed(entryAssemblyName)
        : CynoNor.Licensing.Strings.FormatAppBundleIdentifierNotLicensed(entryAssemblyName, bundleIdentifier))
    {
        this.entryAssemblyName = entryAssemblyName;
        this.bundleIdentifier = bundleIdentifier;
    }
}
