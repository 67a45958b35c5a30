/*
 * Checks the source-generated serializer context against every type it declares. Each JsonTypeInfo
 * property of the context becomes one theory case, identified by its name. For each case the test
 * builds a sample value by reflection, writes it, reads it back and writes it again, expecting
 * identical JSON. It also expects the same JSON from a reflection-based resolver with a string
 * enum converter. Samples builds values recursively and stops nesting reference types at depth
 * four, so self-referring types still end. A polymorphic base is tried once with each derived type
 * that has a discriminator.
 */
using System.Collections;
using System.Numerics;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Serialization;
using Xunit;

namespace CynoNor.Tests;

/// <summary>
/// Every type the checked-in context knows is written, read back and written again through the
/// context's own metadata; a polymorphic base is tried with each of its derived types.
/// </summary>
public class JsonContextTests
{
    /// <summary>
    /// Keeps only properties typed JsonTypeInfo&lt;T&gt;, which leaves out Default, Options and the
    /// context's other members; the case data is the property name.
    /// </summary>
    public static TheoryData<string> ContextTypes() => new(typeof(DevToolsSourceGenerationContext).GetProperties()
        .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(JsonTypeInfo<>))
        .Select(p => p.Name));

    /// <summary>
    /// Copies the context's options but replaces the resolver with the reflection-based default and
    /// adds a string enum converter; the second assertion compares its output with the context's.
    /// </summary>
    private static readonly JsonSerializerOptions Reflection = new(DevToolsSourceGenerationContext.Default.Options)
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver(),
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    [Theory]
    [MemberData(nameof(ContextTypes))]
    public void Every_type_round_trips_through_the_context(string name)
    {
        // Reads the property on Default to get the metadata the context declares for that type.
        var info = (JsonTypeInfo)typeof(DevToolsSourceGenerationContext).GetProperty(name)!.GetValue(DevToolsSourceGenerationContext.Default)!;
        // Null when the type has no polymorphism options; derived types without a discriminator
        // are dropped.
        var derived = info.PolymorphismOptions?.DerivedTypes.Where(d => d.TypeDiscriminator != null).Select(d => d.DerivedType).ToList();

        // Uses the derived types when any have a discriminator. Otherwise an abstract type is
        // skipped, since nothing can be built for it, and any other type is tried as itself.
        foreach (var type in derived is { Count: > 0 } ? derived : info.Type.IsAbstract ? [] : [info.Type])
        {
            // Depth starts at 0; Samples stops nesting reference types from depth 4 on.
            var sample = Samples.Of(type, 0);
            var json = JsonSerializer.Serialize(sample, info);
            var back = JsonSerializer.Deserialize(json, info);

            // A second write of the read-back value must match the first, so nothing is lost or
            // altered in one round trip.
            Assert.Equal(json, JsonSerializer.Serialize(back, info));
            // Serializing the same sample through reflection must give exactly the text the
            // generated metadata wrote.
            Assert.Equal(JsonSerializer.Serialize(sample, info.Type, Reflection), json);
            // Only checked for object contracts with a non-null sample. For example, a derived
            // type chosen above must come back as itself and not as its base; a Nullable<T> is
            // expected to come back as T.
            if (sample != null && info.Kind == JsonTypeInfoKind.Object)
                Assert.Equal(Nullable.GetUnderlyingType(type) ?? type, back!.GetType());
        }
    }

    /// <summary>
    /// A value for every member, from the largest constructor and the settable properties.
    /// </summary>
    private static class Samples
    {
        public static object? Of(Type type, int depth)
        {
            // A nullable value type gets a sample of its underlying type, at the same depth.
            if (Nullable.GetUnderlyingType(type) is { } inner) return Of(inner, depth);
            if (type == typeof(string)) return "text";
            if (type == typeof(bool)) return true;
            if (type == typeof(char)) return 'c';
            // The last value in the order GetValues returns, which sorts by underlying value.
            if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
            // Every numeric primitive and decimal gets 3 converted to that type, e.g. 3L for long
            // or 3.0 for double.
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(3, type);
            // Fixed values, so every run writes the same JSON.
            if (type == typeof(DateTime)) return new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            if (type == typeof(DateTimeOffset)) return new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);
            if (type == typeof(TimeSpan)) return TimeSpan.FromSeconds(90);
            if (type == typeof(Guid)) return new Guid("01234567-89ab-cdef-0123-456789abcdef");
            if (type == typeof(Version)) return new Version(1, 2, 3);
            if (type == typeof(Uri)) return new Uri("avares://App/a.png");
            if (type == typeof(byte[])) return new byte[] { 1, 2, 3 };
            if (type == typeof(Matrix4x4)) return Matrix4x4.CreateTranslation(1, 2, 3);
            if (type == typeof(Vector3)) return new Vector3(1, 2, 3);
            if (type == typeof(JsonNode) || type == typeof(JsonArray)) return new JsonArray(1, "two");
            // A member typed plain object gets null.
            if (type == typeof(object)) return null;
            // Arrays always have one element; Fill puts a sample in it only below depth 4.
            if (type.IsArray) return Fill(Array.CreateInstance(type.GetElementType()!, 1), type.GetElementType()!, depth);

            // The read-only dictionary interface is checked first, then the mutable one; both are
            // built as Dictionary<K,V>.
            var dictionary = GenericOf(type, typeof(IReadOnlyDictionary<,>)) ?? GenericOf(type, typeof(IDictionary<,>));
            if (dictionary != null)
            {
                var map = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(dictionary))!;
                // One entry below depth 4; at depth 4 or more the dictionary stays empty.
                if (depth < 4) map.Add(Of(dictionary[0], depth + 1)!, Of(dictionary[1], depth + 1));
                return map;
            }
            var element = GenericOf(type, typeof(IEnumerable<>));
            // && binds tighter than ||. So this takes enumerable value types and interfaces, which
            // are not classes, and also List<T> itself; other enumerable classes go on to the
            // constructor path below.
            if (element != null && !type.IsClass || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element![0]))!;
                if (depth < 4) list.Add(Of(element[0], depth + 1));
                return list;
            }
            // From depth 4 on, reference types become null while value types are still built,
            // which ends recursion through classes that contain themselves.
            if (depth >= 4 && !type.IsValueType) return null;
            // An abstract type is replaced by the first derived type the context registers for it,
            // at the same depth.
            if (type.IsAbstract)
                return Of(DevToolsSourceGenerationContext.Default.GetTypeInfo(type)!.PolymorphismOptions!.DerivedTypes[0].DerivedType, depth);

            // Non-public constructors count too. A constructor that takes the type itself, such as
            // a record's copy constructor, or that takes an Exception, is skipped; among the rest,
            // the one with most parameters wins.
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(c => !c.GetParameters().Any(p => p.ParameterType == type || p.ParameterType == typeof(Exception)))
                .MaxBy(c => c.GetParameters().Length);
            // With no constructor left, for example a struct with none declared, Activator creates
            // the default value; otherwise each parameter gets a sample one level deeper.
            var value = constructor == null ? Activator.CreateInstance(type)! : constructor.Invoke(constructor.GetParameters().Select(p => Of(p.ParameterType, depth + 1)).ToArray());
            // Then every public settable, non-indexed property is overwritten with a fresh sample,
            // including ones the constructor already set; public init accessors count as setters
            // here.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.SetMethod is { IsPublic: true } && property.GetIndexParameters().Length == 0)
                    property.SetValue(value, Of(property.PropertyType, depth + 1));
            return value;
        }

        private static Array Fill(Array array, Type element, int depth)
        {
            // Only index 0 is set; at depth 4 or more it gets null, which leaves a value-type
            // element at its default.
            array.SetValue(depth < 4 ? Of(element, depth + 1) : null, 0);
            return array;
        }

        /// <summary>
        /// Returns the type arguments when the type is that generic definition or implements it;
        /// otherwise null. For example, List&lt;int&gt; against IEnumerable&lt;&gt; gives [int].
        /// When several interfaces match, the first in GetInterfaces order wins.
        /// </summary>
        private static Type[]? GenericOf(Type type, Type definition) =>
            (type.IsGenericType && type.GetGenericTypeDefinition() == definition ? type : type.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition))?.GetGenericArguments();
    }
}
