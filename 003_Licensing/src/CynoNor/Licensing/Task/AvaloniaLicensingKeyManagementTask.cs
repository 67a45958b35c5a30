/*
 * Runs as a build task that validates SDK license keys, requires that together they cover every
 * listed product, and outputs their runtime keys as host configuration options. Execute passes
 * each key to ProcessSubscription. That method splits offline keys locally or resolves online keys
 * through TicketResolver, then checks the signed payload with ValidateSignature. If products are
 * still missing, online keys are resolved again with the cache bypassed before the final check.
 * SetLicensingParameters must be called before Execute to take effect; otherwise each key gets
 * fresh default parameters. Diagnostics go through BuildEngine, and nothing is logged when it is
 * unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

#nullable enable

namespace CynoNor.Licensing.Task
{
    public class AvaloniaLicensingKeyManagementTask : ITask
    {
        /// <summary>
        /// Used only as the file name in reported errors and warnings; null or empty is allowed.
        /// </summary>
        public string ProjectPath { get; set; } = "";
        /// <summary>
        /// Product names that the valid keys must cover between them, matched exactly against each
        /// ItemSpec.
        /// </summary>
        [Required] public ITaskItem[] Products { get; set; } = Array.Empty<ITaskItem>();
        [Required] public ITaskItem[] LicenseKeys { get; set; } = Array.Empty<ITaskItem>();
        [Required] public ITaskItem[] RuntimeHostConfigurationOptions { get; set; } = Array.Empty<ITaskItem>();
        /// <summary>
        /// Both output arrays are assigned only after the no-valid-key check passes, so an early
        /// failure leaves them null; the removal list is always empty.
        /// </summary>
        [Output] public ITaskItem[] RemoveRuntimeHostConfigurationOptions { get; set; } = null!;
        [Output] public ITaskItem[] AddRuntimeHostConfigurationOptions { get; set; } = null!;
        /// <summary>
        /// The license subscription resolved for the current project.
        /// </summary>
        [Output] public string? ResolvedSubscription { get; set; }

        public IBuildEngine BuildEngine { get; set; } = null!;
        public ITaskHost HostObject { get; set; } = null!;

        /// <summary>
        /// Null until SetLicensingParameters is called; ProcessSubscription then falls back to a
        /// new default instance.
        /// </summary>
        private LicensingParameters? _parameters;

        public void SetLicensingParameters(LicensingParameters parameters)
        {
            _parameters = parameters;
        }

        public bool Execute()
        {
            // Keyed by the packed license key, so a key listed twice is processed twice but yields
            // one entry and one output option.
            var validSubscriptions = new Dictionary<string, ProcessedSubscription>();

            foreach (var licenseKey in LicenseKeys)
            {
                var runtimeKey = licenseKey.ItemSpec;
                var processedSubscription = ProcessSubscription(runtimeKey);

                if (processedSubscription != null)
                {
                    validSubscriptions[runtimeKey] = processedSubscription;
                }
            }

            var productsDisplay = string.Join(", ", Products.Select(p => "\"" + p.ItemSpec + "\""));

            // With no valid key but at least one product the task fails here; with no products at
            // all, an empty key list still succeeds.
            if (validSubscriptions.Count == 0 && Products.Length != 0)
            {
                LogError(Strings.FormatTaskNoValidSubscriptionLicenses(productsDisplay));
                return false;
            }

            // Online keys may have come from a cached ticket, so when products are missing each
            // one is resolved again with the cache bypassed and is replaced or dropped depending
            // on the result.
            var missingProductsPreResolve = GetMissingProducts(Products, validSubscriptions.Values);
            if (missingProductsPreResolve.Count > 0)
            {
                var verifySubcription = false;
                // ToArray takes a snapshot, so entries can be replaced or removed while looping.
                foreach (var entry in validSubscriptions.ToArray())
                {
                    if (entry.Value.IsOnline)
                    {
                        // The informational message is logged at most once, and only when at least
                        // one offline key is also present.
                        if (!verifySubcription)
                        {
                            if (validSubscriptions.Any(s => !s.Value.IsOnline))
                            {
                                verifySubcription = true;
                                LogMessage(Strings.MessageTaskMissingProductInvalidatingOnlineKeys);
                            }
                        }
                        var reprocessedSubscription = ProcessSubscription(entry.Key, true);
                        if (reprocessedSubscription != null)
                        {
                            validSubscriptions[entry.Key] = reprocessedSubscription;
                        }
                        else
                        {
                            validSubscriptions.Remove(entry.Key);
                        }
                    }
                }
            }

            // Names take the AvaloniaRuntimeKey constant plus a zero-based index in dictionary
            // order, e.g. two valid keys give suffixes _0 and _1, each carrying its runtime key in
            // Value metadata.
            AddRuntimeHostConfigurationOptions = validSubscriptions.Select((product, index) =>
            {
                var item = new TaskItem($"{Consts.AvaloniaRuntimeKey}_{index}");
                item.SetMetadata("Value", product.Value.RuntimeKey);
                return (ITaskItem)item;
            }).ToArray();
            RemoveRuntimeHostConfigurationOptions = Array.Empty<ITaskItem>();

            // Tiers compare by their enum values, so Indie (2) and Business (4) resolve to
            // Business; with no valid keys DefaultIfEmpty yields 0, which no member uses.
            var maxSubscription = validSubscriptions
                .Values
                .Select(s => s.Subscription)
                .DefaultIfEmpty()
                .Max();

            // A value of 0 means no tier was resolved, so ResolvedSubscription stays null.
            if (maxSubscription != default(AvaloniaLicenseSubscription))
            {
                ResolvedSubscription = maxSubscription.ToString();
            }

            // Recomputed because the reprocessing above may have dropped keys or changed their
            // product lists.
            var missingProductsPostResolve = GetMissingProducts(Products, validSubscriptions.Values);
            if (missingProductsPostResolve.Count > 0)
            {
                // The warning suggests that an offline key may predate the missing product; the
                // error that follows lists the products and the task fails.
                if (validSubscriptions.Any(s => !s.Value.IsOnline))
                {
                    LogWarning(Strings.WarningTaskMissingProductsOutdatedOfflineKey);
                }

                var missingProductsDisplay = string.Join(", ", missingProductsPostResolve);
                LogError(Strings.FormatTaskMissingProductsInSubscriptionLicenses(missingProductsDisplay));
                return false;
            }

            return true;
        }

        // Processes a single license key (online/offline).
        private ProcessedSubscription? ProcessSubscription(string packedKey, bool verifyOnline = false)
        {
            // Returns null after logging an error on every failure path; exceptions from parsing,
            // validation or ticket resolution are caught and reported with a shortened key.
            LogMessage(Strings.MessageTaskProcessingSubscriptionLicense);

            // Processing continues after this error; a blank key matches neither prefix and so
            // also reaches the format error at the end.
            if (string.IsNullOrWhiteSpace(packedKey))
            {
                LogError(Strings.TaskEmptySubscriptionLicenseKey);
            }

            // The with expression copies the record, so filling in the default ApiPath and PubKey
            // never changes _parameters; explicitly set values take precedence.
            var baseParameters = _parameters ?? new LicensingParameters();
            var parameters = baseParameters with
            {
                ApiPath = baseParameters.ApiPath ?? "/api/v1/licensing/activation-tickets/libraries/general",
                PubKey = baseParameters.PubKey ?? "AwAAAAEAAQABAACgpOJ+c/MPuDRg/wDeZAKs/qnZ9T2e6I+UzAgEYdzYkvtaQePZCeS5FOQyizuybIWpXfkg0/IwrpSCfjF5ZvNP4a2LikNb2B9Vv2g8JzSu2U/LU3nSbsVtCCSGh96RdSpZX3cTtY5fZ5tnNQuRE9E+bwOXp160RoLj8S6nJLwgYPpDkAfrIU+4SaWOfx1mN45Szh4O5ZCADFYOxxPGUu7pAB+M/uRPHBpji9pS8TnQgc4CTH97cjt6P3kGwzlZX8IjiOkqgwGYVOu0PxF9X/8Yy0ltz5xrw9t+Q2sGrFYenIm769p9nrYLbIlQPGQ3ciy4eoWfPmS+aaSRh+zsHbZ3",
                TicketsPath = baseParameters.TicketsPath
            };

            if (packedKey.StartsWith(Consts.OfflineKeyPrefix))
            {
                /// Offline License Key Format
                /// prefix:version:signature:payload
                try
                {
                    LogMessage(Strings.MessageTaskFoundOfflineSubscriptionLicense);

                    // The version is part of the prefix constant, so the rest must split into
                    // exactly two parts, signature and payload; any extra colon makes the key
                    // invalid.
                    var packages = packedKey.Substring(Consts.OfflineKeyPrefix.Length).Split(':');
                    if (packages.Length != 2)
                    {
                        LogError(Strings.TaskSubscriptionLicenseFormatInvalid);
                        return null;
                    }

                    var signature = packages[0];
                    var payload = packages[1];

                    // Offline keys need no network; the payload becomes the runtime key and
                    // IsOnline is false.
                    var (products, subscription) = ValidateSignature(parameters, signature);

                    return new ProcessedSubscription(payload, products, false, subscription);
                }
                catch (Exception e)
                {
                    // Only the first 20 characters are shown, e.g. a 50-character key appears as
                    // its first 20 characters followed by an ellipsis.
                    LogAndHandleException(e, $"{packedKey.Substring(0, Math.Min(20, packedKey.Length))}...");
                    return null;
                }
            }

            if (packedKey.StartsWith(Consts.OnlineKeyPrefix))
            {
                /// Online License Key Format
                /// prefix:version:ticketId
                try
                {
                    LogMessage(Strings.MessageTaskFoundOnlineSubscriptionLicense);

                    var resolver = new TicketResolver(parameters);
                    // verifyOnline makes the resolver skip the cached ticket and request a fresh
                    // one.
                    var result = resolver.ResolveTicket(packedKey, verifyOnline);

                    // A ticket past its build expiry is rejected, whether it came from the cache
                    // or the service.
                    if (result.BuildExpiresAt < parameters.Now)
                    {
                        LogError(Strings.LicenseKeyExpired);
                        return null;
                    }

                    if (string.IsNullOrWhiteSpace(result.Identifier) || string.IsNullOrWhiteSpace(result.Subject))
                    {
                        LogError(Strings.TaskSubscriptionLicenseFormatInvalid);
                        return null;
                    }

                    // The ticket's Identifier is the signed SDK payload and is checked the same
                    // way as an offline signature; its Subject becomes the runtime key.
                    var (products, subscription) = ValidateSignature(parameters, result.Identifier);

                    return new ProcessedSubscription(result.Subject, products, true, subscription);
                }
                catch (Exception e)
                {
                    LogAndHandleException(e, $"{packedKey.Substring(0, Math.Min(20, packedKey.Length))}...");
                    return null;
                }
            }

            // Any key with neither prefix, including a blank one, ends here.
            LogError(Strings.TaskSubscriptionLicenseFormatInvalid);
            return null;
        }

        private (string[] Products, AvaloniaLicenseSubscription Subscription) ValidateSignature(LicensingParameters parameters, string signature)
        {
            var payload = LicenseInformation.Parse(signature, parameters.PubKey);

            // A payload without an expiry date is never treated as expired.
            if (payload.ExpiresAt.HasValue)
            {
                if (payload.ExpiresAt < parameters.Now)
                {
                    throw new LicenseException(Strings.LicenseKeyExpired);
                }
            }

            // Null product names are dropped before the list is used for coverage checks.
            var products = payload.Products.Select(p => p.ProductName).Where(n => n != null).Cast<string>().ToArray();

            var hasUsageRuntime = payload.Products.Any(x => x.ProductName == "usage:runtime");
            var hasUsageSdk = payload.Products.Any(x => x.ProductName == "usage:sdk");

            // Only SDK keys pass, meaning usage:sdk is present and usage:runtime is absent; having
            // both, only runtime, or neither throws, and ProcessSubscription reports that as a
            // failed key.
            if (!hasUsageSdk || hasUsageRuntime)
            {
                throw new LicenseException(Strings.LicenseKeyTypeExpectedSdk);
            }

            payload.TryGetSubscription(out var subscription);

            return (products, subscription);
        }

        /// <summary>
        /// RuntimeKey goes into the output options; Products2 is the product list that
        /// GetMissingProducts pools.
        /// </summary>
        private record ProcessedSubscription(string RuntimeKey, string[] Products2, bool IsOnline, AvaloniaLicenseSubscription Subscription);

        /// <summary>
        /// Pools products from all subscriptions and compares them case-sensitively, e.g. required
        /// A, B, A with available {A} returns [B].
        /// </summary>
        private static IReadOnlyCollection<string> GetMissingProducts(IEnumerable<ITaskItem> requiredProducts, IEnumerable<ProcessedSubscription> subscriptions)
        {
            var productsAvailable = new HashSet<string>(subscriptions.SelectMany(s => s.Products2));
            var missingProducts = requiredProducts.Select(p => p.ItemSpec).Where(p => !productsAvailable.Contains(p)).Distinct().ToArray();
            return missingProducts;
        }

        private void LogError([Localizable(true)] string message)
        {
            // Reported under code AVLIC0001 against ProjectPath, with no line or column.
            BuildEngine?.LogErrorEvent(new BuildErrorEventArgs(
                "CynoNor.Licensing",
                "AVLIC0001",
                ProjectPath ?? string.Empty,
                0,
                0,
                0,
                0,
                message,
                string.Empty,
                "CynoNor.Licensing"));
        }

        private void LogWarning([Localizable(true)] string message)
        {
            // Reported under code AVLIC0002 against ProjectPath, with no line or column.
            BuildEngine?.LogWarningEvent(new BuildWarningEventArgs(
                "CynoNor.Licensing",
                "AVLIC0002",
                ProjectPath ?? string.Empty,
                0,
                0,
                0,
                0,
                message,
                string.Empty,
                "CynoNor.Licensing"));
        }

        private void LogMessage([Localizable(true)] string message)
        {
            // Logged at Normal importance, so it shows only at normal or higher build verbosity.
            BuildEngine?.LogMessageEvent(new BuildMessageEventArgs(
                message,
                string.Empty,
                "CynoNor.Licensing",
                Microsoft.Build.Framework.MessageImportance.Normal));
        }

        private void LogAndHandleException(Exception e, string licenseKey)
        {
            // A LicenseException produces two errors, its reason and then the shortened key; any
            // other exception produces one error naming its type.
            if (e is LicenseException)
            {
                LogError(e.Message);
                LogError(Strings.FormatTaskSubscriptionTicketError(licenseKey));
            }
            else
            {
                LogError(Strings.FormatTaskSubscriptionTicketUnknownError(licenseKey, e.GetType().Name));
            }
        }
    }
}
