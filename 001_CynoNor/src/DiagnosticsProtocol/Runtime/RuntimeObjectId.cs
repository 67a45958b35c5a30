/*
 * Wraps an int as a typed object id that converts implicitly to and from int, and groups ids into
 * a read-only list whose text form is either a supplied preview or the element type name with a
 * count.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal record struct RuntimeObjectId(int Value)
{
    public static implicit operator int(RuntimeObjectId value) => value.Value;
    public static implicit operator RuntimeObjectId(int value) => new(value);

    public override string ToString() => Value.ToString();
}

internal class RuntimeObjectIdCollection : ReadOnlyCollection<RuntimeObjectId>
{
    /// <summary>
    /// The base class wraps inner without copying, so later changes to inner show through.
    /// </summary>
    public RuntimeObjectIdCollection(IList<RuntimeObjectId> inner, TypeReference innerType, string? displayPreview = null)
        : base(inner)
    {
        this.innerType = innerType;
        this.displayPreview = displayPreview;
    }

    private TypeReference innerType;
    private string? displayPreview;

    public override string ToString()
        => displayPreview ?? $"[{innerType.Name}] (Count = {Count})";
}
