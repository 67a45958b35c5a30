/*
 * Covers the ticket resolver's choice between the cache and the server, the serializer's version
 * check, and the ticket store's files. A fixed clock injected through DateTimeProvider makes the
 * validity and build-expiry times exact, and the local server refuses every request, so any
 * request that the resolver makes surfaces as that refusal.
 */
using System.Security.Cryptography;
using System.Text;
using CynoNor.Licensing;
using CynoNor.Licensing.Task;

namespace Licensing.Tests;

public class TicketTests
{
    /// <summary>
    /// All ticket times are offsets from this fixed instant, which the resolver reads in place of
    /// the system clock.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2030, 1, 1, 0, 0, 0, TimeSpan.Zero);

    [Theory]
    [InlineData(1, 10, false, true)]   // still valid: the cached ticket, no request
    [InlineData(-1, 10, false, true)]  // past ValidUntil, inside BuildExpiresAt: refused request keeps the cache
    [InlineData(1, 10, true, false)]   // force always asks, and the refusal propagates
    [InlineData(-2, -1, false, false)] // past both: asks, and the refusal propagates
    public void Resolver_UsesTheCacheByItsTimes(int validHours, int buildHours, bool force, bool cached)
    {
        using var server = TestSupport.StartTicketServer(out var url);
        var folder = TestSupport.TempFolder();
        var ticket = new LibraryLicenseTicket
        {
            Identifier = "id",
            Subject = "subject",
            ValidUntil = Now.AddHours(validHours),
            BuildExpiresAt = Now.AddHours(buildHours),
        };
        // The ticket is saved under "key" before the resolver is created, so each case starts with
        // a cached ticket.
        new TicketStore(folder).SaveTicket("key", ticket);
        var resolver = new TicketResolver(new LicensingParameters
        {
            TicketUrl = url,
            TicketsPath = folder,
            ApiPath = Consts.AvaloniaLicensingApiPath,
            DateTimeProvider = () => Now,
        });

        if (cached)
        {
            Assert.Equal(ticket.ValidUntil, resolver.ResolveTicket("key", force).ValidUntil);
        }
        else
        {
            var error = Assert.Throws<LicenseException>(() => resolver.ResolveTicket("key", force));
            Assert.Equal(Strings.FormatTaskOnlineTicketPortalError(TicketServer.RefusingTicketServer.Refusal), error.Message);
        }
    }

    [Fact]
    public void Serializer_RejectsAnotherVersion()
    {
        // A stream that starts with the integer 2 is rejected as a ticket of another version.
        var error = Assert.Throws<LicenseException>(() => TicketSerializer.ReadLibTicket(new MemoryStream(BitConverter.GetBytes(2))));
        Assert.Equal(Strings.TicketVersionInvalid, error.Message);
    }

    [Fact]
    public void Store_SavesGetsAndRemoves_UnderTheHashedName_KeepingAbsentTimesAbsent()
    {
        var folder = TestSupport.TempFolder();
        var store = new TicketStore(folder);
        // Neither entry sets every time: the library ticket has no BuildExpiresAt, and the app
        // license has no ValidUntil and no Subject.
        store.SaveTicket("key/1", new LibraryLicenseTicket { Identifier = "id", Subject = "s", ValidUntil = Now });
        store.SaveLicense("app", new AppLicenseTicket { Identifier = "app", Audience = "aud", BuildExpiresAt = Now });

        // The file name is the SHA-256 of the UTF-8 key in base64, with '/' and '=' turned into
        // '_', plus ".libticket", so a key such as "key/1" still gives a single file name.
        var name = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes("key/1"))).Replace('/', '_').Replace('=', '_') + ".libticket";
        Assert.True(File.Exists(Path.Combine(folder, name)));
        var lib = store.GetTicket("key/1")!;
        var app = store.GetLicense("app")!;
        Assert.Equal(("id", "s", Now, (DateTimeOffset?)null), (lib.Identifier, lib.Subject, lib.ValidUntil, lib.BuildExpiresAt));
        // The missing Subject reads back as an empty string, while the missing ValidUntil stays
        // null.
        Assert.Equal(("app", "", "aud", (DateTimeOffset?)null, Now), (app.Identifier, app.Subject, app.Audience, app.ValidUntil, app.BuildExpiresAt));
        Assert.Equal("id", Assert.Single(store.GetTickets()).Identifier);

        // Removing the library ticket leaves the app license in place.
        store.RemoveTicket("key/1");
        Assert.Null(store.GetTicket("key/1"));
        Assert.Empty(store.GetTickets());
        Assert.Single(store.GetLicenses());
    }
}
