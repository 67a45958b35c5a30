/*
 * Sorts Avalonia properties into named categories, keyed by the property's full name. Most of the
 * category name constants are also the keys of a private map from category to property names, and
 * those keys are the values callers get back. GetCategory first sends anything owned by the
 * automation properties type to Automation. It then scans the map for a set that holds the full
 * name, and falls back to Misc when none does. SortedCategories gives a fixed order over all
 * thirteen constants. All state is static and built once when the type initializes, and nothing in
 * this class changes it.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Input;
using Avalonia.Layout;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers
{

    /// <summary>
    /// Holds no instance state, so every call to GetCategory reads the same static data. Matching
    /// is on exact, case-sensitive strings, so a name with a different namespace or different
    /// casing lands in Misc.
    /// </summary>
    internal static class XamlAvaloniaPropertyCategories
    {
        // only include the ones from Avalonia.Base and Avalonia.Controls
        public const string AutomationCategory = "Automation";
        /// <summary>
        /// The string GetCategory returns is the s_categories key itself, which is one of these
        /// constants, so editing a constant's text changes what callers receive.
        /// </summary>
        public const string AppearanceCategory = "Appearance";
        public const string CanvasCategory = "Canvas";
        public const string CoreCategory = "Core";
        public const string BehaviorCategory = "Behavior";
        public const string GridCategory = "Grid";
        /// <summary>
        /// Both property names in the Gestures set also sit in the Behavior set, so for those two
        /// names the result depends on which set GetCategory's loop reaches first.
        /// </summary>
        public const string GesturesCategory = "Gestures";
        public const string LayoutCategory = "Layout";
        public const string ScrollingCategory = "Scrolling";
        public const string SelectionCategory = "Selection";
        public const string TextCategory = "Text";
        public const string ToolTipCategory = "ToolTip";
        /// <summary>
        /// Misc and Automation have no set in s_categories: Automation comes only from the
        /// owner-type check, and Misc only as the fallback when nothing matches.
        /// </summary>
        public const string MiscCategory = "Misc";

        /// <summary>
        /// Lists each of the thirteen category constants exactly once, in a hand-picked order that
        /// starts with Core and ends with Misc rather than running alphabetically. GetCategory does
        /// not read this list, so a category added to s_categories must also be added here to
        /// appear in this order.
        /// </summary>
        public static List<string> SortedCategories = new()
        {
            CoreCategory,
            AppearanceCategory,
            LayoutCategory,
            BehaviorCategory,
            TextCategory,
            GridCategory,
            SelectionCategory,
            ScrollingCategory,
            GesturesCategory,
            CanvasCategory,
            AutomationCategory,
            ToolTipCategory,
            MiscCategory
        };

        // keys are {owningType}.{propertyName}
        private static Dictionary<string, HashSet<string>> s_categories = new()
        {
             {
                AppearanceCategory,
                new()
                {
                    "Avalonia.Controls.Border.BackgroundSizing",
                    "Avalonia.Controls.Border.BorderThickness",
                    "Avalonia.Visual.ClipToBounds",
                    "Avalonia.Visual.IsVisible",
                    "Avalonia.Visual.Opacity",
                    "Avalonia.Controls.Border.Background",
                    "Avalonia.Controls.Border.BorderBrush",
                    "Avalonia.Controls.Border.CornerRadius",
                    "Avalonia.StyledElement.RequestedThemeVariant",
                    "Avalonia.Animation.Animatable.Transitions"
                }
            },
            {
                CanvasCategory,
                new()
                {
                    "Avalonia.Controls.Canvas.Bottom" ,
                    "Avalonia.Controls.Canvas.Left",
                    "Avalonia.Controls.Canvas.Right",
                    "Avalonia.Controls.Canvas.Top"
                }
            },
            {
                CoreCategory,
                new()
                {
                    "Avalonia.StyledElement.Name",
                    "Avalonia.Visual.FlowDirection",
                    "Avalonia.Controls.ItemsControl.ItemsSource",
                    "Avalonia.Controls.Control.Tag"
                }
            },
            {
                BehaviorCategory,
                new()
                {
                    "Avalonia.Controls.Button.ClickMode",
                    "Avalonia.Controls.Button.IsCancel",
                    "Avalonia.Controls.Button.IsDefault",
                    "Avalonia.Controls.Button.IsPressed",
                    "Avalonia.Controls.ContentControl.HorizontalContentAlignment",
                    "Avalonia.Controls.ContentControl.VerticalContentAlignment",
                    "Avalonia.Controls.Primitives.ToggleButton.IsThreeState",
                    "Avalonia.Controls.StackPanel.Orientation",
                    "Avalonia.Controls.StackPanel.Spacing",
                    "Avalonia.Controls.TopLevel.AutoSafeAreaPadding",
                    "Avalonia.Input.DragDrop.AllowDrop",
                    "Avalonia.Input.Gestures.IsHoldingEnabled",
                    "Avalonia.Input.Gestures.IsHoldWithMouseEnabled",
                    "Avalonia.Input.InputElement.Focusable",
                    "Avalonia.Input.InputElement.IsEffectivelyEnabled",
                    "Avalonia.Input.InputElement.IsEnabled",
                    "Avalonia.Input.InputElement.IsFocused",
                    "Avalonia.Input.InputElement.IsHitTestVisible",
                    "Avalonia.Input.InputElement.IsKeyboardFocusWithin",
                    "Avalonia.Input.InputElement.IsPointerOver",
                    "Avalonia.Input.InputMethod.IsInputMethodEnabled",
                    "Avalonia.Input.KeyboardNavigation.IsTabStop",
                    "Avalonia.Input.KeyboardNavigation.TabIndex",
                    "Avalonia.Input.KeyboardNavigation.TabNavigation"
                }
            },
            {
                GridCategory,
                new()
                {
                    "Avalonia.Controls.Grid.Column",
                    "Avalonia.Controls.Grid.ColumnSpan",
                    "Avalonia.Controls.Grid.IsSharedSizeScope",
                    "Avalonia.Controls.Grid.Row",
                    "Avalonia.Controls.Grid.RowSpan"
                }
            },
            {
                GesturesCategory,
                new()
                {
                    "Avalonia.Input.Gestures.IsHoldingEnabled",
                    "Avalonia.Input.Gestures.IsHoldWithMouseEnabled"
                }
            },
            {
                LayoutCategory,
                new()
                {
                    "Avalonia.Controls.Decorator.Padding",
                    "Avalonia.Controls.Design.Height",
                    "Avalonia.Controls.Design.Width",
                    "Avalonia.Controls.DockPanel.Dock",
                    "Avalonia.Layout.Layoutable.Height",
                    "Avalonia.Layout.Layoutable.HorizontalAlignment",
                    "Avalonia.Layout.Layoutable.Margin",
                    "Avalonia.Layout.Layoutable.MaxHeight",
                    "Avalonia.Layout.Layoutable.MaxWidth",
                    "Avalonia.Layout.Layoutable.MinHeight",
                    "Avalonia.Layout.Layoutable.MinWidth",
                    "Avalonia.Layout.Layoutable.UseLayoutRounding",
                    "Avalonia.Layout.Layoutable.VerticalAlignment",
                    "Avalonia.Layout.Layoutable.Width",
                    "Avalonia.Visual.ZIndex"
                }
            },
            {
                ScrollingCategory,
                new()
                {
                    "Avalonia.Controls.ScrollViewer.AllowAutoHide",
                    "Avalonia.Controls.ScrollViewer.BringIntoViewOnFocusChange",
                    "Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibility",
                    "Avalonia.Controls.ScrollViewer.HorizontalSnapPointsAlignment",
                    "Avalonia.Controls.ScrollViewer.HorizontalSnapPointsType",
                    "Avalonia.Controls.ScrollViewer.IsDeferredScrollingEnabled",
                    "Avalonia.Controls.ScrollViewer.IsScrollChainingEnabled",
                    "Avalonia.Controls.ScrollViewer.IsScrollInertiaEnabled",
                    "Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibility",
                    "Avalonia.Controls.ScrollViewer.VerticalSnapPointsAlignment",
                    "Avalonia.Controls.ScrollViewer.VerticalSnapPointsType",
                    "Avalonia.Controls.StackPanel.AreHorizontalSnapPointsRegular",
                    "Avalonia.Controls.StackPanel.AreVerticalSnapPointsRegular"
                }
            },
            {
                SelectionCategory,
                new()
                {
                    "Avalonia.Controls.Primitives.SelectingItemsControl.AutoScrollToSelectedItem",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.IsSelected",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.IsTextSearchEnabled",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.SelectedIndex",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.SelectionMode",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.WrapSelection",
                    "Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItems"
                }
            },
            {
                TextCategory,
                new()
                {
                    "Avalonia.Controls.Documents.TextElement.FontSize",
                    "Avalonia.Controls.Documents.TextElement.FontStretch",
                    "Avalonia.Controls.Documents.TextElement.FontStyle",
                    "Avalonia.Controls.Documents.TextElement.FontWeight",
                    "Avalonia.Controls.Documents.TextElement.Foreground",
                    "Avalonia.Controls.Documents.TextElement.FontFamily",
                    "Avalonia.Controls.Documents.TextElement.FontFeatures",
                    "Avalonia.Controls.TextBlock.BaselineOffset",
                    "Avalonia.Controls.TextBlock.LetterSpacing",
                    "Avalonia.Controls.TextBlock.LineHeight",
                    "Avalonia.Controls.TextBlock.LineSpacing",
                    "Avalonia.Controls.TextBlock.MaxLines",
                    "Avalonia.Controls.TextBlock.Text",
                    "Avalonia.Controls.TextBlock.TextAlignment",
                    "Avalonia.Controls.TextBlock.TextWrapping",
                    "Avalonia.Controls.TextBlock.TextTrimming",
                    "Avalonia.Input.TextInput.TextInputOptions.AutoCapitalization",
                    "Avalonia.Input.TextInput.TextInputOptions.ContentType",
                    "Avalonia.Input.TextInput.TextInputOptions.IsSensitive",
                    "Avalonia.Input.TextInput.TextInputOptions.Lowercase",
                    "Avalonia.Input.TextInput.TextInputOptions.Multiline",
                    "Avalonia.Input.TextInput.TextInputOptions.ReturnKeyType",
                    "Avalonia.Input.TextInput.TextInputOptions.Uppercase"
                }
            },
            {
                ToolTipCategory,
                new()
                {
                    "Avalonia.Controls.ToolTip.BetweenShowDelay",
                    "Avalonia.Controls.ToolTip.HorizontalOffset",
                    "Avalonia.Controls.ToolTip.IsOpen",
                    "Avalonia.Controls.ToolTip.Placement",
                    "Avalonia.Controls.ToolTip.ServiceEnabled",
                    "Avalonia.Controls.ToolTip.ShowDelay",
                    "Avalonia.Controls.ToolTip.ShowOnDisabled",
                    "Avalonia.Controls.ToolTip.VerticalOffset"
                }
            }
        };

        /// <summary>
        /// Returns the category name for one property. propertyFullName is the owner's full type
        /// name plus the property name; for example, "Avalonia.Layout.Layoutable.Width" yields
        /// Layout. ownerType is used only for the automation check. A null or unknown name matches
        /// no set and yields Misc.
        /// </summary>
        public static string GetCategory(string propertyFullName, string ownerType)
        {
            // Runs before the sets so that every property owned by AutomationProperties goes to
            // Automation, whatever its name. No set lists automation properties, so without this
            // check they would all fall to Misc.
            if (ownerType == "Avalonia.Automation.AutomationProperties")
            {
                // Returns without looking at propertyFullName, so a property that is also listed
                // in a set still reports Automation.
                return AutomationCategory;
            }

            // Scans the categories one at a time and stops at the first set that contains the
            // name. Each Contains is a hash lookup, so the cost grows with the number of
            // categories, not the number of properties. For a name present in several sets, the
            // enumeration order decides which category wins.
            foreach (var kvp in s_categories)
            {
                // Uses an exact ordinal match, so "avalonia.visual.opacity" does not match
                // "Avalonia.Visual.Opacity".
                if (kvp.Value.Contains(propertyFullName))
                {
                    // Returns the category key; for example, "Avalonia.Controls.Grid.Row" gives
                    // Grid.
                    return kvp.Key;
                }
            }

            // Reached when the owner is not AutomationProperties and no set holds the name, such
            // as for any property not spelled out in the sets above.
            return MiscCategory;
        }
    }
}
