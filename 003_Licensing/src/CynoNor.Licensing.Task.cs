/// <summary>
/// Decodes signed license keys and checks them against the running product, platform, build time
/// and host application. Keys are read from numbered AppContext entries. LicenseReader turns each
/// Base64 key into a LicenseInformation after verifying its RSA-PSS SHA-512 signature against a
/// built-in or caller-given public key, and ValidateProduct or ValidateUsage then check the result.
/// GetLicenseForProduct chains these steps: it loads every runtime key, picks the one with the
/// latest expiry that names the product, and validates it. ProductEntry, PlatformEntry and AppEntry
/// are thin wrappers around strings stored in a key, and the checks report failures as
/// LicenseException or one of its subclasses.
/// </summary>
internal class LicensePublicKeyHolder {
    public const string PublicKey = "AwAAAAEAAQABAACgpUX+q/TJoAJf/mImGZCu/pgM0U8f2C+OrKcPTlyWupxfKlHVAdG9GLXweprpwWFdPvca5/FzffUFugK5EoRG5s9ZsfRo3S1Jh3d2EgIp8F/VE3gEewUdSKARi40HdCaKH2oMzT8tE7mrHFiHV0P+kuBKp418EgOl5R8qTNttXQiXrMxaTW+7YwGAjg3vQ41Ngk2T0QKEAMZZpiGWTz4jKW+V/wAXFGmse2cF8JhRqv4KAN01sxp3A3rUcxmKI0BzeHdsojPDRPk0JgQ9X/9Oa8yvh1ajl2y+W3bHcSDavFe448g2qkMViKeRJXA9wng8avRjTfQ+wfKFc+scJlH4";
}

/// <summary>
/// One application a license may be bound to: an entry assembly name, which ValidateApp compares
/// ignoring case, and a macOS bundle id, which it compares exactly.
/// </summary>
internal class AppEntry {
    private string entryAssemblyName;
    private string macOSAppId;

    public string EntryAssemblyName
    {
        get
        {
            return this.entryAssemblyName;
        }

        set
        {
            this.entryAssemblyName = value;
        }
    }

    public string MacOSAppId
    {
        get
        {
            return this.macOSAppId;
        }

        set
        {
            this.macOSAppId = value;
        }
    }

    /// <summary>
    /// Builds "{ EntryAssemblyName = A, MacOSAppId = B }", leaving out null parts and adding the
    /// comma only when both are present; with both null the result is "{  }".
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("{ ");
        if (this.EntryAssemblyName != null)
        {
            builder.Append("EntryAssemblyName = " + this.EntryAssemblyName);
        }

        if (this.MacOSAppId != null)
        {
            if (this.EntryAssemblyName != null)
            {
                builder.Append(", ");
            }

            builder.Append("MacOSAppId = " + this.MacOSAppId);
        }

        builder.Append(" }");
        return builder.ToString();
    }
}

/// <summary>
/// Decoded content of one license key together with the checks run against it; ReadLicense fills
/// every field, while a default instance has an empty licensee and empty lists.
/// </summary>
internal class LicenseInformation
{
    /// <summary>
    /// Starts as an empty string, so a default instance reports no null licensee unless one is
    /// assigned.
    /// </summary>
    private string licensee = "";

    private long id;

    /// <summary>
    /// Null means the key never expires; ReadTimestamp yields null when the stored second count is
    /// zero.
    /// </summary>
    private System.Nullable < System.DateTimeOffset > expiresAt;

    /// <summary>
    /// Null means no limit on build time; when set, it is the latest build timestamp the key
    /// accepts.
    /// </summary>
    private System.Nullable < System.DateTimeOffset > maximumBuildTimestamp;

    /// <summary>
    /// Names are compared exactly with ==; names starting with "product:" also encode a
    /// subscription level read by TryGetSubscription, and "usage:runtime" marks a runtime key for
    /// ValidateProduct.
    /// </summary>
    private System.Collections.Generic.List<ProductEntry> products = new System.Collections.Generic.List<ProductEntry>();

    /// <summary>
    /// Matched against the requested platform; the entry "any" matches every platform.
    /// </summary>
    private System.Collections.Generic.List<PlatformEntry> platforms = new System.Collections.Generic.List<PlatformEntry>();

