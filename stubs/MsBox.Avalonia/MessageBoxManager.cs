// Stand-in for the MessageBox.Avalonia package (namespace MsBox.Avalonia), which NuGet does not serve here.
// It holds only what TrayIcon calls: MessageBoxManager.GetMessageBoxStandard, ShowWindowDialogAsync and
// ButtonEnum.Ok. The box is a small window with the text and an Ok button.
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Layout;
using MsBox.Avalonia.Enums;

namespace MsBox.Avalonia
{
    public static class MessageBoxManager
    {
        public static MessageBoxStandard GetMessageBoxStandard(string title, string text, ButtonEnum @enum)
            => new MessageBoxStandard(title, text);
    }

    public class MessageBoxStandard
    {
        private readonly string _title;
        private readonly string _text;

        public MessageBoxStandard(string title, string text)
        {
            _title = title;
            _text = text;
        }

        /// <summary>
        /// Modal over the owner when there is one, else a plain window. Ends with Ok when the button
        /// is pressed and None when the window is closed otherwise.
        /// </summary>
        public Task<ButtonResult> ShowWindowDialogAsync(Window? owner)
        {
            var result = new TaskCompletionSource<ButtonResult>();
            var ok = new Button { Content = "Ok", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            var window = new Window
            {
                Title = _title,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 480,
                CanResize = false,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                Content = new StackPanel
                {
                    Margin = new global::Avalonia.Thickness(20),
                    Spacing = 16,
                    Children = { new TextBlock { Text = _text, TextWrapping = global::Avalonia.Media.TextWrapping.Wrap }, ok }
                }
            };
            ok.Click += (_, _) => { result.TrySetResult(ButtonResult.Ok); window.Close(); };
            window.Closed += (_, _) => result.TrySetResult(ButtonResult.None);

            if (owner != null)
                window.ShowDialog(owner);
            else
                window.Show();
            return result.Task;
        }
    }
}

namespace MsBox.Avalonia.Enums
{
    public enum ButtonEnum { Ok }

    public enum ButtonResult { Ok, None }
}
