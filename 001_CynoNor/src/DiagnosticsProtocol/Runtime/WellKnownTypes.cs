/*
 * Defines fixed numeric TypeId values for common CLR value types and for framework types, and
 * collects them into two sets, ClrTypes and FrameworkTypes. The static constructor creates every
 * id through clr or framework, which also add it to the matching set. Because of this, both sets
 * must exist before the first such call. IsPrimitive depends on the primitive ids forming one
 * unbroken numeric range.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CynoNor.DiagnosticsProtocol.Runtime;

internal static class WellKnownTypes
{
    /// <summary>
    /// Backing sets; they are exposed only as IEnumerable so callers cannot add ids.
    /// </summary>
    private static readonly HashSet<TypeId> clrTypes;
    private static readonly HashSet<TypeId> frameworkTypes;

    static WellKnownTypes()
    {
        // The sets are created and published first, because every clr and framework call below
        // adds to them.
        clrTypes = new HashSet<TypeId>(); 
        ClrTypes = clrTypes;
        frameworkTypes = new HashSet<TypeId>(); 
        FrameworkTypes = frameworkTypes;
        String = clr(1);
        Type = clr(2);
        Array = clr(3);
        ObjectId = clr(4);

        // Each type is followed by its nullable form at the next id. Ids 10 through 35 must stay
        // contiguous and contain only primitives, because IsPrimitive tests this range.
        Boolean = clr(10);
        NullableBoolean = clr(11);
        Char = clr(12);
        NullableChar = clr(13);

        SByte = clr(14);
        NullableSByte = clr(15);
        Byte = clr(16);
        NullableByte = clr(17);

        Int16 = clr(18);
        NullableInt16 = clr(19);
        UInt16 = clr(20);
        NullableUInt16 = clr(21);

        Int32 = clr(22);
        NullableInt32 = clr(23);
        UInt32 = clr(24);
        NullableUInt32 = clr(25);

        Int64 = clr(26);
        NullableInt64 = clr(27);
        UInt64 = clr(28);
        NullableUInt64 = clr(29);

        Single = clr(30);
        NullableSingle = clr(31);
        Double = clr(32);
        NullableDouble = clr(33);

        Decimal = clr(34);
        NullableDecimal = clr(35);

        // Ids 50–53 lie outside the 10–35 range, so IsPrimitive is false for Uri, Guid, TimeSpan
        // and DateTime.
        Uri = clr(50);
        Guid = clr(51);

        TimeSpan = clr(52);
        DateTime = clr(53);

        // Framework ids start at 201, well away from the CLR ids.
        Color = framework(201);
        Thickness = framework(202);
        CornerRadius = framework(203);
        Point = framework(204);
        Size = framework(205);
        Rect = framework(206);
        PixelPoint = framework(207);
        PixelSize = framework(208);
        PixelRect = framework(209);
        RelativeScalar = framework(210);
        RelativePoint = framework(211);
        RelativeRect = framework(212);
        Vector = framework(213);
        Vector3D = framework(214);
        Matrix = framework(215);
        BoxShadow = framework(216);
        BoxShadows = framework(217);
        IEffect = framework(218);
        ITransform = framework(219);
        IBrush = framework(220);
        RowDefinitions = framework(221);
        ColumnDefinitions = framework(222);
    }

    /// <summary>
    /// String is matched on its own; everything else is a range test. For example, Int32 (22) falls
    /// within 10–35 and is primitive, Type (2) is not, and Guid (51) is not.
    /// </summary>
    public static bool IsPrimitive(TypeId type) => type == String || (type.Value >= Boolean.Value && type.Value <= NullableDecimal.Value);

    /// <summary>
    /// Every id created through clr: 1–4, 10–35 and 50–53.
    /// </summary>
    public static IEnumerable<TypeId> ClrTypes { get; }

    public static TypeId String { get; }
    public static TypeId Type { get; }
    public static TypeId Array { get; }
    public static TypeId ObjectId { get; }

    public static TypeId Boolean { get; }
    public static TypeId NullableBoolean { get; }
    public static TypeId Char { get; }
    public static TypeId NullableChar { get; }

    public static TypeId SByte { get; }
    public static TypeId NullableSByte { get; }
    public static TypeId Byte { get; }
    public static TypeId NullableByte { get; }

    public static TypeId Int16 { get; }
    public static TypeId NullableInt16 { get; }
    public static TypeId UInt16 { get; }
    public static TypeId NullableUInt16 { get; }

    public static TypeId Int32 { get; }
    public static TypeId NullableInt32 { get; }
    public static TypeId UInt32 { get; }
    public static TypeId NullableUInt32 { get; }

    public static TypeId Int64 { get; }
    public static TypeId NullableInt64 { get; }
    public static TypeId UInt64 { get; }
    public static TypeId NullableUInt64 { get; }

    public static TypeId Single { get; }
    public static TypeId NullableSingle { get; }
    public static TypeId Double { get; }
    public static TypeId NullableDouble { get; }

    public static TypeId Decimal { get; }
    public static TypeId NullableDecimal { get; }

    public static TypeId TimeSpan { get; }
    public static TypeId DateTime { get; }

    public static TypeId Uri { get; }
    public static TypeId Guid { get; }

    /// <summary>
    /// Every id created through framework: 201 through 222.
    /// </summary>
    public static IEnumerable<TypeId> FrameworkTypes { get; }
    public static TypeId Color { get; }
    public static TypeId Thickness { get; }
    public static TypeId CornerRadius { get; }
    public static TypeId Point { get; }
    public static TypeId Size { get; }
    public static TypeId Rect { get; }
    public static TypeId PixelPoint { get; }
    public static TypeId PixelSize { get; }
    public static TypeId PixelRect { get; }
    public static TypeId RelativeScalar { get; }
    public static TypeId RelativePoint { get; }
    public static TypeId RelativeRect { get; }
    public static TypeId Vector { get; }
    public static TypeId Vector3D { get; }
    public static TypeId Matrix { get; }
    public static TypeId BoxShadow { get; }
    public static TypeId BoxShadows { get; }
    public static TypeId IEffect { get; }
    public static TypeId ITransform { get; }
    public static TypeId IBrush { get; }
    public static TypeId RowDefinitions { get; }
    public static TypeId ColumnDefinitions { get; }

    /// <summary>
    /// Creates an id and records it as a CLR type; the static constructor is its only caller.
    /// </summary>
    private static TypeId clr(int id)
    {
        var typeId = new TypeId(id);
        clrTypes.Add(typeId);
        return typeId;
    }

    /// <summary>
    /// Creates an id and records it as a framework type; the static constructor is its only caller.
    /// </summary>
    private static TypeId framework(int id)
    {
        var typeId = new TypeId(id);
        frameworkTypes.Add(typeId);
        return typeId;
    }
}