    /// <summary>
    /// Empty means the key is not tied to any application; see ValidateApp.
    /// </summary>
    private System.Collections.Generic.List<AppEntry> apps = new System.Collections.Generic.List<AppEntry>();

    public long Id
    {
        get
        {
            return this.id;
        }

        set
        {
            this.id = value;
        }
    }

    public string Licensee
    {
        get
        {
            return this.licensee;
        }

        set
        {
            this.licensee = value;
        }
    }

    public System.Nullable < System.DateTimeOffset > ExpiresAt
    {
        get
        {
            return this.expiresAt;
        }

        set
        {
            this.expiresAt = value;
        }
    }

    public System.Nullable < System.DateTimeOffset > MaximumBuildTimestamp
    {
        get
        {
            return this.maximumBuildTimestamp;
        }

        set
        {
            this.maximumBuildTimestamp = value;
        }
    }

    public System.Collections.Generic.List<ProductEntry> Products
    {
        get
        {
            return this.products;
        }

        set
        {
            this.products = value;
        }
    }

    public System.Collections.Generic.List<PlatformEntry> Platforms
    {
        get
        {
            return this.platforms;
        }

        set
        {
            this.platforms = value;
        }
    }

    public System.Collections.Generic.List<AppEntry> Apps
    {
        get
        {
            return this.apps;
        }

        set
        {
            this.apps = value;
        }
    }

    /// <summary>
    /// Picks the highest subscription named by the products. Each name must start with "product:",
    /// and the remainder is parsed ignoring case, so names written in lower case by the implicit
    /// conversion from the enum parse back. Other names, such as "usage:runtime", are skipped.
    /// Returns false when nothing parsed above the default value, and subscription then stays the
    /// default.
    /// </summary>
    public bool TryGetSubscription(out CynoNor.Licensing.AvaloniaLicenseSubscription subscription)
    {
        subscription = default(CynoNor.Licensing.AvaloniaLicenseSubscription);
        foreach (ProductEntry product in this.Products)
        {
            CynoNor.Licensing.AvaloniaLicenseSubscription parsed;
            // The larger enum value wins, so of two subscription entries the one with the greater
            // underlying number is kept; Enum.TryParse also accepts numeric text, so "product:2"
            // yields the value 2.
            if (product.ProductName != null && product.ProductName.StartsWith("product:") && System.Enum.TryParse < CynoNor.Licensing.AvaloniaLicenseSubscription > (product.ProductName.Substring("product:".Length), true, out parsed) && parsed > subscription)
            {
                subscription = parsed;
            }
        }

        return subscription != default(CynoNor.Licensing.AvaloniaLicenseSubscription);
    }

    /// <summary>
    /// Falls back to the built-in public key when none is given and passes the work to
    /// LicenseReader.ReadLicense, which throws LicenseException for a malformed or wrongly signed
    /// key.
    /// </summary>
    public static LicenseInformation Parse(string licenseKey, string publicKey = null)
    {
        return LicenseReader.ReadLicense(licenseKey, publicKey ?? "AwAAAAEAAQABAACgpUX+q/TJoAJf/mImGZCu/pgM0U8f2C+OrKcPTlyWupxfKlHVAdG9GLXweprpwWFdPvca5/FzffUFugK5EoRG5s9ZsfRo3S1Jh3d2EgIp8F/VE3gEewUdSKARi40HdCaKH2oMzT8tE7mrHFiHV0P+kuBKp418EgOl5R8qTNttXQiXrMxaTW+7YwGAjg3vQ41Ngk2T0QKEAMZZpiGWTz4jKW+V/wAXFGmse2cF8JhRqv4KAN01sxp3A3rUcxmKI0BzeHdsojPDRPk0JgQ9X/9Oa8yvh1ajl2y+W3bHcSDavFe448g2qkMViKeRJXA9wng8avRjTfQ+wfKFc+scJlH4");
    }

