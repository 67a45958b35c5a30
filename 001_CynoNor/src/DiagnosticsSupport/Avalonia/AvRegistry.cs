/*
 * Keeps shared registries for Avalonia properties and routed events. It converts an Avalonia
 * property into a protocol PropertyReference whose key comes from the property registry and whose
 * property and declaring types are converted to type references.
 */
using System.Diagnostics.CodeAnalysis;

using Avalonia;
using Avalonia.Interactivity;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia;

internal static class AvRegistry
{
    public static ObjectRegistry<AvaloniaProperty> AvaloniaProperties { get; } = new();

    public static ObjectRegistry<RoutedEvent> RoutedEvents { get; } = new();

    [return: NotNullIfNotNull("property")]
    public static PropertyReference? AsPropertyReference(this AvaloniaProperty? property)
    {
        if (property is null)
        {
            return null;
        }

        // Attached properties get an Owner.Name label, for example Grid.Row, so they stay distinct
        // from a plain property named Row on the target element.
        var name = (property.IsAttached ? property.OwnerType.Name + "." + property.Name : property.Name);
        return new PropertyReference(AvaloniaProperties.GetOrCreateKey(property), name)
        {
            PropertyType = property.PropertyType.AsTypeReference(),
            DeclaringType = property.OwnerType.AsTypeReference()
        };
    }
}
