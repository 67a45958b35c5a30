/*
 * Helps present Avalonia properties. It hides properties that are internal or only used for
 * diagnostics, finds the static field that registers a property through a cached reflection
 * lookup, and reads and writes Grid row and column definitions. The nested Grid class registers
 * RowDefinitions and ColumnDefinitions as styled properties on its own type. The virtual get and
 * set methods match those property objects and route values to the real Avalonia Grid control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Input;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal static class AvnPropertyHelper
{
    /// <summary>
    /// The name checks run first, then checks by identity. The OwnerType test hides every property
    /// registered by the owner of PreviewWith, not only that one property.
    /// </summary>
    public static bool IsPropertyBanned(AvaloniaProperty property)
    {
        return property.Name.StartsWith("__AvaloniaReserved") ||
               property.Name == "IsPointerOverProperty" ||
               property == InputElement.IsKeyboardFocusWithinProperty ||
               property == global::Avalonia.Controls.Primitives.AccessText.ShowAccessKeyProperty ||
               property == NameScope.NameScopeProperty ||
               property.OwnerType == global::Avalonia.Controls.Design.PreviewWithProperty.OwnerType ||
               property == DiagnosticsOverlayLayer.IsDebugOverlayProperty
            ;
    }

    /// <summary>
    /// Misses are cached too, because a null field is stored, so a failed search is not repeated
    /// for the same property.
    /// </summary>
    private static readonly Dictionary<AvaloniaProperty, FieldInfo> _propRegistrations = new();

    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2075")]
    public static FieldInfo? TryGetPropertyRegistration(AvaloniaProperty property)
    {
        if (_propRegistrations.TryGetValue(property, out var registration))
            return registration;

        // The usual pattern comes first: a property named Width is found in a static field named
        // WidthProperty.
        var field = property.OwnerType.GetField(property.Name + "Property", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        if (field == null)
        {
            // In case if it's derived property
            var propName = property.Name.TrimStart('_');
            // Leading underscores are trimmed, then the first static AvaloniaProperty field whose
            // name contains the rest, ignoring case, is taken. For example, "_Foo" can match
            // "FooProperty".
            field = property.OwnerType
                .GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(f => f.Name.Contains(propName, StringComparison.OrdinalIgnoreCase) && typeof(AvaloniaProperty).IsAssignableFrom(f.FieldType));
        }

        _propRegistrations[property] = field!;

        return field;
    }

    // AvaloniaPropertyValue's constructor is public at run time only (Avalonia's reference assembly hides it).
    [UnsafeAccessor(UnsafeAccessorKind.Constructor)]
    private static extern AvaloniaPropertyValue NewAvaloniaPropertyValue(AvaloniaProperty property, object? value, BindingPriority priority, string? diagnostic, bool isOverriddenCurrentValue);

    /// <summary>
    /// Inside this class, Grid resolves to the nested type, so the property checks compare against
    /// its registrations while the object test uses the real control. The value is reported at
    /// LocalValue priority with isOverriddenCurrentValue set to true.
    /// </summary>
    public static AvaloniaPropertyValue? TryGetVirtualPropertyValue(AvaloniaObject avaloniaObject, AvaloniaProperty property)
    {
        if (avaloniaObject is global::Avalonia.Controls.Grid grid)
        {
            if (property == Grid.ColumnDefinitionsProperty)
                return NewAvaloniaPropertyValue(property, grid.ColumnDefinitions,  BindingPriority.LocalValue, null, true);

            if (property == Grid.RowDefinitionsProperty)
                return NewAvaloniaPropertyValue(property, grid.RowDefinitions,  BindingPriority.LocalValue, null, true);
        }

        return null;
    }
    
    /// <summary>
    /// A null or wrongly typed value resets the control to empty definitions rather than null. The
    /// method returns true only when one of the two Grid properties was handled.
    /// </summary>
    public static bool TrySetVirtualPropertyValue(AvaloniaObject avaloniaObject, AvaloniaProperty property, object? value)
    {
        if (avaloniaObject is global::Avalonia.Controls.Grid grid)
        {
            if (property == Grid.ColumnDefinitionsProperty)
            {
                grid.ColumnDefinitions = value as ColumnDefinitions ?? new ColumnDefinitions();
                return true;
            }

            if (property == Grid.RowDefinitionsProperty)
            {
                grid.RowDefinitions = value as RowDefinitions ?? new RowDefinitions();
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Provides property objects for the Grid definition collections so the helpers above have
    /// something to match.
    /// </summary>
    public class Grid : AvaloniaObject
    {
        public static readonly StyledProperty<RowDefinitions?> RowDefinitionsProperty =
            AvaloniaProperty.Register<Grid, RowDefinitions?>(nameof(RowDefinitions));

        public static readonly StyledProperty<ColumnDefinitions?> ColumnDefinitionsProperty =
            AvaloniaProperty.Register<Grid, ColumnDefinitions?>(nameof(ColumnDefinitions));
    }
}
