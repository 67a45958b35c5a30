/*
 * Maps a fixed set of Avalonia value types to protocol TypeReferences with well-known ids, in both
 * directions. The static constructor builds both dictionaries before any member is used. Preset
 * copies each id and type pair into ClrRegistry.Type, and a flag limits it to a single run.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia;

internal static class AvnTypes
{
    /// <summary>
    /// This flag is set at the start of the first Preset call, so every later call returns at once.
    /// </summary>
    private static bool s_presetCompleted;

    static AvnTypes()
    {
        ProtocolTypes = new Dictionary<Type, TypeReference>
        {
            [typeof(Color)] = FromType<Color>(WellKnownTypes.Color),
            [typeof(Thickness)] = FromType<Thickness>(WellKnownTypes.Thickness),
            [typeof(CornerRadius)] = FromType<CornerRadius>(WellKnownTypes.CornerRadius),
            [typeof(Point)] = FromType<Point>(WellKnownTypes.Point),
            [typeof(Size)] = FromType<Size>(WellKnownTypes.Size),
            [typeof(Rect)] = FromType<Rect>(WellKnownTypes.Rect),
            [typeof(PixelPoint)] = FromType<PixelPoint>(WellKnownTypes.PixelPoint),
            [typeof(PixelSize)] = FromType<PixelSize>(WellKnownTypes.PixelSize),
            [typeof(PixelRect)] = FromType<PixelRect>(WellKnownTypes.PixelRect),
            [typeof(RelativeScalar)] = FromType<RelativeScalar>(WellKnownTypes.RelativeScalar),
            [typeof(RelativePoint)] = FromType<RelativePoint>(WellKnownTypes.RelativePoint),
            [typeof(RelativeRect)] = FromType<RelativeRect>(WellKnownTypes.RelativeRect),
            [typeof(Vector)] = FromType<Vector>(WellKnownTypes.Vector),
            [typeof(Vector3D)] = FromType<Vector3D>(WellKnownTypes.Vector3D),
            [typeof(Matrix)] = FromType<Matrix>(WellKnownTypes.Matrix),
            [typeof(BoxShadow)] = FromType<BoxShadow>(WellKnownTypes.BoxShadow),
            [typeof(BoxShadows)] = FromType<BoxShadows>(WellKnownTypes.BoxShadows),
            [typeof(RowDefinitions)] = FromType<RowDefinitions>(WellKnownTypes.RowDefinitions),
            [typeof(ColumnDefinitions)] = FromType<ColumnDefinitions>(WellKnownTypes.ColumnDefinitions),
            [typeof(IEffect)] = FromType<IEffect>(WellKnownTypes.IEffect),
            [typeof(ITransform)] = FromType<ITransform>(WellKnownTypes.ITransform),
            [typeof(IBrush)] = FromType<IBrush>(WellKnownTypes.IBrush)
        };

        // This inverts ProtocolTypes by id. ToDictionary throws if two entries share a TypeId, so
        // each WellKnownTypes id used above must be distinct.
        ClrTypes = ProtocolTypes.ToDictionary(p => p.Value.Id, p => p.Key);
    }

    public static void Preset()
    {
        if (s_presetCompleted)
        {
            return;
        }

        s_presetCompleted = true;

        foreach (var type in ProtocolTypes)
        {
            // Each type is handed to the CLR type registry under its fixed well-known id.
            ClrRegistry.Type.Preset(type.Value.Id, type.Key);
        }
    }

    public static IReadOnlyDictionary<Type, TypeReference> ProtocolTypes { get; }

    public static IReadOnlyDictionary<TypeId, Type> ClrTypes { get; }

    /// <summary>
    /// Pairs a well-known id with the CLR type given as the generic argument.
    /// </summary>
    private static TypeReference FromType<TType>(TypeId type) => TypeReference.FromType(type, typeof(TType));
}
