/*
 * Runtime inspection contract that resolves type and property definitions, reads and writes
 * property values on a runtime object, renders a property as an image stream, and observes
 * changes.
 */
using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsProtocol.Runtime;

internal interface IRuntimeService {
    Task<IReadOnlyCollection<TypeDefinition>> ResolveTypes(IEnumerable<TypeId> typeIds);

    Task<IReadOnlyCollection<PropertyDefinition>> GetProperties(PropertyFilter filter);

    /// <summary>
    /// Results are keyed by MemberId, so each requested property maps to one value.
    /// </summary>
    Task<IReadOnlyDictionary<MemberId, PropertyValue>> GetPropertyValues(
        RuntimeObjectId objectId, 
        IReadOnlyCollection<MemberId> propertyIds);

    Task<Stream> GetImageStream(RuntimeObjectId objectId, MemberId propertyId, ImageOptions options);

    /// <summary>
    /// A write names a PropertyValueSource along with the value itself.
    /// </summary>
    Task SetPropertyValue(RuntimeObjectId objectId, MemberId propertyId, ValueVariant variant, PropertyValueSource source);

    /// <summary>
    /// Takes the same object and property ids as GetPropertyValues, but pushes dictionaries of
    /// values over time.
    /// </summary>
    IObservable<IReadOnlyDictionary<MemberId, PropertyValue>> PropertyChanged(
        RuntimeObjectId objectId,
        IReadOnlyCollection<MemberId> propertyIds);
}