    /// <summary>
    /// Loads every runtime key and throws when none is configured. It then chooses among the keys
    /// that list the product by exact name, validates the chosen key, and returns it. Only the
    /// chosen key is validated: if ValidateProduct throws, no other key is tried.
    /// </summary>
    public static LicenseInformation GetLicenseForProduct(string product, System.DateTimeOffset buildTimestamp, string publicKey = null)
    {
        System.Collections.Generic.IReadOnlyCollection<LicenseInformation> licenses = LicenseInformation.LoadFromRuntimeKeys(publicKey);
        if (licenses.Count == 0)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.MissingCynoNorLicenseKey);
        }

        // Sorts by ExpiresAt, latest first, with a missing expiry treated as MinValue, so any key
        // with an expiry comes before one without. For example, keys expiring at A < B that both
        // name the product give B. The sort is stable, so ties keep the AppContext index order.
        LicenseInformation license = System.Linq.Enumerable.FirstOrDefault < LicenseInformation > (System.Linq.Enumerable.OrderByDescending < LicenseInformation, System.DateTimeOffset > (licenses, (LicenseInformation candidate) =>
        {
            System.Nullable < System.DateTimeOffset > expires = candidate.ExpiresAt;
            if (!expires.HasValue)
            {
                return System.DateTimeOffset.MinValue;
            }

            return expires.GetValueOrDefault();
        }
        ), (LicenseInformation candidate) =>
        {
            return System.Linq.Enumerable.Any < ProductEntry > (candidate.Products, (ProductEntry entry) =>
            {
                return entry.ProductName == product;
            }
            );
        }
        );
        // No loaded key names the product, although at least one key was loaded.
        if (license == null)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.FormatMissingCynoNorLicenseKeyForProduct(product));
        }

        // Throws rather than returning a flag, so a returned license has passed expiry, build
        // time, product and runtime-usage checks.
        license.ValidateProduct(product, buildTimestamp);
        return license;
    }

    /// <summary>
    /// Checks use of a product on a platform inside a given app. It throws on the first failure in
    /// this order: expiry, build time, product, platform, app. It returns normally only when all
    /// checks pass.
    /// </summary>
    public void ValidateUsage(string product, string platform, string bundleIdentifier, System.Nullable<System.DateTimeOffset> buildTimestamp)
    {
        if (this.ExpiresAt.HasValue)
        {
            if (this.ExpiresAt.Value < System.DateTimeOffset.UtcNow)
            {
                throw new LicenseException(CynoNor.Licensing.Strings.LicenseKeyExpired);
            }
        }

        // When no build timestamp is given the key must carry an expiry; a key with neither fails
        // with ProductBuildTimeInvalid.
        if (!buildTimestamp.HasValue)
        {
            if (!this.ExpiresAt.HasValue)
            {
                throw new LicenseException(CynoNor.Licensing.Strings.ProductBuildTimeInvalid);
            }
        }

        // The build timestamp is compared only when both sides are set; a build exactly at the
        // limit passes because the test is a strict <.
        if (buildTimestamp.HasValue)
        {
            if (this.MaximumBuildTimestamp.HasValue)
            {
                if (this.MaximumBuildTimestamp.Value < buildTimestamp.Value)
                {
                    throw new LicenseException(CynoNor.Licensing.Strings.ProductBuildExpired);
                }
            }
        }

        // Exact, case-sensitive match; with an empty Products list, All returns true, so that case
        // throws as well.
        if (System.Linq.Enumerable.All < ProductEntry > (this.Products, (ProductEntry entry) => {
            return entry.ProductName != product;
        }
        ))
        {
            throw new MissingProductException(product);
        }

        // A platform entry passes if it equals the requested platform or is "any"; an empty
        // Platforms list fails the same way an empty product list does.
        if (System.Linq.Enumerable.All < PlatformEntry > (this.Platforms, (PlatformEntry entry) => {
            return entry.PlatformName != platform && entry.PlatformName != "any";
        }
        ))
        {
            throw new MissingPlatformException(platform);
        }

        // Runs last, so app binding is checked only after product and platform pass.
        this.ValidateApp(bundleIdentifier);
    }

    /// <summary>
    /// Runs the same expiry, build-limit and product checks as ValidateUsage, but the build
    /// timestamp is required, so there is no ProductBuildTimeInvalid case. The key must also list
    /// "usage:runtime". Platform and app are not checked here.
    /// </summary>
    public void ValidateProduct(string product, System.DateTimeOffset buildTimestamp)
    {
        if (this.ExpiresAt.HasValue)
        {
            if (this.ExpiresAt.Value < System.DateTimeOffset.UtcNow)
            {
                throw new LicenseException(CynoNor.Licensing.Strings.LicenseKeyExpired);
            }
        }

        if (this.MaximumBuildTimestamp.HasValue)
        {
            if (this.MaximumBuildTimestamp.Value < buildTimestamp)
            {
                throw new LicenseException(CynoNor.Licensing.Strings.ProductBuildExpired);
            }
        }

        if (System.Linq.Enumerable.All < ProductEntry > (this.Products, (ProductEntry entry) => {
            return entry.ProductName != product;
        }
        ))
        {
            throw new MissingProductException(product);
        }

        // A key that names the product but lacks "usage:runtime" is rejected with
        // LicenseKeyTypeExpectedRuntime.
        if (System.Linq.Enumerable.All < ProductEntry > (this.Products, (ProductEntry entry) => {
            return entry.ProductName != "usage:runtime";
        }
        ))
        {
            throw new LicenseException(CynoNor.Licensing.Strings.LicenseKeyTypeExpectedRuntime);
        }
    }

    /// <summary>
    /// Supplies the name compared with AppEntry.EntryAssemblyName and with the test-host list: the
    /// entry assembly's simple name, or the process name when there is no managed entry assembly.
    /// </summary>
    private string GetEntryAssemblyName()
    {
        System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
        if (entryAssembly != null)
        {
            return entryAssembly.GetName().Name;
        }

        string processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        // Strips a trailing ".exe" in any letter case, e.g. "Tool.EXE" becomes "Tool"; only the
        // check is lower-cased, so the rest keeps its original casing.
        if (processName.ToLowerInvariant().EndsWith(".exe"))
        {
            processName = processName.Substring(0, processName.Length - 4);
        }

        return processName;
    }

    /// <summary>
    /// Reads keys from AppContext entries whose names end in RuntimeKey_ plus 0, 1, 2 and so on. It
    /// stops at the first index that is missing, not a string, or empty. Keys must be numbered
    /// without gaps: with entries 0 and 2, only 0 is read. Each key is parsed at once, so one
    /// malformed key throws out of the whole load. The result may be empty, which
    /// GetLicenseForProduct reports as an error.
    /// </summary>
    internal static System.Collections.Generic.IReadOnlyCollection<LicenseInformation> LoadFromRuntimeKeys(string publicKey = null)
    {
        System.Collections.Generic.List<LicenseInformation> licenses = new System.Collections.Generic.List<LicenseInformation>();
        if (publicKey == null)
        {
            publicKey = "AwAAAAEAAQABAACgpUX+q/TJoAJf/mImGZCu/pgM0U8f2C+OrKcPTlyWupxfKlHVAdG9GLXweprpwWFdPvca5/FzffUFugK5EoRG5s9ZsfRo3S1Jh3d2EgIp8F/VE3gEewUdSKARi40HdCaKH2oMzT8tE7mrHFiHV0P+kuBKp418EgOl5R8qTNttXQiXrMxaTW+7YwGAjg3vQ41Ngk2T0QKEAMZZpiGWTz4jKW+V/wAXFGmse2cF8JhRqv4KAN01sxp3A3rUcxmKI0BzeHdsojPDRPk0JgQ9X/9Oa8yvh1ajl2y+W3bHcSDavFe448g2qkMViKeRJXA9wng8avRjTfQ+wfKFc+scJlH4";
        }

        for (int index = 0; index < int.MaxValue; index++)
        {
            // The "as string" cast makes a non-string value count as missing and end the loop.
            string runtimeKey = System.AppContext.GetData("CynoNor.Licensing.RuntimeKey_" + index.ToString()) as string;
            if (runtimeKey == null || runtimeKey.Length <= 0)
            {
                break;
            }

            LicenseInformation license = LicenseInformation.Parse(runtimeKey, publicKey);
            licenses.Add(license);
        }

        return licenses;
    }

    /// <summary>
    /// A key with no app entries allows any application, and known test runners pass regardless.
    /// Otherwise at least one entry must match the entry assembly name ignoring case. When a
    /// non-blank bundle identifier is given, that entry's MacOSAppId must also equal it exactly.
    /// For example, an entry ("MyApp", "id.one") accepts assembly "myapp" with a null bundle, but
    /// not with bundle "id.two".
    /// </summary>
    private void ValidateApp(string bundleIdentifier)
    {
        if (this.Apps.Count == 0)
        {
            return;
        }

        string entryAssemblyName = this.GetEntryAssemblyName();
        if (TestHostDetector.IsTestHost(entryAssemblyName))
        {
            return;
        }

        if (System.Linq.Enumerable.All < AppEntry > (this.Apps, (AppEntry app) =>
        {
            // Returning true means this entry does not match; All is true, and the exception
            // thrown, only when no entry matches.
            if (!System.String.Equals(app.EntryAssemblyName, entryAssemblyName, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A null or blank bundle identifier skips the MacOSAppId comparison, so only the
            // assembly name has to match.
            if (!System.String.IsNullOrWhiteSpace(bundleIdentifier) && app.MacOSAppId != bundleIdentifier)
            {
                return true;
            }

            return false;
        }
        ))
        {
            throw new MissingAppException(entryAssemblyName, bundleIdentifier);
        }
    }

    /// <summary>
    /// Prints a brace block with one tab-indented "Name = value," line per set field. Null
    /// timestamps and empty lists are left out, and Licensee is always printed last without a
    /// trailing comma.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.AppendLine("AvaloniaLicenseInformation");
        builder.AppendLine("{");
        if (this.ExpiresAt.HasValue)
        {
            builder.Append('\t').AppendLine(System.String.Format("{0} = {1},", "ExpiresAt", this.ExpiresAt));
        }

        if (this.MaximumBuildTimestamp.HasValue)
        {
            builder.Append('\t').AppendLine(System.String.Format("{0} = {1},", "MaximumBuildTimestamp", this.MaximumBuildTimestamp));
        }

        if (this.Products.Count > 0)
        {
            builder.Append('\t').Append("Products = [ ");
            for (int productIndex = 0; productIndex < this.Products.Count; productIndex++)
            {
                if (productIndex != 0)
                {
                    builder.Append(", ");
                }

                // The cast uses ProductEntry's implicit conversion to print the bare name.
                builder.Append((string)this.Products[productIndex]);
            }

            builder.AppendLine(" ],");
        }

        if (this.Platforms.Count > 0)
        {
            builder.Append('\t').Append("Platforms = [ ");
            for (int platformIndex = 0; platformIndex < this.Platforms.Count; platformIndex++)
            {
                if (platformIndex != 0)
                {
                    builder.Append(", ");
                }

                builder.Append((string)this.Platforms[platformIndex]);
            }

            builder.AppendLine(" ],");
        }

        if (this.Apps.Count > 0)
        {
            builder.Append('\t').Append("Apps = [ ");
            for (int appIndex = 0; appIndex < this.Apps.Count; appIndex++)
            {
                if (appIndex != 0)
                {
                    builder.Append(", ");
                }

                // AppEntry has no string conversion, so Append uses its ToString, giving one "{
                // EntryAssemblyName = ... }" group per app.
                builder.Append(this.Apps[appIndex]);
            }

            builder.AppendLine(" ],");
        }

        builder.Append('\t').AppendLine("Licensee = " + this.Licensee);
        builder.Append('}');
        return builder.ToString();
    }
}

