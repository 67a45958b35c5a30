/*
 * Converts Avalonia property values to and from compact JSON for the diagnostics protocol, and
 * parses them from text. SerializeValue finds a protocol type reference for a value, gets a cached
 * JsonTypeInfo whose converter is bound to that type id, and JsonSerializer then calls Serialize.
 * Serialize writes each supported struct, brush, transform or effect as a positional JSON array or
 * a single scalar. DeserializeValue takes the reverse path through the same cached type info into
 * Deserialize, which must read elements in exactly the order Serialize wrote them. ParseFromString
 * is a separate path that hands text to the matching Avalonia Parse method.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport.Avalonia;

/// <summary>
/// Implements the protocol's converter interface for Avalonia. It has no instance fields: all
/// shared state is the static type-info cache and the AvnTypes tables it looks up.
/// </summary>
internal class AvnFrameworkVariantConverter : IFrameworkVariantConverter
{
    /// <summary>
    /// A static constructor runs once, before the first instance is created or any static member is
    /// used. This guarantees AvnTypes.Preset has run before SerializeValue or DeserializeValue read
    /// AvnTypes.ProtocolTypes or AvnTypes.ClrTypes.
    /// </summary>
    static AvnFrameworkVariantConverter()
    {
        AvnTypes.Preset();
    }
    
    /// <summary>
    /// Exposes Avalonia's own unset sentinel, so callers can compare property values against it
    /// without referencing Avalonia themselves.
    /// </summary>
    public object UnsetValue => AvaloniaProperty.UnsetValue;

    /// <summary>
    /// Returns a JSON variant tagged with the protocol type reference, or null when the value's
    /// type has no entry in AvnTypes.ProtocolTypes. The value must not be null, because the lookup
    /// key comes from value!.GetType().
    /// </summary>
    public ObjectValueVariant? SerializeValue(object? value)
    {
        // Every brush, effect and transform is looked up under its interface type, so a single
        // table entry covers all of its implementations. Other values are looked up by their exact
        // runtime type, so a subclass of a listed type gets no match.
        Type type = value is IBrush ? typeof(IBrush) : (value is IEffect ? typeof(IEffect) : (value is ITransform ? typeof(ITransform) : value!.GetType()));
        TypeReference? reference;
        // The type-info lookup is keyed by the reference's Id. As a result, the same TypeId drives
        // both Serialize here and Deserialize on the way back.
        if (AvnTypes.ProtocolTypes.TryGetValue(type, out reference))
        {
            JsonNode? obj = JsonSerializer.SerializeToNode(value, GetTypeInfo(reference.Id));
            // Serialize writes at least one token for every accepted type, so a null node is
            // treated as an invariant violation rather than as an empty result.
            if (obj == null)
            {
                throw new InvalidOperationException("SerializeValue wasn't expected to return null. Type: " + reference);
            }
            return new ObjectValueVariant(obj, reference, null);
        }
        return null;
    }
    
    /// <summary>
    /// Returns null for a type id missing from AvnTypes.ClrTypes. For a known id, it hands the
    /// stored JSON to the converter bound to that id, and Deserialize then picks its branch from
    /// the id alone.
    /// </summary>
    public object? DeserializeValue(ObjectValueVariant variant)
    {
        // Only the presence of the id matters here; the mapped CLR type is discarded. The
        // type-info cache is keyed by TypeId, not by CLR type.
        if (AvnTypes.ClrTypes.TryGetValue(variant.TypeReference.Id, out _))
        {
            return JsonSerializer.Deserialize(variant.ValueAsJson, GetTypeInfo(variant.TypeReference.Id));
        }
        return null;
    }

    #region SERIALIZATION/DESERIALIZATION
    /// <summary>
    /// Writes one value as a JSON scalar or as a positional array with no property names.
    /// Deserialize reads by position, so any change to the element order or count here must be
    /// mirrored there. Nested values, such as brush points and shadows, recurse into this method.
    /// </summary>
    private static void Serialize(Utf8JsonWriter writer, object obj)
    {
        if(writer is null) throw new ArgumentNullException(nameof(writer));
        if(obj is null) throw new ArgumentNullException(nameof(obj));
        
        switch (obj)
        {
            // A color becomes one unsigned number from ToUInt32, which Color.FromUInt32 reverses.
            case Color color:
                writer.WriteNumberValue(color.ToUInt32());
                break;
            
            // Fields are written in Thickness constructor order. For example, Thickness(1, 2, 3,
            // 4) becomes [1,2,3,4], and Deserialize passes the elements straight back to the
            // constructor.
            case Thickness thickness:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, thickness.Left);
                WriteDoubleValueSafe(writer, thickness.Top);
                WriteDoubleValueSafe(writer, thickness.Right);
                WriteDoubleValueSafe(writer, thickness.Bottom);
                writer.WriteEndArray();
                break;
            
            // The order is clockwise from the top-left corner, matching the CornerRadius
            // constructor that Deserialize calls.
            case CornerRadius cornerRadius:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, cornerRadius.TopLeft);
                WriteDoubleValueSafe(writer, cornerRadius.TopRight);
                WriteDoubleValueSafe(writer, cornerRadius.BottomRight);
                WriteDoubleValueSafe(writer, cornerRadius.BottomLeft);
                writer.WriteEndArray();
                break;
            
            case Point point:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, point.X);
                WriteDoubleValueSafe(writer, point.Y);
                writer.WriteEndArray();
                break;
            
            case Size size:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, size.Width);
                WriteDoubleValueSafe(writer, size.Height);
                writer.WriteEndArray();
                break;
            
            // Written as origin then size: [x, y, width, height].
            case Rect rect:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, rect.X);
                WriteDoubleValueSafe(writer, rect.Y);
                WriteDoubleValueSafe(writer, rect.Width);
                WriteDoubleValueSafe(writer, rect.Height);
                writer.WriteEndArray();
                break;
            
            // Pixel types hold integers, so they use plain number writes; Deserialize reads them
            // with GetInt32.
            case PixelPoint pixelPoint:
                writer.WriteStartArray();
                writer.WriteNumberValue(pixelPoint.X);
                writer.WriteNumberValue(pixelPoint.Y);
                writer.WriteEndArray();
                break;
            
            case PixelSize pixelSize:
                writer.WriteStartArray();
                writer.WriteNumberValue(pixelSize.Width);
                writer.WriteNumberValue(pixelSize.Height);
                writer.WriteEndArray();
                break;
            
            case PixelRect pixelRect:
                writer.WriteStartArray();
                writer.WriteNumberValue(pixelRect.X);
                writer.WriteNumberValue(pixelRect.Y);
                writer.WriteNumberValue(pixelRect.Width);
                writer.WriteNumberValue(pixelRect.Height);
                writer.WriteEndArray();
                break;
            
            // The leading boolean encodes the unit: true means Relative and false means Absolute.
            // For example, a 50% relative scalar becomes [true,0.5].
            case RelativeScalar relativeScalar:
                writer.WriteStartArray();
                writer.WriteBooleanValue(relativeScalar.Unit == RelativeUnit.Relative);
                WriteDoubleValueSafe(writer, relativeScalar.Scalar);
                writer.WriteEndArray();
                break;
            
            case RelativePoint relativePoint:
                writer.WriteStartArray();
                writer.WriteBooleanValue(relativePoint.Unit == RelativeUnit.Relative);
                WriteDoubleValueSafe(writer, relativePoint.Point.X);
                WriteDoubleValueSafe(writer, relativePoint.Point.Y);
                writer.WriteEndArray();
                break;
            
            case RelativeRect relativeRect:
                writer.WriteStartArray();
                writer.WriteBooleanValue(relativeRect.Unit == RelativeUnit.Relative);
                WriteDoubleValueSafe(writer, relativeRect.Rect.X);
                WriteDoubleValueSafe(writer, relativeRect.Rect.Y);
                WriteDoubleValueSafe(writer, relativeRect.Rect.Width);
                WriteDoubleValueSafe(writer, relativeRect.Rect.Height);
                writer.WriteEndArray();
                break;
            
            case Vector vector:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, vector.X);
                WriteDoubleValueSafe(writer, vector.Y);
                writer.WriteEndArray();
                break;
            
            case Vector3D vector3D:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, vector3D.X);
                WriteDoubleValueSafe(writer, vector3D.Y);
                WriteDoubleValueSafe(writer, vector3D.Z);
                writer.WriteEndArray();
                break;
            
            // All nine matrix elements are written in row order, M11 through M33, so a perspective
            // matrix also round-trips.
            case Matrix matrix:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, matrix.M11);
                WriteDoubleValueSafe(writer, matrix.M12);
                WriteDoubleValueSafe(writer, matrix.M13);
                WriteDoubleValueSafe(writer, matrix.M21);
                WriteDoubleValueSafe(writer, matrix.M22);
                WriteDoubleValueSafe(writer, matrix.M23);
                WriteDoubleValueSafe(writer, matrix.M31);
                WriteDoubleValueSafe(writer, matrix.M32);
                WriteDoubleValueSafe(writer, matrix.M33);
                writer.WriteEndArray();
                break;
            
            // The packed color goes through the double helper, but it is a finite integer, so it
            // is written as a whole-number token that GetUInt32 reads back. IsInset comes last,
            // after the four doubles.
            case BoxShadow boxShadow:
                writer.WriteStartArray();
                WriteDoubleValueSafe(writer, boxShadow.Color.ToUInt32());
                WriteDoubleValueSafe(writer, boxShadow.OffsetX);
                WriteDoubleValueSafe(writer, boxShadow.OffsetY);
                WriteDoubleValueSafe(writer, boxShadow.Blur);
                WriteDoubleValueSafe(writer, boxShadow.Spread);
                writer.WriteBooleanValue(boxShadow.IsInset);
                writer.WriteEndArray();
                break;
            
            // Each shadow becomes its own nested array inside the outer array. An empty collection
            // gives [].
            case BoxShadows boxShadows:
                writer.WriteStartArray();
                foreach (BoxShadow shadow in boxShadows)
                {
                    Serialize(writer, shadow);
                }
                writer.WriteEndArray();
                break;
            
            // Grid definitions travel as their ToString text and are rebuilt with Parse, not as
            // arrays.
            case RowDefinitions rowDefinitions:
                writer.WriteStringValue(rowDefinitions.ToString());
                break;
            
            case ColumnDefinitions columnDefinitions:
                writer.WriteStringValue(columnDefinitions.ToString());
                break;
            
            // Brush layout: [kind, opacity, [transform, origin] or [], kind-specific fields...].
            // The kind number selects which trailing fields Deserialize expects.
            case IBrush brush:
                writer.WriteStartArray();
                // This switch expression takes the first matching arm. Any brush outside these
                // seven gets -1, for which Deserialize returns null.
                writer.WriteNumberValue(brush switch
                {
                    ISolidColorBrush => 1,
                    ILinearGradientBrush => 2,
                    IConicGradientBrush => 3,
                    IRadialGradientBrush => 4,
                    IImageBrush => 5,
                    DrawingBrush => 6,
                    VisualBrush => 7,
                    _ => -1
                });
                WriteDoubleValueSafe(writer, brush.Opacity);
                writer.WriteStartArray();
                // An absent or identity transform is written as an empty array; on reading this
                // gives a null transform and a default origin. The origin is written only together
                // with a transform.
                ITransform? transform = brush.Transform;
                if (transform != null && !transform.Value.IsIdentity)
                {
                    Serialize(writer, transform);
                    Serialize(writer, brush.TransformOrigin);
                }
                writer.WriteEndArray();
                switch (brush)
                {
                    // Solid brushes end with a single packed color.
                    case ISolidColorBrush solidColorBrush:
                        writer.WriteNumberValue(solidColorBrush.Color.ToUInt32());
                        break;
                    
                    // Each gradient stop is written as two flat entries, offset then color, inside
                    // one array. For example, two stops give [0,c1,1,c2], and Deserialize reads
                    // them back in pairs.
                    case IGradientBrush gradientBrush:
                        writer.WriteNumberValue((int)gradientBrush.SpreadMethod);
                        writer.WriteStartArray();
                        IReadOnlyList<IGradientStop> stops = gradientBrush.GradientStops;
                        for (int i = 0; i < stops.Count; i++)
                        {
                            IGradientStop stop = stops[i];
                            WriteDoubleValueSafe(writer, stop.Offset);
                            writer.WriteNumberValue(stop.Color.ToUInt32());
                        }
                        
                        writer.WriteEndArray();
                        // Linear, conic and radial brushes share the stops array but differ in
                        // their tail fields. Deserialize keys these tails off the kind number
                        // written above.
                        switch (gradientBrush)
                        {
                            case ILinearGradientBrush linearGradientBrush:
                                Serialize(writer, linearGradientBrush.StartPoint);
                                Serialize(writer, linearGradientBrush.EndPoint);
                                break;
                            
                            case IConicGradientBrush conicGradientBrush:
                                WriteDoubleValueSafe(writer, conicGradientBrush.Angle);
                                Serialize(writer, conicGradientBrush.Center);
                                break;
                            
                            case IRadialGradientBrush radialGradientBrush:
                                Serialize(writer, radialGradientBrush.RadiusX);
                                Serialize(writer, radialGradientBrush.RadiusY);
                                Serialize(writer, radialGradientBrush.Center);
                                Serialize(writer, radialGradientBrush.GradientOrigin);
                                break;
                        }
                        break;
                    
                    // Only the tile layout properties are written. The image, drawing or visual
                    // content is not, so a deserialized tile brush carries none of it.
                    case ITileBrush tileBrush:
                        Serialize(writer, tileBrush.SourceRect);
                        Serialize(writer, tileBrush.DestinationRect);
                        writer.WriteNumberValue((int)tileBrush.AlignmentX);
                        writer.WriteNumberValue((int)tileBrush.AlignmentY);
                        writer.WriteNumberValue((int)tileBrush.Stretch);
                        writer.WriteNumberValue((int)tileBrush.TileMode);
                        // An empty array closes the tile-brush layout. Deserialize steps over it
                        // with two extra reads.
                        writer.WriteStartArray();
                        writer.WriteEndArray();
                        break;
                }
                writer.WriteEndArray();
                break;
            
            // The transform is reduced to [1, matrix] using its composed Value. Deserialize
            // therefore rebuilds an ImmutableTransform from the matrix, and the original transform
            // subclass and its individual parameters are not kept.
            case ITransform itransform:
                writer.WriteStartArray();
                writer.WriteNumberValue(1);
                Serialize(writer, itransform.Value);
                writer.WriteEndArray();
                break;
            
            // Layout is [kind, fields...]: 1 blur, 2 drop shadow, 3 directional drop shadow. Any
            // other effect is written as [-1] alone.
            case IEffect effect:
                writer.WriteStartArray();
                switch (effect)
                {
                    case BlurEffect blurEffect:
                        writer.WriteNumberValue(1);
                        WriteDoubleValueSafe(writer, blurEffect.Radius);
                        break;
                    
                    case DropShadowEffect dropShadowEffect:
                        writer.WriteNumberValue(2);
                        writer.WriteNumberValue(dropShadowEffect.Color.ToUInt32());
                        WriteDoubleValueSafe(writer, dropShadowEffect.BlurRadius);
                        WriteDoubleValueSafe(writer, dropShadowEffect.Opacity);
                        WriteDoubleValueSafe(writer, dropShadowEffect.OffsetX);
                        WriteDoubleValueSafe(writer, dropShadowEffect.OffsetY);
                        break;
                    
                    case DropShadowDirectionEffect dropShadowDirectionEffect:
                        writer.WriteNumberValue(3);
                        writer.WriteNumberValue(dropShadowDirectionEffect.Color.ToUInt32());
                        WriteDoubleValueSafe(writer, dropShadowDirectionEffect.Direction);
                        WriteDoubleValueSafe(writer, dropShadowDirectionEffect.ShadowDepth);
                        WriteDoubleValueSafe(writer, dropShadowDirectionEffect.BlurRadius);
                        WriteDoubleValueSafe(writer, dropShadowDirectionEffect.Opacity);
                        break;
                    
                    // An unknown effect type carries no fields, so the reader gets only the -1
                    // marker.
                    default:
                        writer.WriteNumberValue(-1);
                        break;
                }
                writer.WriteEndArray();
                break;
            
            // Types not handled above fail loudly instead of producing JSON that Deserialize could
            // not read.
            default:
                throw new NotSupportedException($"Type {obj.GetType()} is not supported for serialization.");
        }
    }
    
    /// <summary>
    /// Reads one value written by Serialize, chosen by typeId rather than by the JSON shape. Array
    /// branches start on the value's StartArray token and call reader.Read before each element.
    /// Most of them stop on the value's own EndArray, so the caller must Read once more to move on.
    /// Nested calls below follow this pattern.
    /// </summary>
    private static object Deserialize(ref Utf8JsonReader reader, TypeId typeId)
    {
        // A scalar value: the reader is already on its only token, so no Read is needed.
        if (typeId == WellKnownTypes.Color)
            return Color.FromUInt32(reader.GetUInt32());
        
        // Each Read moves to the next element. The final Read lands on the array's EndArray and
        // leaves the reader there for the caller.
        if (typeId == WellKnownTypes.Thickness)
        {
            reader.Read();
            double left = GetDoubleSafe(ref reader);
            reader.Read();
            double top = GetDoubleSafe(ref reader);
            reader.Read();
            double right = GetDoubleSafe(ref reader);
            reader.Read();
            double bottom = GetDoubleSafe(ref reader);
            reader.Read();
            return new Thickness(left, top, right, bottom);
        }

        if (typeId == WellKnownTypes.CornerRadius)
        {
            reader.Read();
            double tl = GetDoubleSafe(ref reader);
            reader.Read();
            double tr = GetDoubleSafe(ref reader);
            reader.Read();
            double br = GetDoubleSafe(ref reader);
            reader.Read();
            double bl = GetDoubleSafe(ref reader);
            reader.Read();
            return new CornerRadius(tl, tr, br, bl);
        }
        
        if (typeId == WellKnownTypes.Point)
        {
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            return new Point(x, y);
        }
        
        if (typeId == WellKnownTypes.Size)
        {
            reader.Read();
            double width = GetDoubleSafe(ref reader);
            reader.Read();
            double height = GetDoubleSafe(ref reader);
            reader.Read();
            return new Size(width, height);
        }
        
        if (typeId == WellKnownTypes.Rect)
        {
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            double w = GetDoubleSafe(ref reader);
            reader.Read();
            double h = GetDoubleSafe(ref reader);
            reader.Read();
            return new Rect(x, y, w, h);
        }
        
        // Pixel values were written as integers, so GetInt32 is used. A fractional number here
        // would make GetInt32 throw.
        if (typeId == WellKnownTypes.PixelPoint)
        {
            reader.Read();
            int x = reader.GetInt32();
            reader.Read();
            int y = reader.GetInt32();
            reader.Read();
            return new PixelPoint(x, y);
        }
        
        if (typeId == WellKnownTypes.PixelSize)
        {
            reader.Read();
            int width = reader.GetInt32();
            reader.Read();
            int height = reader.GetInt32();
            reader.Read();
            return new PixelSize(width, height);
        }
        
        if (typeId == WellKnownTypes.PixelRect)
        {
            reader.Read();
            int x = reader.GetInt32();
            reader.Read();
            int y = reader.GetInt32();
            reader.Read();
            int w = reader.GetInt32();
            reader.Read();
            int h = reader.GetInt32();
            reader.Read();
            return new PixelRect(x, y, w, h);
        }
        
        // The boolean comes first and selects the unit; for example, [false,10] gives an absolute
        // scalar of 10.
        if (typeId == WellKnownTypes.RelativeScalar)
        {
            reader.Read();
            bool relative = reader.GetBoolean();
            reader.Read();
            double scalar = GetDoubleSafe(ref reader);
            reader.Read();
            return new RelativeScalar(scalar, relative ? RelativeUnit.Relative : RelativeUnit.Absolute);
        }
        
        if (typeId == WellKnownTypes.RelativePoint)
        {
            reader.Read();
            bool relative = reader.GetBoolean();
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            return new RelativePoint(new(x, y), relative ? RelativeUnit.Relative : RelativeUnit.Absolute);
        }
        
        if (typeId == WellKnownTypes.RelativeRect)
        {
            reader.Read();
            bool relative = reader.GetBoolean();
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            double w = GetDoubleSafe(ref reader);
            reader.Read();
            double h = GetDoubleSafe(ref reader);
            reader.Read();
            return new RelativeRect(new Rect(x, y, w, h), relative ? RelativeUnit.Relative : RelativeUnit.Absolute);
        }
        
        if (typeId == WellKnownTypes.Vector)
        {
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            return new Vector(x, y);
        }
        
        if (typeId == WellKnownTypes.Vector3D)
        {
            reader.Read();
            double x = GetDoubleSafe(ref reader);
            reader.Read();
            double y = GetDoubleSafe(ref reader);
            reader.Read();
            double z = GetDoubleSafe(ref reader);
            reader.Read();
            return new Vector3D(x, y, z);
        }
        
        if (typeId == WellKnownTypes.Matrix)
        {
            reader.Read();
            double m11 = GetDoubleSafe(ref reader);
            reader.Read();
            double m12 = GetDoubleSafe(ref reader);
            reader.Read();
            double m13 = GetDoubleSafe(ref reader);
            reader.Read();
            double m21 = GetDoubleSafe(ref reader);
            reader.Read();
            double m22 = GetDoubleSafe(ref reader);
            reader.Read();
            double m23 = GetDoubleSafe(ref reader);
            reader.Read();
            double m31 = GetDoubleSafe(ref reader);
            reader.Read();
            double m32 = GetDoubleSafe(ref reader);
            reader.Read();
            double m33 = GetDoubleSafe(ref reader);
            reader.Read();
            return new Matrix(m11, m12, m13, m21, m22, m23, m31, m32, m33);
        }

        // Field order matches Serialize exactly: color, offsetX, offsetY, blur, spread, isInset.
        if (typeId == WellKnownTypes.BoxShadow)
        {
            reader.Read();
            uint color = reader.GetUInt32();
            reader.Read();
            double offsetX = GetDoubleSafe(ref reader);
            reader.Read();
            double offsetY = GetDoubleSafe(ref reader);
            reader.Read();
            double blur = GetDoubleSafe(ref reader);
            reader.Read();
            double spread = GetDoubleSafe(ref reader);
            reader.Read();
            bool isInset = reader.GetBoolean();
            reader.Read();
            return new BoxShadow { Color = Color.FromUInt32(color), OffsetX = offsetX, OffsetY = offsetY, Blur = blur, Spread = spread, IsInset = isInset };
        }
        
        // The first Read moves onto the first shadow's StartArray, or onto the outer EndArray if
        // the collection is empty.
        if (typeId == WellKnownTypes.BoxShadows)
        {
            reader.Read();
            var shadows = new List<BoxShadow>();
            // Each nested shadow ends on its own EndArray, so the following Read moves to the next
            // shadow or to the outer EndArray that ends the loop.
            while (reader.TokenType != JsonTokenType.EndArray)
            {
                var shadow = (BoxShadow)Deserialize(ref reader, WellKnownTypes.BoxShadow);
                reader.Read();
                shadows.Add(shadow);
            }
            reader.Read();
            // BoxShadows is built from a first shadow plus an array of the rest, so each count
            // needs its own constructor call. For example, three shadows give shadows[0] plus a
            // two-element array.
            return shadows.Count switch
            {
                0 => new BoxShadows(),
                1 => new BoxShadows(shadows[0]),
                _ => new BoxShadows(shadows[0], shadows.Skip(1).ToArray())
            };
        }
        
        // A definitions value was written as a plain string token, so it is parsed directly from
        // the current token.
        if(typeId == WellKnownTypes.ColumnDefinitions)
            return ColumnDefinitions.Parse(reader.GetString());
        
        if(typeId == WellKnownTypes.RowDefinitions)
            return RowDefinitions.Parse(reader.GetString());

        // Reads the brush layout written by Serialize. The kind is read first, and it decides
        // which tail fields follow.
        if (typeId == WellKnownTypes.IBrush)
        {
            reader.Read();
            int brushType = reader.GetInt32();
            reader.Read();
            double opacity = GetDoubleSafe(ref reader);
            reader.Read();
            ImmutableTransform? transform = null;
            RelativePoint transformOrigin = default;
            // This Read either lands on the transform array's EndArray, meaning no transform was
            // written, or on the nested transform's StartArray.
            reader.Read();
            // When present, the transform and origin each end on their own EndArray. The Read
            // after the origin reaches the end of the transform array.
            if (reader.TokenType != JsonTokenType.EndArray)
            {
                transform = (ImmutableTransform)Deserialize(ref reader, WellKnownTypes.ITransform);
                reader.Read();
                transformOrigin = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                reader.Read();
            }
            // This moves past the transform array to the first kind-specific field.
            reader.Read();
            // Kind 1 is a solid brush: a single color follows.
            if (brushType == 1)
            {
                uint color = reader.GetUInt32();
                reader.Read();
                // A default origin means no transform was written. The immutable constructor used
                // below takes no origin, so a brush with an origin is built as a SolidColorBrush
                // instead.
                if (transformOrigin != default)
                {
                    return new SolidColorBrush(Color.FromUInt32(color), opacity)
                    {
                        Transform = transform,
                        TransformOrigin = transformOrigin
                    };   
                }
                return new ImmutableSolidColorBrush(Color.FromUInt32(color), opacity, transform);
            }
            // Kinds 2 to 4 are the gradient brushes; they share the spread method and the stops
            // array.
            if (brushType >= 2 && brushType <= 4)
            {
                GradientSpreadMethod spread = (GradientSpreadMethod)reader.GetInt32();
                reader.Read();
                var stops = new List<ImmutableGradientStop>();
                reader.Read();
                // Stops were written as flat offset/color pairs, so each loop pass reads two
                // tokens. The loop stops when the stops array closes.
                while (reader.TokenType != JsonTokenType.EndArray)
                {
                    double offset = GetDoubleSafe(ref reader);
                    reader.Read();
                    uint color = reader.GetUInt32();
                    stops.Add(new ImmutableGradientStop(offset, Color.FromUInt32(color)));
                    reader.Read();
                }
                reader.Read();
                // The tail fields differ by kind: linear has start and end points, conic has an
                // angle and a center, and radial falls through below.
                if (brushType == 2)
                {
                    RelativePoint startPoint = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                    reader.Read();
                    RelativePoint endPoint = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                    reader.Read();
                    return new ImmutableLinearGradientBrush(stops, opacity, transform, transformOrigin, spread, startPoint, endPoint);
                }
                if (brushType == 3)
                {
                    double angle = GetDoubleSafe(ref reader);
                    reader.Read();
                    RelativePoint center = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                    reader.Read();
                    return new ImmutableConicGradientBrush(stops, opacity, transform, transformOrigin, spread, center, angle);
                }
                // Kind 4, the radial brush: radii, center, then gradient origin, in the order
                // Serialize wrote them.
                RelativeScalar radiusX = (RelativeScalar)Deserialize(ref reader, WellKnownTypes.RelativeScalar);
                reader.Read();
                RelativeScalar radiusY = (RelativeScalar)Deserialize(ref reader, WellKnownTypes.RelativeScalar);
                reader.Read();
                RelativePoint centerR = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                reader.Read();
                RelativePoint gradientOrigin = (RelativePoint)Deserialize(ref reader, WellKnownTypes.RelativePoint);
                reader.Read();
                return new ImmutableRadialGradientBrush(stops, opacity, transform, transformOrigin, spread, centerR, gradientOrigin, radiusX, radiusY);
            }
            // Kinds 5 to 7 are tile brushes and share the same layout fields.
            if (brushType >= 5 && brushType <= 7)
            {
                RelativeRect sourceRect = (RelativeRect)Deserialize(ref reader, WellKnownTypes.RelativeRect);
                reader.Read();
                RelativeRect destinationRect = (RelativeRect)Deserialize(ref reader, WellKnownTypes.RelativeRect);
                reader.Read();
                AlignmentX alignmentX = (AlignmentX)reader.GetInt32();
                reader.Read();
                AlignmentY alignmentY = (AlignmentY)reader.GetInt32();
                reader.Read();
                Stretch stretch = (Stretch)reader.GetInt32();
                reader.Read();
                TileMode tileMode = (TileMode)reader.GetInt32();
                // These three Reads cross the empty array that Serialize appended and reach the
                // brush's closing EndArray.
                reader.Read();
                reader.Read();
                reader.Read();
                // Only the image brush is converted to its immutable form; drawing and visual
                // brushes are returned as new mutable instances. None of them has source content
                // set.
                if (brushType == 5)
                {
                    var brush = new ImageBrush
                    {
                        AlignmentX = alignmentX,
                        AlignmentY = alignmentY,
                        Stretch = stretch,
                        TileMode = tileMode,
                        SourceRect = sourceRect,
                        DestinationRect = destinationRect,
                        Transform = transform,
                        TransformOrigin = transformOrigin,
                        Opacity = opacity
                    };
                    return brush.ToImmutable();
                }
                // Kind 6 is a drawing brush; any other kind in the 5 to 7 range falls through to a
                // visual brush.
                if (brushType == 6)
                {
                    return new DrawingBrush
                    {
                        AlignmentX = alignmentX,
                        AlignmentY = alignmentY,
                        Stretch = stretch,
                        TileMode = tileMode,
                        SourceRect = sourceRect,
                        DestinationRect = destinationRect,
                        Transform = transform,
                        TransformOrigin = transformOrigin,
                        Opacity = opacity
                    };
                }
                return new VisualBrush
                {
                    AlignmentX = alignmentX,
                    AlignmentY = alignmentY,
                    Stretch = stretch,
                    TileMode = tileMode,
                    SourceRect = sourceRect,
                    DestinationRect = destinationRect,
                    Transform = transform,
                    TransformOrigin = transformOrigin,
                    Opacity = opacity
                };
            }
            // Kind -1, and any number outside 1 to 7, yields no brush.
            return null;
        }
        
        // Only kind 1 carries a matrix. For any other kind, an identity transform is returned
        // after reading just the kind.
        if (typeId == WellKnownTypes.ITransform)
        {
            reader.Read();
            int transformType = reader.GetInt32();
            // The matrix is nested one level deeper. The Read after it moves onto the transform
            // array's EndArray.
            if (transformType == 1)
            {
                reader.Read();
                Matrix matrix = (Matrix)Deserialize(ref reader, WellKnownTypes.Matrix);
                reader.Read();
                return new ImmutableTransform(matrix);
            }
            return new ImmutableTransform(Matrix.Identity);
        }
        
        // The kind is read first, and each branch then reads the fields Serialize wrote for it.
        if(typeId == WellKnownTypes.IEffect)
        {
            reader.Read();
            int effectType = reader.GetInt32();
            // For kind -1 this Read lands on the EndArray, and the method returns null below.
            reader.Read();
            if (effectType == 1)
            {
                double radius = GetDoubleSafe(ref reader);
                reader.Read();
                return new ImmutableBlurEffect(radius);
            }
            if (effectType == 2)
            {
                uint color = reader.GetUInt32();
                reader.Read();
                double blurRadius = GetDoubleSafe(ref reader);
                reader.Read();
                double opacity = GetDoubleSafe(ref reader);
                reader.Read();
                double offsetX = GetDoubleSafe(ref reader);
                reader.Read();
                double offsetY = GetDoubleSafe(ref reader);
                reader.Read();
                // The fields were read in write order: color, blur, opacity, offsets. The
                // constructor takes them in a different order, so the arguments are rearranged
                // here.
                return new ImmutableDropShadowEffect(offsetX, offsetY, blurRadius, Color.FromUInt32(color), opacity);
            }
            if (effectType == 3)
            {
                uint color = reader.GetUInt32();
                reader.Read();
                double direction = GetDoubleSafe(ref reader);
                reader.Read();
                double shadowDepth = GetDoubleSafe(ref reader);
                reader.Read();
                double blurRadius = GetDoubleSafe(ref reader);
                reader.Read();
                double opacity = GetDoubleSafe(ref reader);
                reader.Read();
                return new ImmutableDropShadowDirectionEffect(direction, shadowDepth, blurRadius, Color.FromUInt32(color), opacity);
            }
            // Unknown effect kinds give null, not an exception.
            return null;
        }
        
        
        // An id with no branch above fails explicitly, so a newly added protocol type must be
        // given a branch here and in Serialize.
        throw new NotSupportedException($"Type {typeId} is not supported for deserialization.");
    }

    /// <summary>
    /// Handles text entered for a property, separate from the JSON path. Each id maps to the
    /// matching Avalonia Parse method, and a parse failure surfaces as that method's exception.
    /// </summary>
    public object? ParseFromString(string value, TypeId typeId)
    {
        if (typeId == WellKnownTypes.Color)
            return Color.Parse(value);

        if (typeId == WellKnownTypes.Thickness)
            return Thickness.Parse(value);

        if (typeId == WellKnownTypes.CornerRadius)
            return CornerRadius.Parse(value);
        
        if (typeId == WellKnownTypes.RowDefinitions)
            return RowDefinitions.Parse(value);
        
        if(typeId == WellKnownTypes.ColumnDefinitions)
            return ColumnDefinitions.Parse(value);

        if (typeId == WellKnownTypes.BoxShadows)
            return BoxShadows.Parse(value);
        
        if (typeId == WellKnownTypes.BoxShadow)
            return BoxShadow.Parse(value);

        if (typeId == WellKnownTypes.IBrush)
            return Brush.Parse(value);

        if (typeId == WellKnownTypes.IEffect)
            return Effect.Parse(value);
        
        // The text is first parsed as transform operations and turned into an immutable transform
        // from their resulting matrix. If that throws, Transform.Parse gets the same text.
        if(typeId == WellKnownTypes.ITransform)
        {
            try
            {
                return new ImmutableTransform(TransformOperations.Parse(value).Value);
            }
            catch
            {
                // The bare catch means any failure of the first parser, not just a format error,
                // falls through to this second attempt.
                return Transform.Parse(value);
            }
        }

        if (typeId == WellKnownTypes.Vector)
            return Vector.Parse(value);
        
        if (typeId == WellKnownTypes.Vector3D)
            return Vector3D.Parse(value);
        
        if (typeId == WellKnownTypes.Matrix)
            return Matrix.Parse(value);
        
        if (typeId == WellKnownTypes.Rect)
            return Rect.Parse(value);
        
        if (typeId == WellKnownTypes.Point)
            return Point.Parse(value);
        
        if (typeId == WellKnownTypes.Size)
            return Size.Parse(value);
        
        if (typeId == WellKnownTypes.PixelPoint)
            return PixelPoint.Parse(value);
        
        if (typeId == WellKnownTypes.PixelSize)
            return PixelSize.Parse(value);
        
        if (typeId == WellKnownTypes.PixelRect)
            return PixelRect.Parse(value);
        
        if (typeId == WellKnownTypes.RelativeScalar)
            return RelativeScalar.Parse(value);
        
        if (typeId == WellKnownTypes.RelativePoint)
            return RelativePoint.Parse(value);
        
        if (typeId == WellKnownTypes.RelativeRect)
            return RelativeRect.Parse(value);
        
        // Ids without a text form, such as an unknown id, are rejected.
        throw new NotSupportedException($"Type {typeId} is not supported for parsing from string.");
    }

    /// <summary>
    /// Builds, once per type id, a JsonTypeInfo for object whose converter calls Serialize and
    /// Deserialize with that id. Later calls reuse the cached instance.
    /// </summary>
    private static JsonTypeInfo GetTypeInfo(TypeId type)
    {
        // Under concurrent first calls, GetOrAdd may run the factory more than once, but only one
        // result is kept and returned to all callers.
        return s_typeInfos.GetOrAdd(type, id =>
        {
            // The converter also acts as the resolver, so these options resolve object to a type
            // info that uses this converter, without reflection-based metadata.
            var converter = new Converter(type);
            var options = new JsonSerializerOptions
            {
                Converters = { converter },
                TypeInfoResolver = converter,
                WriteIndented = false,
            };
            // Asked for typeof(object), the resolver never returns null, so the null-forgiving
            // operator holds.
            return converter.GetTypeInfo(typeof(object), options)!;
        });
    }
        
    /// <summary>
    /// Cache of type infos keyed by TypeId, shared by all instances and threads.
    /// </summary>
    private static readonly ConcurrentDictionary<TypeId, JsonTypeInfo> s_typeInfos = new();
    
    /// <summary>
    /// A JSON converter bound to one TypeId. Every read goes to the Deserialize branch for that id,
    /// whatever the target type passed in.
    /// </summary>
    private sealed class Converter : JsonConverter<object>, IJsonTypeInfoResolver
        {
            public Converter(TypeId typeId) => _typeId = typeId;
            
            /// <summary>
            /// The id fixed at construction, not typeToConvert, selects the branch.
            /// </summary>
            public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return Deserialize(ref reader, _typeId);
            }
        
            /// <summary>
            /// Write dispatches on the runtime type of the value, so the bound id plays no part
            /// when serializing.
            /// </summary>
            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            {
                Serialize(writer, value);
            }

            [UnconditionalSuppressMessage("Trimming", "IL2026", Justification = "There is no reflection.")]
            [UnconditionalSuppressMessage("Trimming", "IL3050", Justification = "There is no reflection. I promise.")]
            public JsonTypeInfo? GetTypeInfo(Type type, JsonSerializerOptions options)
            {
                // Only object is resolved. Other types get null, leaving them to any other
                // resolver.
                if (type != typeof(object))
                {
                    return null;
                }
            
                return JsonTypeInfo.CreateJsonTypeInfo<object>(options);
            }

            private readonly TypeId _typeId;
        }
    
    /// <summary>
    /// Reads a double that was written by WriteDoubleValueSafe. Numbers are read directly, and the
    /// three special strings become infinity or NaN.
    /// </summary>
    private static double GetDoubleSafe(ref Utf8JsonReader reader)
    {
        if (reader.TokenType == JsonTokenType.Number)
            return reader.GetDouble();
        // Any other string, or a null string, is a JsonException; so is a token that is neither a
        // number nor a string.
        if (reader.TokenType == JsonTokenType.String)
        {
            switch (reader.GetString())
            {
                case "Infinity":
                    return double.PositiveInfinity;
                case "-Infinity":
                    return double.NegativeInfinity;
                case "NaN":
                    return double.NaN;
                case {} invalid:
                    throw new JsonException("Invalid value for double: " + invalid);
                case null:
                    throw new JsonException("Invalid value for double: null");
            }
        }
        // Reached for tokens such as booleans or array markers, which shows the reader is out of
        // step with the written layout.
        throw new JsonException($"Expected number or string token, got {reader.TokenType}.");
    }
    
    /// <summary>
    /// JSON numbers cannot represent infinity or NaN, and Utf8JsonWriter.WriteNumberValue rejects
    /// them. Such values are written as the strings that GetDoubleSafe recognizes.
    /// </summary>
    private static void WriteDoubleValueSafe(Utf8JsonWriter writer, double value)
    {
        // For example, double.PositiveInfinity is written as the string "Infinity", while 2.5 is
        // written as the number 2.5.
        if (double.IsPositiveInfinity(value))
            writer.WriteStringValue("Infinity");
        else if (double.IsNegativeInfinity(value))
            writer.WriteStringValue("-Infinity");
        else if (double.IsNaN(value))
            writer.WriteStringValue("NaN");
        else
            writer.WriteNumberValue(value);
    }
    
    #endregion
}
