using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(CynoNor.Tests.TestApp))]

namespace CynoNor.Tests;

/// <summary>
/// The headless application the diagnostics attach to in these tests.
/// </summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