/// <summary>
/// Wraps a platform name; the implicit conversions let strings and entries stand in for each other
/// when building lists or printing.
/// </summary>
internal class PlatformEntry
{
    private string platformName;

    public string PlatformName
    {
        get
        {
            return this.platformName;
        }

        set
        {
            this.platformName = value;
        }
    }

    public override string ToString()
    {
        return this.PlatformName;
    }

    public static implicit operator string(PlatformEntry product)
    {
        return product.PlatformName;
    }

    public static implicit operator PlatformEntry(string product)
    {
        return new PlatformEntry(){ PlatformName = product};
    }
}

/// <summary>
/// Wraps a product name stored in a key. The static entries are fixed names built through the
/// implicit string conversion, and a subscription value converts to a "product:" name.
/// </summary>
internal class ProductEntry
{
    /// <summary>
    /// Each static getter below returns its one shared instance, created once through operator
    /// ProductEntry(string).
    /// </summary>
    private static readonly ProductEntry developerTools = "avalonia-developer-tools";

    private static readonly ProductEntry parcel = "avalonia-parcel";

    private static readonly ProductEntry vsExtension = "avalonia-vs-ext";

    private static readonly ProductEntry previewer = "avalonia-previewer";

    private static readonly ProductEntry parcelConsole = "avalonia-parcel-console";

