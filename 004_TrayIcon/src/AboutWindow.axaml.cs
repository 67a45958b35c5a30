/*
 * Avalonia window that loads its markup on construction and closes itself through a routed-event
 * handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Microsoft.Extensions.DependencyInjection;

namespace TrayIcon;

public partial class AboutWindow : Window
{
    public AboutWindow()
    {
        // Must run before the window's markup-defined controls are used.
        InitializeComponent();
    }
    private void cmdClose_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
