/// <summary>
/// Collects the resource names of the licensing texts as compile-time constants, grouped by prefix
/// into exception, message and warning entries. Each value is the same string the Strings class
/// passes to its lookups, so a key here and the matching Strings property reach the same entry. The
/// values must match the resource names exactly, spelling included:
/// Message_TaskProcessingSubscriptioLicense is spelled that way in both places, and a changed value
/// would no longer find its entry. Being const, the values are copied into callers when they build,
/// so a change needs those callers rebuilt.
/// </summary>
internal class ResourceKeys
{
    public const string ProductNotLicensedKey = "Exception_ProductNotLicensed";
    public const string PlatformNotLicensedKey = "Exception_PlatformNotLicensed";
    public const string AppIdentifierNotLicensedKey = "Exception_AppIdentifierNotLicensed";
    public const string AppBundleIdentifierNotLicensedKey = "Exception_AppBundleIdentifierNotLicensed";
    public const string LicenseKeySignatureInvalidKey = "Exception_LicenseKeySignatureInvalid";
    public const string LicenseDecoderErrorKey = "Exception_LicenseDecoderError";
    public const string LicenseContainerVersionInvalidKey = "Exception_LicenseContainerVersionInvalid";
    public const string LicenseVersionInvalidKey = "Exception_LicenseVersionInvalid";
    public const string LicenseFormatInvalidKey = "Exception_LicenseFormatInvalid";
    public const string LicenseDecoderUnknownErrorKey = "Exception_LicenseDecoderUnknownError";
    public const string LicenseKeyExpiredKey = "Exception_LicenseKeyExpired";
    public const string ProductBuildTimeInvalidKey = "Exception_ProductBuildTimeInvalid";
    public const string ProductBuildExpiredKey = "Exception_ProductBuildExpired";
    public const string LicenseKeyTypeExpectedRuntimeKey = "Exception_LicenseKeyTypeExpectedRuntime";
    public const string LicenseKeyTypeExpectedSdkKey = "Exception_LicenseKeyTypeExpectedSdk";
    public const string MissingCynoNorLicenseKeyForProductKey = "Exception_MissingCynoNorLicenseKeyForProduct";
    public const string MissingCynoNorLicenseKeyKey = "Exception_MissingCynoNorLicenseKey";
    public const string TicketVersionInvalidKey = "Exception_TicketVersionInvalid";
    public const string TaskEmptySubscriptionLicenseKeyKey = "Exception_TaskEmptySubscriptionLicenseKey";
    public const string MessageTaskProcessingSubscriptionLicenseKey = "Message_TaskProcessingSubscriptioLicense";
    public const string MessageTaskFoundOfflineSubscriptionLicenseKey = "Message_TaskFoundOfflineSubscriptionLicense";
    public const string MessageTaskFoundOnlineSubscriptionLicenseKey = "Message_TaskFoundOnlineSubscriptionLicense";
    public const string TaskSubscriptionLicenseFormatInvalidKey = "Exception_TaskSubscriptionLicenseFormatInvalid";
    public const string TaskOnlineTicketInvalidKey = "Exception_TaskOnlineTicketInvalid";
    public const string TaskOnlineTicketHttpErrorKey = "Exception_TaskOnlineTicketHttpError";
    public const string TaskOnlineTicketPortalErrorKey = "Exception_TaskOnlineTicketPortalError";
    public const string TaskOnlineTicketResponseInvalidKey = "Exception_TaskOnlineTicketResponseInvalid";
    public const string TaskSubscriptionTicketErrorKey = "Exception_TaskSubscriptionTicketError";
    public const string TaskSubscriptionTicketUnknownErrorKey = "Exception_TaskSubscriptionTicketUnknownError";
    public const string TaskNoValidSubscriptionLicensesKey = "Exception_TaskNoValidSubscriptionLicenses";
    public const string TaskMissingProductsInSubscriptionLicensesKey = "Exception_TaskMissingProductsInSubscriptionLicenses";
    public const string WarningTaskMissingProductsOutdatedOfflineKeyKey = "Warning_TaskMissingProductsOutdatedOfflineKey";
    public const string MessageTaskMissingProductInvalidatingOnlineKeysKey = "Message_TaskMissingProductInvalidatingOnlineKeys";
}