    private static readonly ProductEntry developerToolsConsole = "avalonia-developer-tools-console";

    private static readonly ProductEntry mediaControls = "Avalonia.Controls.Media";

    private static readonly ProductEntry webViewControls = "Avalonia.Controls.WebView";

    private static readonly ProductEntry keyboardControls = "Avalonia.Controls.Keyboard";

    private static readonly ProductEntry markdownControls = "Avalonia.Controls.Markdown";

    private static readonly ProductEntry treeDataGridControls = "Avalonia.Controls.TreeDataGrid";

    private static readonly ProductEntry chartsControls = "Avalonia.Controls.Charts";

    private static readonly ProductEntry pdfViewerControls = "Avalonia.Controls.PdfViewer";

    private static readonly ProductEntry richTextEditorControls = "Avalonia.Controls.RichTextEditor";

    private string productName;

    public string ProductName
    {
        get
        {
            return this.productName;
        }

        set
        {
            this.productName = value;
        }
    }

    public static ProductEntry DeveloperTools
    {
        get
        {
            return ProductEntry.developerTools;
        }
    }

    public static ProductEntry Parcel
    {
        get
        {
            return ProductEntry.parcel;
        }
    }

    public static ProductEntry VsExtension
    {
        get
        {
            return ProductEntry.vsExtension;
        }
    }

