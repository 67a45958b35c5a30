/*
 * Prefixes that ProcessSubscription matches to choose the offline or online path, the base name
 * for emitted runtime options, and an API path.
 */
#nullable enable

namespace CynoNor.Licensing.Task
{
    public static class Consts
    {
        public const string OnlineKeyPrefix = "avln_on_key:v1:";
        public const string OfflineKeyPrefix = "avln_off_key:v1:";
        public const string AvaloniaRuntimeKey = "CynoNor.Licensing.RuntimeKey";
        public const string AvaloniaLicensingApiPath = "/api/v1/licensing/activation-tickets/libraries/general";
    }
}
