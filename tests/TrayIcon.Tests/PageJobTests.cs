/*
 * Drives the Login, Notifications and About user controls headlessly and checks what each click
 * leaves behind: the settings file, the secure store, newly opened windows, console output and the
 * commands the app hands to the system. OpenLogin and FillAndLogin build a shown login page and
 * submit one fixed pair of credentials. The remember-me tests delete SettingsFile first, so
 * whether it exists and what it holds reflect only that test's login. Effects that arrive
 * asynchronously are polled with WaitFor before anything is asserted.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using TrayIcon.Util;
using TrayIcon.Views;
using Xunit;
using static TrayIcon.Tests.Harness;

namespace TrayIcon.Tests;

/// <summary>What a user does on the Login, Notifications and About pages.</summary>
public class PageJobTests
{
    /// <summary>
    /// Shows the page before returning it, so callers get controls that exist and a page that has
    /// already done whatever it does when opened, which is where the restore test reads the saved
    /// values.
    /// </summary>
    private static UCLogin OpenLogin()
    {
        var login = new UCLogin();
        Show(login);
        return login;
    }

    /// <summary>
    /// The control names must match the page's markup: FindControl would return null and the
    /// null-forgiving operator would then let the assignment throw.
    /// </summary>
    private static void FillAndLogin(UCLogin login, bool remember)
    {
        login.FindControl<TextBox>("TxtUsername")!.Text = "jane.doe";
        login.FindControl<TextBox>("TxtPassword")!.Text = "S3cret-pass";
        login.FindControl<CheckBox>("ChkRememberMe")!.IsChecked = remember;
        Click(ButtonWith(login, "Login"));
    }

    [AvaloniaFact]
    public void Login_with_remember_me_saves_encrypted_and_a_new_login_page_restores_it()
    {
        // File.Delete does nothing when the file is absent, so this also works on a first run.
        File.Delete(SettingsFile);

        FillAndLogin(OpenLogin(), remember: true);

        // Neither the password nor the username may appear as plain text anywhere in the stored
        // file.
        var stored = File.ReadAllText(SettingsFile);
        Assert.DoesNotContain("S3cret-pass", stored);
        Assert.DoesNotContain("jane.doe", stored);
        // A second, separately built page must get back all three values that the first login
        // stored.
        var reopened = OpenLogin();
        Assert.Equal("jane.doe", reopened.FindControl<TextBox>("TxtUsername")!.Text);
        Assert.Equal("S3cret-pass", reopened.FindControl<TextBox>("TxtPassword")!.Text);
        Assert.True(reopened.FindControl<CheckBox>("ChkRememberMe")!.IsChecked);
    }

    [AvaloniaFact]
    public void Login_without_remember_me_saves_nothing()
    {
        File.Delete(SettingsFile);

        FillAndLogin(OpenLogin(), remember: false);

        // With remember-me unchecked, the file must not be created at all.
        Assert.False(File.Exists(SettingsFile));
    }

    [AvaloniaFact]
    public void Reset_clears_the_store_and_the_fields_and_shows_the_message_box()
    {
        var login = OpenLogin();
        FillAndLogin(login, remember: true);
        // Watching starts only after the login, so the single window expected below is the one
        // Reset opens.
        var opened = WatchWindows();

        Click(ButtonWith(login, "Reset"));

        // After Reset every one of the four keys reads back as empty text, not null, unlike a key
        // that was never saved.
        Assert.All(new[] { "User", "Password", "RememberMe", "Google" }, key => Assert.Equal("", Shared.SecureLoad(key)));
        Assert.Equal("", login.FindControl<TextBox>("TxtUsername")!.Text);
        Assert.Equal("", login.FindControl<TextBox>("TxtPassword")!.Text);
        Assert.False(login.FindControl<CheckBox>("ChkRememberMe")!.IsChecked);
        var box = Assert.Single(opened);
        Assert.Equal("Credentials", box.Title);
        Assert.Contains(box.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text!.StartsWith("Your credentials was reseted"));
    }

    [AvaloniaFact]
    public void Google_sign_in_hands_the_consent_address_to_the_browser()
    {
        var login = OpenLogin();

        // The Google button is picked as the only button whose content is a StackPanel, not by its
        // text.
        Click(login.GetLogicalDescendants().OfType<Button>().Single(b => b.Content is StackPanel));

        // The browser command arrives asynchronously, so the test polls for it and then reads the
        // last matching command.
        WaitFor(() => Commands().Any(c => c.Contains("accounts.google.com")));
        var url = Commands().Last(c => c.Contains("accounts.google.com"));
        Assert.StartsWith("xdg-open https://accounts.google.com/o/oauth2/v2/auth?", url);
        // The redirect address must be the URL-encoded loopback address followed by a port.
        Assert.Contains("redirect_uri=http%3A%2F%2F127.0.0.1%3A", url);
    }

    [AvaloniaFact]
    public void The_bell_button_sends_a_desktop_notification()
    {
        var page = new UCNotifications();
        Show(page);

        // The bell is taken to be the first button in the page's logical tree.
        Click(page.GetLogicalDescendants().OfType<Button>().First());

        WaitFor(() => Commands().Any(c => c.StartsWith("notify-send Minha Notificacao ")));
    }

    [AvaloniaFact]
    public void Mark_as_read_writes_the_title_of_its_row()
    {
        var page = new UCNotifications();
        Show(page);
        // The ✓ buttons exist only once the two rows from the server have loaded.
        WaitFor(() => page.lstNotifications.Count == 2);
        var console = new StringWriter();
        var previous = Console.Out;
        // Console output is captured only around the click, and the finally block puts the
        // original writer back even if waiting or clicking throws.
        Console.SetOut(console);
        try
        {
            WaitFor(() => page.GetLogicalDescendants().OfType<Button>().Any(b => Equals(b.Content, "✓")));
            // The last ✓ button belongs to the second row, which the list order checked in
            // TrayAppTests shows to be "Training moved".
            Click(page.GetLogicalDescendants().OfType<Button>().Last(b => Equals(b.Content, "✓")));
        }
        finally
        {
            Console.SetOut(previous);
        }

        Assert.Contains("Marked as read: Training moved", console.ToString());
    }

    [AvaloniaFact]
    public void The_about_page_hands_the_website_and_the_mail_address_to_the_system()
    {
        var page = new UCWelcome();
        Show(page);

        Click(page.GetLogicalDescendants().OfType<TextBlock>().Single(t => t.Text == "https://dortalix.example"));
        Click(page.GetLogicalDescendants().OfType<TextBlock>().Single(t => t.Text!.Contains("hello@")));

        // Waiting for the later mail command gives the earlier website command time to arrive, and
        // that command is expected to end in a slash although the clicked text has none.
        WaitFor(() => Commands().Contains("xdg-open mailto:hello@dortalix.example"));
        Assert.Contains("xdg-open https://dortalix.example/", Commands());
    }
}
