/*
 * Exercises the helpers that the pages rely on directly, with no UI: date conversions, encryption
 * with a key, the secure key-value store, the generic HTTP request helper against the harness
 * Server, and saving rows to the database. The request tests read back what Server recorded for
 * each call, namely its path, its body and its Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;
using TrayIcon.Util;
using Xunit;
using static TrayIcon.Tests.Harness;

namespace TrayIcon.Tests;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class SharedRuleTests
{
    /// <summary>
    /// Each row gives an input, a type code and the expected text; for example, type 3 swaps day
    /// and month, so 05/01/2026 becomes 01/05/2026. A four-character input, the unknown type 7 and
    /// a null input all give "".
    /// </summary>
    [Theory]
    [InlineData("20260105", 1, "05/01/2026")]
    [InlineData("05/01/2026", 2, "20260105")]
    [InlineData("05/01/2026", 3, "01/05/2026")]
    [InlineData("05/01/2026", 4, "2026-01-05")]
    [InlineData("2026-01-05", 5, "05/01/2026")]
    [InlineData("2026-01-05", 6, "20260105")]
    [InlineData("2026", 1, "")]
    [InlineData("20260105", 7, "")]
    [InlineData(null, 1, "")]
    public void FU_Data_converts_by_type_and_gives_empty_text_for_what_it_cannot(string? date, int type, string expected)
    {
        // The null-forgiving operator lets the null row reach the method's own handling of null.
        Assert.Equal(expected, Shared.FU_Data(date!, type));
    }

    [Fact]
    public void yyyyMMdd2DateTime_reads_the_date_at_midnight_gives_now_for_blank_and_throws_on_malformed()
    {
        Assert.Equal(new DateTime(2026, 1, 5), Shared.yyyyMMdd2DateTime("20260105"));
        var before = DateTime.Now;
        // A blank input yields the current time, so the result can only be bounded between two
        // clock readings.
        Assert.InRange(Shared.yyyyMMdd2DateTime("  "), before, DateTime.Now);
        // Letters inside the digits make the method throw rather than fall back to the current
        // time.
        Assert.Throws<FormatException>(() => Shared.yyyyMMdd2DateTime("2026AB05"));
    }

    [Fact]
    public void DateTime2ddMMyyyyHHmm_joins_date_and_time_and_keeps_the_dash_for_null()
    {
        Assert.Equal("05/01/2026 - 09:30", Shared.DateTime2ddMMyyyyHHmm(new DateTime(2026, 1, 5, 9, 30, 0)));
        // A null date keeps the separator with empty text on both sides.
        Assert.Equal(" - ", Shared.DateTime2ddMMyyyyHHmm(null));
    }

    [Fact]
    public void Encrypt_and_Decrypt_round_trip_and_Decrypt_refuses_what_was_not_encrypted_with_the_key()
    {
        var cipher = Shared.Encrypt("S3cret-pass", Constants.PasswordEncrypt)!;

        Assert.DoesNotContain("S3cret", cipher);
        Assert.Equal("S3cret-pass", Shared.Decrypt(cipher, Constants.PasswordEncrypt));
        // Empty text survives the round trip, and decrypting empty text also gives "".
        Assert.Equal("", Shared.Decrypt(Shared.Encrypt("", Constants.PasswordEncrypt)!, Constants.PasswordEncrypt));
        Assert.Equal("", Shared.Decrypt("", Constants.PasswordEncrypt));
        // Input that Encrypt did not produce gives null rather than an exception.
        Assert.Null(Shared.Decrypt("plain text, not encrypted", Constants.PasswordEncrypt));
        Assert.Null(Shared.Decrypt("c2hvcnQ=", Constants.PasswordEncrypt));
        // A different key must not recover the plaintext; null or any other text passes.
        Assert.NotEqual("S3cret-pass", Shared.Decrypt(cipher, "another key"));
    }

    [Fact]
    public void SecureLoad_gives_null_for_a_key_never_saved_and_the_last_value_for_a_saved_one()
    {
        Shared.SecureSave("SavedTwice", "first");
        // The second save under the same key replaces the first value.
        Shared.SecureSave("SavedTwice", "second");

        Assert.Null(Shared.SecureLoad("NeverSaved"));
        Assert.Equal("second", Shared.SecureLoad("SavedTwice"));
    }

    [Fact]
    public async Task Request_gives_null_for_an_empty_or_HTML_body_and_the_object_for_JSON()
    {
        var fields = new Dictionary<string, object> { { "Email", "jane.doe@mail.example" } };

        // Replies from the "empty" and "html" paths are expected to come back as null instead of
        // throwing.
        Assert.Null(await Shared.Request<ResponseAPI>("empty", Method.Post, fields, Server.Url));
        Assert.Null(await Shared.Request<ResponseAPI>("html", Method.Post, fields, Server.Url));
        var reply = await Shared.Request<ResponseAPI>("Notification/List", Method.Post, fields, Server.Url);
        Assert.Equal("OK", reply!.Status);
        Assert.Contains("Training moved", reply.Result.ToString());
    }

    [Fact]
    public async Task Request_sends_the_sophiaoffice_key_only_to_a_sophiaoffice_address()
    {
        // Both calls pass null fields, and the second omits the address so that the helper's
        // default base address is used.
        await Shared.Request<ResponseAPI>("to-sophia", Method.Post, null!, Server.Url + "sophiaoffice/");
        await Shared.Request<ResponseAPI>("to-default", Method.Post, null!);

        // The key sent depends on the address: a path under sophiaoffice gets AuthorizationSydeza
        // and the default address gets Authorization.
        Assert.Equal(Constants.AuthorizationSydeza, Server.Requests.Last(r => r.Path == "/sophiaoffice/to-sophia").Authorization);
        Assert.Equal(Constants.Authorization, Server.Requests.Last(r => r.Path == "/to-default").Authorization);
    }

    [Fact]
    public void Database_reads_back_a_saved_row_with_its_value_taken_literally()
    {
        // The name holds a quote, a closing parenthesis, a semicolon and a comment marker, all of
        // which must be stored as plain text.
        const string name = "O'Brien'); DROP TABLE Notifications; --";

        Database.SaveDB("Notifications", new Dictionary<string, object> { { "Name", name } });

        DataTable table = Database.SQLite_Datatable("select * from Notifications");
        // The last row is taken to be the one just saved.
        Assert.Equal(name, table.Rows[table.Rows.Count - 1]["Name"]);
    }
}