    public static ProductEntry Previewer
    {
        get
        {
            return ProductEntry.previewer;
        }
    }

    public static ProductEntry ParcelConsole
    {
        get
        {
            return ProductEntry.parcelConsole;
        }
    }

    public static ProductEntry DeveloperToolsConsole
    {
        get
        {
            return ProductEntry.developerToolsConsole;
        }
    }

    public static ProductEntry MediaControls
    {
        get
        {
            return ProductEntry.mediaControls;
        }
    }

    public static ProductEntry WebViewControls
    {
        get
        {
            return ProductEntry.webViewControls;
        }
    }

    public static ProductEntry KeyboardControls
    {
        get
        {
            return ProductEntry.keyboardControls;
        }
    }

    public static ProductEntry MarkdownControls
    {
        get
        {
            return ProductEntry.markdownControls;
        }
    }

    public static ProductEntry TreeDataGridControls
    {
        get
        {
            return ProductEntry.treeDataGridControls;
        }
    }

    public static ProductEntry ChartsControls
    {
        get
        {
            return ProductEntry.chartsControls;
        }
    }

    public static ProductEntry PdfViewerControls
    {
        get
        {
            return ProductEntry.pdfViewerControls;
        }
    }

    public static ProductEntry RichTextEditorControls
    {
        get
        {
            return ProductEntry.richTextEditorControls;
        }
    }

    public override string ToString()
    {
        return this.ProductName;
    }

    public static implicit operator string(ProductEntry product)
    {
        return product.ProductName;
    }

    public static implicit operator ProductEntry(string product)
    {
        return new ProductEntry(){ ProductName = product};
    }

    /// <summary>
    /// Produces "product:" plus the lower-cased enum name, e.g. a member named Xyz becomes
    /// "product:xyz"; TryGetSubscription parses such names back because it ignores case.
    /// </summary>
    public static implicit operator ProductEntry(CynoNor.Licensing.AvaloniaLicenseSubscription subscription)
    {
        return new ProductEntry(){ ProductName = "product:" + subscription.ToString().ToLowerInvariant()};
    }
}

/// <summary>
/// Base type of the failures thrown here; Localizable marks the message as user-facing text, and
/// ReadLicense uses the inner-exception form to keep the underlying decode error.
/// </summary>
internal class LicenseException : System.Exception
{
    public LicenseException([System.ComponentModel.Localizable(true)] string message)
    : base(message)
    {
    }

    public LicenseException([System.ComponentModel.Localizable(true)] string message, System.Exception innerException)
    : base(message, innerException)
    {
    }
}

internal partial class MissingProductException : LicenseException
{
    /// <summary>
    /// Product name passed in when ValidateUsage or ValidateProduct found no exact match in the
    /// key.
    /// </summary>
    private readonly string productName;

    public string ProductName
    {
        get
        {
            return this.productName;
        }
    }
}

internal partial class MissingPlatformException : LicenseException
{
    /// <summary>
    /// Platform requested by ValidateUsage that no entry matched, with no "any" entry present
    /// either.
    /// </summary>
    private readonly string platformName;

    public string PlatformName
    {
        get
        {
            return this.platformName;
        }
    }
}

