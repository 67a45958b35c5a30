/*
 * Declares an internal Avalonia TextBlock subclass that adds nothing beyond an empty public
 * constructor.
 */
namespace CynoNor.DiagnosticsSupport.Avalonia.Controls
{
    using global::Avalonia.Controls;

    using AvaloniaTextBlock = global::Avalonia.Controls.TextBlock;

    internal class PrivateTextBlock : AvaloniaTextBlock
    {
        public PrivateTextBlock()
        {
        }
    }
}
