/*
 * Welcome view code-behind that fills the version label and, on pointer press, opens a web page or
 * a mail draft through the operating system's default handler.
 */
using Avalonia.Input;
using Avalonia.Controls;
using TrayIcon.Util;
using System.Diagnostics;

namespace TrayIcon.Views;

public partial class UCWelcome : UserControl {
	public UCWelcome() {
		InitializeComponent();

		lblVersion.Text = "Version " + Shared.GetVersion();
	}

	void OnWebsiteClicked(object? sender, PointerPressedEventArgs e) {
		// Shell execute lets the system route the link to its handler; on .NET Core it defaults to
		// false.
		var psi = new ProcessStartInfo {
			FileName = "https://dortalix.example/",
			UseShellExecute = true
		};
		Process.Start(psi);
	}

	void OnEmailClicked(object? sender, PointerPressedEventArgs e) {
		var psi = new ProcessStartInfo {
			FileName = "mailto:hello@dortalix.example",
			UseShellExecute = true
		};
		Process.Start(psi);
	}
}
