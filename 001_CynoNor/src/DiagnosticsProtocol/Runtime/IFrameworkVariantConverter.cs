/*
 * Converts framework values to and from ObjectValueVariant, parses strings by TypeId, and exposes
 * the framework's unset sentinel.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal interface IFrameworkVariantConverter {
    object UnsetValue { get; }

    ObjectValueVariant SerializeValue(object value);

    object? DeserializeValue(ObjectValueVariant variant);

    object? ParseFromString(string value, TypeId typeId);
}
