#pragma warning disable 1591

namespace CynoNor.Licensing {
    
    
    /// <summary>
    ///   Provides localized and formatted string resources.
    /// </summary>
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CynoNor.Licensing.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>Returns the corresponding <see cref="System.Object"/> for the given named resource.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The <see cref="System.Object"/> for the given named resource, if found; <paramref name="defaultValue"/>, otherwise.</returns>
        public static object GetResource(global::System.Globalization.CultureInfo culture, string name, object defaultValue) {
            if (culture == null) {
                culture = Culture;
            }
            global::System.Object value = ResourceManager.GetObject(name, culture);
            if (value == null) {
                return defaultValue;
            }
            return value;
        }

        /// <summary>Returns the corresponding <see cref="System.Object"/> for the given named resource.</summary>
        /// <returns>The <see cref="System.Object"/> for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static object GetResource(global::System.Globalization.CultureInfo culture, string name) {
            return GetResource(culture, name, null);
        }

        /// <summary>Returns the corresponding <see cref="System.Object"/> for the given named resource.</summary>
        /// <returns>The <see cref="System.Object"/> for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static object GetResource(string name) {
            return GetResource(null, name, null);
        }

        /// <summary>Returns the corresponding <see cref="System.Object"/> for the given named resource.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The <see cref="System.Object"/> for the given named resource, if found; <paramref name="defaultValue"/>, otherwise.</returns>
        public static object GetResource(string name, object defaultValue) {
            return GetResource(null, name, defaultValue);
        }

        /// <summary>Returns the corresponding <see cref="System.IO.Stream"/> for the given named resource.</summary>
        /// <returns>The <see cref="System.IO.Stream"/> for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static global::System.IO.Stream GetResourceStream(string name) {
            return GetResourceStream(null, name);
        }

        /// <summary>Returns the corresponding <see cref="System.IO.Stream"/> for the given named resource.</summary>
        /// <returns>The <see cref="System.IO.Stream"/> for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static global::System.IO.Stream GetResourceStream(global::System.Globalization.CultureInfo culture, string name) {
            if (culture == null) {
                culture = Culture;
            }
            return ResourceManager.GetStream(name, culture);
        }

        /// <summary>Returns the corresponding localized string for the given named resource.</summary>
        /// <returns>The localized string for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static string GetFormattedResource(global::System.Globalization.CultureInfo culture, string name) {
            return GetFormattedResource(culture, name, null);
        }

        /// <summary>Returns the corresponding localized string for the given named resource, formatted with the given <paramref name="args"/>.</summary>
        /// <returns>The localized string for the given named resource (formatted with the given <paramref name="args"/>, if any), if found; <c>null</c>, otherwise.</returns>
        public static string GetFormattedResource(global::System.Globalization.CultureInfo culture, string name, params object[] args) {
            if (culture == null) {
                culture = Culture;
            }
            string format = ResourceManager.GetString(name, culture);
            if (format == null) {
                return null;
            }
            if (args != null) {
                return string.Format(culture, format, args);
            }
            
            return format;
        }

        /// <summary>Returns the corresponding localized string for the given named resource, formatted with the given <paramref name="args"/>.</summary>
        /// <returns>The localized string for the given named resource (formatted with the given <paramref name="args"/>, if any), if found; <c>null</c>, otherwise.</returns>
        public static string GetFormattedResource(string name, params object[] args) {
            return GetFormattedResource(null, name, args);
        }

        /// <summary>Returns the corresponding localized string for the given named resource.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The localized string for the given named resource, if found; <paramref name="defaultValue"/> (or <c>null</c>), otherwise.</returns>
        public static string GetFormattedResource(string name, string defaultValue) {
            return GetFormattedResourceOrFallback(null, name, defaultValue, null);
        }

        /// <summary>Returns the corresponding localized string for the given named resource.</summary>
        /// <returns>The localized string for the given named resource, if found; <c>null</c>, otherwise.</returns>
        public static string GetResourceString(string name) {
            return GetFormattedResourceOrFallback(null, name, null, null);
        }

        /// <summary>Returns the corresponding localized string for the given named resource.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The localized string for the given named resource, if found; <paramref name="defaultValue"/> (or <c>null</c>), otherwise.</returns>
        public static string GetFormattedResourceOrFallback(global::System.Globalization.CultureInfo culture, string name, string defaultValue) {
            return GetFormattedResourceOrFallback(culture, name, defaultValue, null);
        }

        /// <summary>Returns the corresponding localized string for the given named resource, formatted with the given <paramref name="args"/>.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The localized string for the given named resource (formatted with the given <paramref name="args"/>, if any), if found; <paramref name="defaultValue"/> (or <c>null</c>), otherwise.</returns>
        public static string GetFormattedResourceOrFallback(global::System.Globalization.CultureInfo culture, string name, string defaultValue, params object[] args) {
            if (culture == null) {
                culture = Culture;
            }
            string format = ResourceManager.GetString(name, culture);
            if (format == null) {
                if (defaultValue == null || args == null) {
                    return defaultValue;
                }
                
                return string.Format(culture, defaultValue, args);
            }
            if (args != null) {
                return string.Format(culture, format, args);
            }
            
            return format;
        }

        /// <summary>Returns the corresponding localized string for the given named resource, formatted with the given <paramref name="args"/>.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The localized string for the given named resource (formatted with the given <paramref name="args"/>, if any), if found; <paramref name="defaultValue"/> (or <c>null</c>), otherwise.</returns>
        public static string GetFormattedResourceOrFallback(string name, string defaultValue, params object[] args) {
            return GetFormattedResourceOrFallback(null, name, defaultValue, args);
        }

        /// <summary>Returns the corresponding localized string for the given named resource.<para/>Default value: <paramref name="defaultValue"/>.</summary>
        /// <returns>The localized string for the given named resource, if found; <paramref name="defaultValue"/> (or <c>null</c>), otherwise.</returns>
        public static string GetFormattedResourceOrFallback(string name, string defaultValue) {
            return GetFormattedResourceOrFallback(null, name, defaultValue, null);
        }

        public static string AppBundleIdentifierNotLicensed
        {
            get
            {
                return GetResourceString("Exception_AppBundleIdentifierNotLicensed");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.
        /// </summary>
        /// <returns>The value of <see cref="AppBundleIdentifierNotLicensed"/> formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.</returns>
        public static string FormatAppBundleIdentifierNotLicensed(global::System.Globalization.CultureInfo culture, object arg0, object arg1) {
            return GetFormattedResource(culture, "Exception_AppBundleIdentifierNotLicensed", arg0, arg1);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.
        /// </summary>
        /// <returns>The value of <see cref="AppBundleIdentifierNotLicensed"/> formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.</returns>
        public static string FormatAppBundleIdentifierNotLicensed(object arg0, object arg1) {
            return GetFormattedResource("Exception_AppBundleIdentifierNotLicensed", arg0, arg1);
        }
        
        public static string AppIdentifierNotLicensed
        {
            get
            {
                return GetResourceString("Exception_AppIdentifierNotLicensed");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="AppIdentifierNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatAppIdentifierNotLicensed(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_AppIdentifierNotLicensed", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="AppIdentifierNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatAppIdentifierNotLicensed(object arg0) {
            return GetFormattedResource("Exception_AppIdentifierNotLicensed", arg0);
        }
        
        public static string LicenseContainerVersionInvalid
        {
            get
            {
                return GetResourceString("Exception_LicenseContainerVersionInvalid");
            }
        }
        
        public static string LicenseDecoderError
        {
            get
            {
                return GetResourceString("Exception_LicenseDecoderError");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="LicenseDecoderError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatLicenseDecoderError(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_LicenseDecoderError", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="LicenseDecoderError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatLicenseDecoderError(object arg0) {
            return GetFormattedResource("Exception_LicenseDecoderError", arg0);
        }
        
        public static string LicenseDecoderUnknownError
        {
            get
            {
                return GetResourceString("Exception_LicenseDecoderUnknownError");
            }
        }
        
        public static string LicenseFormatInvalid
        {
            get
            {
                return GetResourceString("Exception_LicenseFormatInvalid");
            }
        }
        
        public static string LicenseKeyExpired
        {
            get
            {
                return GetResourceString("Exception_LicenseKeyExpired");
            }
        }
        
        public static string LicenseKeySignatureInvalid
        {
            get
            {
                return GetResourceString("Exception_LicenseKeySignatureInvalid");
            }
        }
        
        public static string LicenseKeyTypeExpectedRuntime
        {
            get
            {
                return GetResourceString("Exception_LicenseKeyTypeExpectedRuntime");
            }
        }
        
        public static string LicenseKeyTypeExpectedSdk
        {
            get
            {
                return GetResourceString("Exception_LicenseKeyTypeExpectedSdk");
            }
        }
        
        public static string LicenseVersionInvalid
        {
            get
            {
                return GetResourceString("Exception_LicenseVersionInvalid");
            }
        }
        
        public static string MissingCynoNorLicenseKey
        {
            get
            {
                return GetResourceString("Exception_MissingCynoNorLicenseKey");
            }
        }
        
        public static string MissingCynoNorLicenseKeyForProduct
        {
            get
            {
                return GetResourceString("Exception_MissingCynoNorLicenseKeyForProduct");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="MissingCynoNorLicenseKeyForProduct"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatMissingCynoNorLicenseKeyForProduct(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_MissingCynoNorLicenseKeyForProduct", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="MissingCynoNorLicenseKeyForProduct"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatMissingCynoNorLicenseKeyForProduct(object arg0) {
            return GetFormattedResource("Exception_MissingCynoNorLicenseKeyForProduct", arg0);
        }
        
        public static string PlatformNotLicensed
        {
            get
            {
                return GetResourceString("Exception_PlatformNotLicensed");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="PlatformNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatPlatformNotLicensed(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_PlatformNotLicensed", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="PlatformNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatPlatformNotLicensed(object arg0) {
            return GetFormattedResource("Exception_PlatformNotLicensed", arg0);
        }
        
        public static string ProductBuildExpired
        {
            get
            {
                return GetResourceString("Exception_ProductBuildExpired");
            }
        }
        
        public static string ProductBuildTimeInvalid
        {
            get
            {
                return GetResourceString("Exception_ProductBuildTimeInvalid");
            }
        }
        
        public static string ProductNotLicensed
        {
            get
            {
                return GetResourceString("Exception_ProductNotLicensed");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="ProductNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatProductNotLicensed(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_ProductNotLicensed", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="ProductNotLicensed"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatProductNotLicensed(object arg0) {
            return GetFormattedResource("Exception_ProductNotLicensed", arg0);
        }
        
        public static string TaskEmptySubscriptionLicenseKey
        {
            get
            {
                return GetResourceString("Exception_TaskEmptySubscriptionLicenseKey");
            }
        }
        
        public static string TaskMissingProductsInSubscriptionLicenses
        {
            get
            {
                return GetResourceString("Exception_TaskMissingProductsInSubscriptionLicenses");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskMissingProductsInSubscriptionLicenses"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskMissingProductsInSubscriptionLicenses(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_TaskMissingProductsInSubscriptionLicenses", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskMissingProductsInSubscriptionLicenses"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskMissingProductsInSubscriptionLicenses(object arg0) {
            return GetFormattedResource("Exception_TaskMissingProductsInSubscriptionLicenses", arg0);
        }
        
        public static string TaskNoValidSubscriptionLicenses
        {
            get
            {
                return GetResourceString("Exception_TaskNoValidSubscriptionLicenses");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskNoValidSubscriptionLicenses"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskNoValidSubscriptionLicenses(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_TaskNoValidSubscriptionLicenses", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskNoValidSubscriptionLicenses"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskNoValidSubscriptionLicenses(object arg0) {
            return GetFormattedResource("Exception_TaskNoValidSubscriptionLicenses", arg0);
        }
        
        public static string TaskOnlineTicketHttpError
        {
            get
            {
                return GetResourceString("Exception_TaskOnlineTicketHttpError");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskOnlineTicketHttpError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskOnlineTicketHttpError(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_TaskOnlineTicketHttpError", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskOnlineTicketHttpError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskOnlineTicketHttpError(object arg0) {
            return GetFormattedResource("Exception_TaskOnlineTicketHttpError", arg0);
        }
        
        public static string TaskOnlineTicketInvalid
        {
            get
            {
                return GetResourceString("Exception_TaskOnlineTicketInvalid");
            }
        }
        
        public static string TaskOnlineTicketPortalError
        {
            get
            {
                return GetResourceString("Exception_TaskOnlineTicketPortalError");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskOnlineTicketPortalError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskOnlineTicketPortalError(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_TaskOnlineTicketPortalError", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskOnlineTicketPortalError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskOnlineTicketPortalError(object arg0) {
            return GetFormattedResource("Exception_TaskOnlineTicketPortalError", arg0);
        }
        
        public static string TaskOnlineTicketResponseInvalid
        {
            get
            {
                return GetResourceString("Exception_TaskOnlineTicketResponseInvalid");
            }
        }
        
        public static string TaskSubscriptionLicenseFormatInvalid
        {
            get
            {
                return GetResourceString("Exception_TaskSubscriptionLicenseFormatInvalid");
            }
        }
        
        public static string TaskSubscriptionTicketError
        {
            get
            {
                return GetResourceString("Exception_TaskSubscriptionTicketError");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskSubscriptionTicketError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskSubscriptionTicketError(global::System.Globalization.CultureInfo culture, object arg0) {
            return GetFormattedResource(culture, "Exception_TaskSubscriptionTicketError", arg0);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskSubscriptionTicketError"/> formatted with the given <paramref name="arg0"/>.</returns>
        public static string FormatTaskSubscriptionTicketError(object arg0) {
            return GetFormattedResource("Exception_TaskSubscriptionTicketError", arg0);
        }
        
        public static string TaskSubscriptionTicketUnknownError
        {
            get
            {
                return GetResourceString("Exception_TaskSubscriptionTicketUnknownError");
            }
        }
        
        /// <summary>
        /// Returns the corresponding localized string for the named resource with the given culture and formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskSubscriptionTicketUnknownError"/> formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.</returns>
        public static string FormatTaskSubscriptionTicketUnknownError(global::System.Globalization.CultureInfo culture, object arg0, object arg1) {
            return GetFormattedResource(culture, "Exception_TaskSubscriptionTicketUnknownError", arg0, arg1);
        }

        /// <summary>
        /// Returns the corresponding localized string for the named resource formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.
        /// </summary>
        /// <returns>The value of <see cref="TaskSubscriptionTicketUnknownError"/> formatted with the given <paramref name="arg0"/> and <paramref name="arg1"/>.</returns>
        public static string FormatTaskSubscriptionTicketUnknownError(object arg0, object arg1) {
            return GetFormattedResource("Exception_TaskSubscriptionTicketUnknownError", arg0, arg1);
        }
        
        public static string TicketVersionInvalid
        {
            get
            {
                return GetResourceString("Exception_TicketVersionInvalid");
            }
        }
        
        public static string MessageTaskFoundOfflineSubscriptionLicense
        {
            get
            {
                return GetResourceString("Message_TaskFoundOfflineSubscriptionLicense");
            }
        }
        
        public static string MessageTaskFoundOnlineSubscriptionLicense
        {
            get
            {
                return GetResourceString("Message_TaskFoundOnlineSubscriptionLicense");
            }
        }
        
        public static string MessageTaskMissingProductInvalidatingOnlineKeys
        {
            get
            {
                return GetResourceString("Message_TaskMissingProductInvalidatingOnlineKeys");
            }
        }
        
        public static string MessageTaskProcessingSubscriptionLicense
        {
            get
            {
                return GetResourceString("Message_TaskProcessingSubscriptioLicense");
            }
        }
        
        public static string WarningTaskMissingProductsOutdatedOfflineKey
        {
            get
            {
                return GetResourceString("Warning_TaskMissingProductsOutdatedOfflineKey");
            }
        }
    }
}
