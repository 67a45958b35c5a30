// STAND-IN for AvaloniaRuntimeXamlLoader, the runtime XAML compiler of the Avalonia.Markup.Xaml.Loader
// package. That package is served only for Avalonia 11 (11.0.0, 11.2.0); beside Avalonia 12.1.6 it
// loads but every document fails in its compiler ("Unable to resolve type Avalonia.Data.IBinding").
// A XAML compiler is not rebuilt here: each call refuses, so XAML parse and reload report that
// they are not available. Compiled into 001 (see 001_CynoNor/CynoNor.csproj and the README).
using System;
using System.Reflection;

namespace Avalonia.Markup.Xaml;

internal static class AvaloniaRuntimeXamlLoader
{
    public static object Load(string xaml, Assembly? localAssembly = null, object? rootInstance = null) => throw NotAvailable();

    public static object Load(RuntimeXamlLoaderDocument document, RuntimeXamlLoaderConfiguration configuration) => throw NotAvailable();

    private static NotSupportedException NotAvailable() =>
        new("No runtime XAML loader is available beside Avalonia 12 (Avalonia.Markup.Xaml.Loader is served for Avalonia 11 only).");
}
