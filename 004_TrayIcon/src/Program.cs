using System;
using System.Threading.Tasks;
using Avalonia;
using Velopack;

namespace TrayIcon;

class Program
{
    [STAThread]
    public static async Task Main(string[] args)
    {
        // Velopack's hooks have to run before any UI starts, because Run may handle an install or
        // update step and exit the process here.
        VelopackApp.Build().OnFirstRun(v => { }).Run();
        System.Console.WriteLine("Check the system notification area for a new icon");
        
        if (OperatingSystem.IsWindows())
        {
            // Windows notification support is registered before Avalonia starts, so it is in place
            // before the tray icon can raise a notification.
            TrayIcon.Util.WindowsToastRegistration.Register();
        } 
        
        // The fallback below depends on the exception message containing "RenderTimer". Any other
        // failure, or any platform besides macOS, is not caught.
        var builder = BuildAvaloniaApp(); 
        // For some reason, avalonia returns an exception when trying out to run the app on the agent. rendertime and other components need to be loaded on the intern system first, an instant close of the app
        //stops working and causes this issue, so we need to catch the exception and run a fallback for MacOS when it happens.
        try
        { builder.StartWithClassicDesktopLifetime(args); }
        catch (InvalidOperationException ex) when (OperatingSystem.IsMacOS() && ex.Message.Contains("RenderTimer"))
        {
            // For some reason, avalonia returns an exception when trying out to run the app on the agent. rendertime and other components need to be loaded on the intern system first, an instant close of the app
            //stops working and causes this issue, so we need to catch the exception and run a fallback for MacOS when it happens.
            TrayIcon.Util.MacTrayFallback.Run();
        }
    }
    

    /// <summary>
    /// Avalonia's designer finds this public static method by its name, so keep the name and
    /// signature.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .With(new MacOSPlatformOptions { ShowInDock = false }) //again by default avalonia shows presence in macOS dock but the project requires a tray presence only
            .With(new AvaloniaNativePlatformOptions { RenderingMode = new[] { AvaloniaNativeRenderingMode.Software } }) //renderingmode software was done to fix compatability issue since the tray app is not fully compatible with metal renderer, both here and in macos, so software rendering is used as a fallback to fix the issue of the app closing instantly on macos due to rendertimer exception
            .WithInterFont() 
            .LogToTrace(); }
