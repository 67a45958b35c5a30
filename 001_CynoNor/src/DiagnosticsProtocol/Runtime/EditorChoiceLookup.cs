/*
 * Builds lookup tables from a set of choice variants so that a choice can be found by its
 * converted object key, its display name, or the JSON text of its value. The constructor fills all
 * four tables in one pass, and later choices with an equal key, name or JSON text overwrite
 * earlier entries. The variant and reference lookups map JSON text to the object key, then the key
 * to its display name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CynoNor.DiagnosticsProtocol.Runtime;

internal sealed class EditorChoiceLookup
{
    private readonly Dictionary<object, string> _displayNames = new();
    private readonly Dictionary<object, ObjectValueVariant> _variants = new();
    private readonly Dictionary<string, object> _variantJsonKeys = new();
    private readonly Dictionary<string, ObjectValueVariant> _variantsByName = new();

    public EditorChoiceLookup(IReadOnlyCollection<ObjectValueVariant> choices, VariantConverter variantConverter)
    {
        foreach (var variant in choices)
        {
            // A null conversion aborts construction, so every stored key is non-null.
            var key = variantConverter.AsObject(variant)
                      ?? throw new System.ArgumentException($"Choice cannot be converted to object: {variant}");

            // Falls back to the key's own text when the converter gives no preview.
            var displayName = variantConverter.TryResolveDisplayPreview(variant) ?? key.ToString();
            var variantJsonKey = variant.ValueAsJson.ToString();

            _displayNames[key] = displayName;
            _variants[key] = variant;
            _variantJsonKeys[variantJsonKey] = key;
            _variantsByName[displayName] = variant;
        }
    }

    public bool IsValidKey([NotNullWhen(true)] object? key) => key is not null && _displayNames.ContainsKey(key);

    public bool TryGetDisplayName(object key, [NotNullWhen(true)] out string? displayName) => _displayNames.TryGetValue(key, out displayName);

    public bool TryGetDisplayName(ObjectValueVariant variant, [NotNullWhen(true)] out string? result)
    {
        if (_variantJsonKeys.TryGetValue(variant.ValueAsJson.ToString(), out var key))
            return TryGetDisplayName(key, out result);
        result = null;
        return false;
    }

    public bool TryGetDisplayName(RuntimeObjectReference reference, [NotNullWhen(true)] out string? result)
    {
        // The id's text must equal a choice's JSON text exactly to match.
        if (_variantJsonKeys.TryGetValue(reference.Id.ToString(), out var key))
            return TryGetDisplayName(key, out result);
        result = null;
        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown key, so callers can check IsValidKey first.
    /// </summary>
    public ObjectValueVariant GetVariant(object key) => _variants[key];

    public bool TryGetByName(string name, [NotNullWhen(true)] out ObjectValueVariant? variant) => _variantsByName.TryGetValue(name, out variant);

    public ICollection<ObjectValueVariant> GetVariants() => _variants.Values;
}
