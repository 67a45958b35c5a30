using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(CynoNor.Tests.TestApp))]

namespace CynoNor.Tests;

/// <summary>
/// The headless application the diagnostics attach to in these tests.
/// </summary>
public class TestApp : Application
{
    /// <summary>Skia draws, so that text is hit and images are encoded as in the app.</summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).WithInterFont();
}