internal partial class MissingAppException : LicenseException
{
    /// <summary>
    /// Entry assembly name, possibly taken from the process name, that no app entry matched.
    /// </summary>
    private readonly string entryAssemblyName;

    /// <summary>
    /// Bundle identifier given to ValidateUsage; it may be null or blank, in which case only the
    /// assembly name was compared.
    /// </summary>
    private readonly string bundleIdentifier;

    public string EntryAssemblyName
    {
        get
        {
            return this.entryAssemblyName;
        }
    }

    public string BundleIdentifier
    {
        get
        {
            return this.bundleIdentifier;
        }
    }
}

/// <summary>
/// Decodes the binary key format. A key is Base64 of an Int32 container version 1, a
/// length-prefixed gzip payload, and a length-prefixed signature. The payload holds an Int32
/// version 1, an Int64 id, the licensee string, two timestamps, and counted lists of apps (two
/// strings each), platforms and products. Strings use BinaryReader's length-prefixed encoding.
/// </summary>
internal static class LicenseReader
{
    /// <summary>
    /// Zero point for key timestamps, which are stored as UInt32 counts of whole seconds after this
    /// moment.
    /// </summary>
    private static readonly System.DateTimeOffset epoch = new System.DateTimeOffset(2013, 12, 5, 20, 16, 6, 0, default(System.TimeSpan));

