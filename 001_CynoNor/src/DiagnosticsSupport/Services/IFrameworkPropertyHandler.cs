/*
 * Reads, writes and describes framework-specific properties identified by MemberId, converting
 * values through a RuntimeObjectConverter. It also opens bitmap streams and reports which of the
 * given properties changed.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport.Services;

internal interface IFrameworkPropertyHandler
{
    bool IsFrameworkObject(object obj);
    bool IsFrameworkProperty(MemberId propertyId);
    IEnumerable<PropertyReference> GetFrameworkProperties(Type type);
    PropertyDefinition GetFrameworkPropertyDefinition(Type type, MemberId propertyId, RuntimeObjectConverter objectConverter);
    PropertyValue GetFrameworkPropertyValue(object obj, MemberId propertyId, RuntimeObjectConverter objectConverter);
    /// <summary>
    /// Takes no converter, unlike GetFrameworkPropertyValue, and returns the value as an object.
    /// </summary>
    object? GetFrameworkPropertyRawValue(object obj, MemberId propertyId);
    void SetFrameworkPropertyValue(object obj, MemberId propertyId, PropertyValue value, RuntimeObjectConverter objectConverter);
    /// <summary>
    /// The result may be null, so callers need to check it.
    /// </summary>
    Task<Stream?> TryGetBitmapStreamAsync(object bitmapObj, ImageOptions options);
    IObservable<MemberId> OnPropertyChanged(object obj, IEnumerable<MemberId> properties);
}
