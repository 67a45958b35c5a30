/*
 * Starts the desktop app headlessly and drives its tray menu and main window, checking which
 * windows open, the menu entries, the pane toggle, page switching and the request the
 * notifications page sends to Server. Each test that counts windows calls WatchWindows before
 * acting, so only windows opened afterwards are seen. StartDesktopApp returns the app and its
 * lifetime, which are used for the shutdown mode, the tray icon and the exit event. The last test
 * redirects the console and an environment variable and restores both in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Headless.XUnit;
using TrayIcon.Pages;
using TrayIcon.Util;
using TrayIcon.Views;
using Xunit;
using static TrayIcon.Tests.Harness;

namespace TrayIcon.Tests;

/// <summary>The tray app's own jobs: start, the tray menu, the main window's pane and pages.</summary>
public class TrayAppTests
{
    [AvaloniaFact]
    public void Starts_to_the_tray_with_its_menu_and_no_window()
    {
        var opened = WatchWindows();
        var (app, lifetime) = StartDesktopApp();

        // Explicit shutdown lets the app keep running with no window open, which is how it starts
        // in the tray.
        Assert.Equal(ShutdownMode.OnExplicitShutdown, lifetime.ShutdownMode);
        Assert.Empty(opened);
        var icon = Avalonia.Controls.TrayIcon.GetIcons(app)!.Single();
        Assert.NotNull(icon.Icon);
        // Separators are filtered out, so exactly the three labelled entries are compared, in
        // order.
        Assert.Equal(["Open", "About", "Exit"], icon.Menu!.Items.OfType<NativeMenuItem>().Where(i => i is not NativeMenuItemSeparator).Select(i => (string?)i.Header));
    }

    [AvaloniaFact]
    public void Open_in_the_tray_menu_shows_the_main_window_and_reuses_it()
    {
        var opened = WatchWindows();

        ClickTrayMenu("Open");
        // A second Open must bring back the same window rather than open another one.
        ClickTrayMenu("Open");

        var window = Assert.IsType<MainWindow>(Assert.Single(opened));
        Assert.True(window.IsVisible);
        Assert.IsType<UCNotifications>(window.CurrentPage);
    }

    [AvaloniaFact]
    public void About_in_the_tray_menu_shows_the_about_window()
    {
        var opened = WatchWindows();

        ClickTrayMenu("About");

        var window = Assert.IsType<AboutWindow>(Assert.Single(opened));
        // The version line must equal "Version " followed by exactly what Shared.GetVersion
        // returns.
        Assert.Contains(window.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "Version " + Shared.GetVersion());
    }

    [AvaloniaFact]
    public void Exit_in_the_tray_menu_shuts_the_app_down()
    {
        var (app, lifetime) = StartDesktopApp();
        var exited = false;
        // The handler is attached before the click so the exit event cannot be missed.
        lifetime.Exit += (_, _) => exited = true;

        ClickTrayMenu("Exit", app);

        Assert.True(exited);
    }

    [AvaloniaFact]
    public void The_menu_button_opens_and_closes_the_pane()
    {
        var window = new MainWindow();
        window.Show();
        // Pane buttons are found by their CommandParameter, and the toggle must carry an icon with
        // path data.
        var toggle = Find<Button>(window, b => (string?)b.CommandParameter == "OpenClose");
        Assert.NotNull(Find<PathIcon>(toggle, _ => true).Data);

        Click(toggle);
        Assert.True(window.IsPaneOpen);
        Click(toggle);
        Assert.False(window.IsPaneOpen);
    }

    [AvaloniaFact]
    public void The_pane_buttons_switch_between_login_notifications_and_about()
    {
        var window = new MainWindow();
        window.Show();
        // Clicks the pane button whose CommandParameter equals name and returns the page the
        // window then shows.
        Control Page(string name) { Click(Find<Button>(window, b => (string?)b.CommandParameter == name)); return (Control)window.CurrentPage!; }

        Assert.IsType<UCLogin>(Page("Login"));
        Assert.IsType<UCWelcome>(Page("About"));
        Assert.IsType<UCNotifications>(Page("Notifications"));
    }

    [AvaloniaFact]
    public void The_notifications_page_lists_what_the_service_holds_for_the_posted_address()
    {
        var page = new UCNotifications();
        Show(page);

        WaitFor(() => page.lstNotifications.Count == 2);
        Assert.Equal(["Welcome", "Training moved"], page.lstNotifications.Select(n => n.Title));
        var request = Server.Requests.Last(r => r.Path == "/sophiaoffice/Notification/List");
        // The body must be exactly the one-field JSON, with no other fields and no whitespace.
        Assert.Equal("""{"Email":"jane.doe@mail.example"}""", request.Body);

        // A service that answers with no body leaves the list empty and the app running.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // Pointing the address at "empty/" makes the next page get a reply with no body, and the
        // finally block restores the address the other tests expect.
        Environment.SetEnvironmentVariable("TRAYICON_APIURLSOPHIA", Server.Url + "empty/");
        try
        {
            var unanswered = new UCNotifications();
            Show(unanswered);
            // An empty list has no rows to wait for, so the test polls the console line the page
            // writes instead.
            WaitFor(() => output.ToString().Contains("Total notifications: 0"));
            Assert.Empty(unanswered.lstNotifications);
        }
        finally
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("TRAYICON_APIURLSOPHIA", Server.Url + "sophiaoffice/");
        }
    }
}