    /// <summary>
    /// A LicenseException from an inner step passes through unchanged. Any other exception, such as
    /// EndOfStreamException from a truncated key or InvalidDataException from bad gzip data, is
    /// wrapped as LicenseDecoderUnknownError.
    /// </summary>
    public static LicenseInformation ReadLicense(string licenseKey, string publicKey)
    {
        try
        {
            System.IO.MemoryStream stream;
            try
            {
                // Invalid Base64 gets its own LicenseFormatInvalid message instead of the generic
                // decoder error.
                stream = new System.IO.MemoryStream(System.Convert.FromBase64String(licenseKey));
            }
            catch (System.Exception ex)
            {
                throw new LicenseException(CynoNor.Licensing.Strings.LicenseFormatInvalid, ex);
            }

            using (System.IO.BinaryReader containerReader = new System.IO.BinaryReader(stream))
            {
                if (containerReader.ReadInt32() != 1)
                {
                    throw new LicenseException(CynoNor.Licensing.Strings.LicenseContainerVersionInvalid);
                }

                // Both lengths come from the key itself; ReadBytes returns fewer bytes when the
                // stream is shorter, and a negative length throws and is wrapped by the outer
                // catch.
                byte[] payload = containerReader.ReadBytes(containerReader.ReadInt32());
                byte[] signature = containerReader.ReadBytes(containerReader.ReadInt32());
                // Decompression is read lazily from this stream, while the signature covers the
                // compressed payload bytes rather than the decompressed content.
                System.IO.BinaryReader payloadReader = new System.IO.BinaryReader(new System.IO.Compression.GZipStream(new System.IO.MemoryStream(payload), System.IO.Compression.CompressionMode.Decompress));
                // The inner version is read from the decompressed stream before the signature
                // check, which runs only when that version equals 1.
                if (payloadReader.ReadInt32() == 1)
                {
                    LicenseReader.VerifySignature(payload, signature, publicKey);
                }
                else
                {
                    throw new LicenseException(CynoNor.Licensing.Strings.LicenseVersionInvalid);
                }

                // Object initializers run in written order, which must match the payload layout:
                // id, licensee, expiry, build limit.
                LicenseInformation license = new LicenseInformation(){ Id = payloadReader.ReadInt64(), Licensee = payloadReader.ReadString(), ExpiresAt = LicenseReader.ReadTimestamp(payloadReader), MaximumBuildTimestamp = LicenseReader.ReadTimestamp(payloadReader) };
                int appCount = payloadReader.ReadInt32();
                // The lists are replaced rather than appended to, so the empty defaults from
                // construction are discarded.
                license.Apps = new System.Collections.Generic.List<AppEntry>();
                for (int appIndex = 0; appIndex < appCount; appIndex++)
                {
                    // Each app is two strings read in order: assembly name, then bundle id.
                    license.Apps.Add(new AppEntry(){ EntryAssemblyName = payloadReader.ReadString(), MacOSAppId = payloadReader.ReadString()});
                }

                int platformCount = payloadReader.ReadInt32();
                license.Platforms = new System.Collections.Generic.List<PlatformEntry>();
                for (int platformIndex = 0; platformIndex < platformCount; platformIndex++)
                {
                    license.Platforms.Add(new PlatformEntry(){ PlatformName = payloadReader.ReadString()});
                }

                int productCount = payloadReader.ReadInt32();
                license.Products = new System.Collections.Generic.List<ProductEntry>();
                for (int productIndex = 0; productIndex < productCount; productIndex++)
                {
                    license.Products.Add(new ProductEntry(){ ProductName = payloadReader.ReadString()});
                }

                return license;
            }
        }
        catch (LicenseException)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.LicenseDecoderUnknownError, ex);
        }
    }

    /// <summary>
    /// Loads RSACng by name from System.Core and creates it through reflection; GetType with true
    /// throws if the type cannot be found.
    /// </summary>
    private static System.Security.Cryptography.RSA CreateCngRsa()
    {
        return (System.Security.Cryptography.RSA)System.Activator.CreateInstance(System.Reflection.Assembly.Load("System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089").GetType("System.Security.Cryptography.RSACng", true));
    }

    private static void VerifySignature(byte[] data, byte[] signature, string publicKey)
    {
        // Uses the CNG implementation on Windows under .NET Framework and RSA.Create everywhere
        // else; the using block disposes it after the one check.
        using (System.Security.Cryptography.RSA rsa = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows) && System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework") ? LicenseReader.CreateCngRsa() : System.Security.Cryptography.RSA.Create())
        {
            rsa.ImportParameters(LicenseReader.ReadPublicKeyParameters(publicKey));
            // VerifyData hashes the data with SHA-512 itself, so the raw compressed payload is
            // passed in; a false result becomes LicenseKeySignatureInvalid.
            if (!rsa.VerifyData(data, signature, System.Security.Cryptography.HashAlgorithmName.SHA512, System.Security.Cryptography.RSASignaturePadding.Pss))
            {
                throw new LicenseException(CynoNor.Licensing.Strings.LicenseKeySignatureInvalid);
            }
        }
    }

    /// <summary>
    /// Zero encodes "not set" and becomes null; any other value is seconds after the epoch, e.g.
    /// 86400 gives the epoch plus one day. UInt32 limits the range to about 136 years after the
    /// epoch.
    /// </summary>
    private static System.Nullable<System.DateTimeOffset> ReadTimestamp(System.IO.BinaryReader reader)
    {
        uint seconds = reader.ReadUInt32();
        if (seconds == 0u)
        {
            return default(System.Nullable < System.DateTimeOffset > );
        }

        return new System.Nullable < System.DateTimeOffset > (LicenseReader.epoch.AddSeconds(seconds));
    }

    /// <summary>
    /// The public key is Base64 of an Int32 length and the exponent bytes, followed by an Int32
    /// length and the modulus bytes; only these two parameters are set, which is enough for
    /// verification.
    /// </summary>
    private static System.Security.Cryptography.RSAParameters ReadPublicKeyParameters(string publicKey)
    {
        System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(System.Convert.FromBase64String(publicKey)));

        // Initializer order reads the exponent before the modulus, matching the key layout.
        return new System.Security.Cryptography.RSAParameters(){ Exponent = reader.ReadBytes(reader.ReadInt32()), Modulus = reader.ReadBytes(reader.ReadInt32()) };
    }
}

/// <summary>
/// Recognizes test-runner process names so that ValidateApp skips app binding when running under
/// them.
/// </summary>
internal class TestHostDetector
{
    /// <summary>
    /// Names are lower-cased when stored and again on lookup, because the HashSet uses the default
    /// case-sensitive comparer.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> testHostNames = new System.Collections.Generic.HashSet<string>(System.Linq.Enumerable.Select < string, string > (new string[]{"testhost", "vstest.console", "nunit-console", "nunit3-console", "ReSharperTestRunner"}, (string name) => {
        return name.ToLowerInvariant();
    }
    ));

    public static bool IsTestHost(string processName)
    {
        // Null gives false; only whole names match, e.g. "TestHost" matches but "testhost2" does
        // not.
        return processName != null && TestHostDetector.testHostNames.Contains(processName.ToLowerInvariant());
    }
}
