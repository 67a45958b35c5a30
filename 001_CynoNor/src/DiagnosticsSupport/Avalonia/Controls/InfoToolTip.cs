using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Rendering.Composition;
using Avalonia.Styling;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Avalonia.Reactive;
using Avalonia.VisualTree;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls
{
    /// <summary>
    /// A control which shows rich tool tips for arbitrary values. It is placed by the
    /// DiagnosticsOverlayLayer, a Canvas, through MoveAndResize (IManagedPopupPositionerPopup's members
    /// stay, but the interface is not implementable outside Avalonia's own assemblies).
    /// </summary>
    internal partial class InfoToolTip : UserControl
    {
        static InfoToolTip()
        {
            FocusableProperty.OverrideDefaultValue<InfoToolTip>(false);
            // Lets pointer input reach the elements beneath the tooltip.
            IsHitTestVisibleProperty.OverrideDefaultValue<InfoToolTip>(false);
        }

        public InfoToolTip()
        {
            InitializeComponent();
        }
        
        protected override void OnAttachedToVisualTree (VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            
            // Feeds the SystemAccentColor resource used for the type name; the top level is only
            // reachable once attached, and without one the resource becomes null.
            Resources["SystemAccentColor"] = TopLevel.GetTopLevel(this) is null ? null : global::Avalonia.Application.Current?.PlatformSettings?.GetColorValues().AccentColor1;
        }
        
        /// <summary>
        /// Only the position is applied, through Canvas attached properties, so it takes effect
        /// only while the parent is a Canvas.
        /// </summary>
        public void MoveAndResize (Point devicePoint, Size virtualSize)
        {
            Canvas.SetLeft(this, devicePoint.X);
            Canvas.SetTop(this, devicePoint.Y);
        }

        public IReadOnlyList<ManagedPopupPositionerScreenInfo> Screens => Array.Empty<ManagedPopupPositionerScreenInfo>();

        public Rect ParentClientAreaScreenGeometry => Parent is Panel p ? p.Bounds : default;

        public double Scaling => 1;
    }
}
