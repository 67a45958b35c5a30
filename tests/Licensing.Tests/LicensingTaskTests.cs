/*
 * Runs AvaloniaLicensingKeyManagementTask as MSBuild would and checks its result, its outputs and
 * the errors that a RecordingBuildEngine collects. Each run gets a fresh tickets folder and, by
 * default, a ticket URL where nothing listens, so no test reaches a real server. The tests cover
 * an empty run, a product with no key, keys refused at each stage of parsing, an online refusal
 * from a local server, and a cached ticket whose identifier fails verification.
 */
using CynoNor.Licensing;
using CynoNor.Licensing.Task;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Licensing.Tests;

/// <summary>The task's jobs, run as MSBuild runs it: properties set, then Execute with an engine.</summary>
public class LicensingTaskTests
{
    /// <summary>
    /// Wraps each product and key string in a TaskItem, sets the licensing parameters, then calls
    /// Execute, and returns the task and the engine for inspection.
    /// </summary>
    private static (bool Result, AvaloniaLicensingKeyManagementTask Task, RecordingBuildEngine Engine) Run(
        string[] products, string[] keys, string ticketUrl = TestSupport.NoServerUrl, string? ticketsPath = null)
    {
        var engine = new RecordingBuildEngine();
        var task = new AvaloniaLicensingKeyManagementTask
        {
            BuildEngine = engine,
            Products = products.Select(p => (ITaskItem)new TaskItem(p)).ToArray(),
            LicenseKeys = keys.Select(k => (ITaskItem)new TaskItem(k)).ToArray(),
        };
        // The parameters must be set before Execute, which reads the ticket URL and tickets folder
        // from them.
        task.SetLicensingParameters(new LicensingParameters { TicketUrl = ticketUrl, TicketsPath = ticketsPath ?? TestSupport.TempFolder() });
        return (task.Execute(), task, engine);
    }

    [Fact]
    public void NoProductsAndNoKeys_Succeed_WithNoRuntimeKeys()
    {
        var (result, task, engine) = Run([], []);

        Assert.True(result);
        Assert.Empty(task.AddRuntimeHostConfigurationOptions);
        Assert.Null(task.ResolvedSubscription);
        Assert.Empty(engine.Errors);
    }

    [Fact]
    public void RequiredProductWithoutKey_FailsWithNoValidSubscription()
    {
        // A required product without a key fails with one error, AVLIC0001, which names the
        // product in quotes.
        var (result, _, engine) = Run(["Charts"], []);

        Assert.False(result);
        var error = Assert.Single(engine.Errors);
        Assert.Equal("AVLIC0001", error.Code);
        Assert.Equal(Strings.FormatTaskNoValidSubscriptionLicenses("\"Charts\""), error.Message);
    }

    /// <summary>
    /// Each key fails at a different stage: blank, no known prefix, a bad payload segment, payload
    /// that is not base64, and a well-formed container whose signature does not verify.
    /// </summary>
    public static TheoryData<string, string> RefusedKeys => new()
    {
        { " ", Strings.TaskEmptySubscriptionLicenseKey },
        { "hello-key", Strings.TaskSubscriptionLicenseFormatInvalid },
        { "avln_off_key:v1:not-a-licence", Strings.TaskSubscriptionLicenseFormatInvalid },
        { "avln_off_key:v1:not*base64:runtime", Strings.LicenseFormatInvalid },
        { $"avln_off_key:v1:{TestSupport.UnsignedLicense()}:runtime", Strings.LicenseKeySignatureInvalid },
    };

    [Theory]
    [MemberData(nameof(RefusedKeys))]
    public void Key_IsRefused_WithItsOwnMessage(string key, string message)
    {
        var (result, _, engine) = Run(["Charts"], [key]);

        Assert.False(result);
        // The first error is specific to the key, and the last one is the general
        // no-valid-subscription error for the product.
        Assert.Equal(message, engine.Errors[0].Message);
        Assert.Equal(Strings.FormatTaskNoValidSubscriptionLicenses("\"Charts\""), engine.Errors[^1].Message);
    }

    [Fact]
    public void OnlineKey_IsRefused_WithThePortalErrorTheServerSent()
    {
        using var server = TestSupport.StartTicketServer(out var url);

        var (result, _, engine) = Run(["Charts"], ["avln_on_key:v1:ticket-1"], url);

        Assert.False(result);
        Assert.Equal(Strings.FormatTaskOnlineTicketPortalError(TicketServer.RefusingTicketServer.Refusal), engine.Errors[0].Message);
        // The key in the ticket error is cut to its first 20 characters plus "...", so
        // "avln_on_key:v1:ticket-1" becomes "avln_on_key:v1:ticke...".
        Assert.Equal(Strings.FormatTaskSubscriptionTicketError("avln_on_key:v1:ticke..."), engine.Errors[1].Message);
    }

    [Fact]
    public void CachedTicket_IsUsedWithoutTheServer_ButItsIdentifierMustStillVerify()
    {
        const string key = "avln_on_key:v1:ticket-2";
        // The cached ticket is valid for another day, so it is used without any request, but its
        // identifier is an unsigned container and fails the signature check.
        var folder = TestSupport.TempFolder();
        new TicketStore(folder).SaveTicket(key, new LibraryLicenseTicket
        {
            Identifier = TestSupport.UnsignedLicense(),
            Subject = "runtime",
            ValidUntil = DateTimeOffset.UtcNow.AddDays(1),
            BuildExpiresAt = DateTimeOffset.UtcNow.AddDays(30),
        });

        // Nothing listens at the ticket URL, so asking the server would log an HTTP error instead.
        var (result, _, engine) = Run(["Charts"], [key], TestSupport.NoServerUrl, folder);

        Assert.False(result);
        Assert.Equal(Strings.LicenseKeySignatureInvalid, engine.Errors[0].Message);
    }
}
