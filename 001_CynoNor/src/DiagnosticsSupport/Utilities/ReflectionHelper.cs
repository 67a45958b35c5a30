using System.Reflection;

namespace CynoNor.DiagnosticsSupport.Utilities;

/// <summary>
/// Reads members of the framework's internal classes, which its reference assemblies leave out.
/// </summary>
internal static class ReflectionHelper
{
    /// <summary>
    /// Reads an instance property, public or not, by name. The search walks up from the most
    /// derived class, so that a property hidden by a newer one of the same name is skipped.
    /// </summary>
    public static T? Read<T>(object target, string name)
    {
        for (var type = target.GetType(); ; type = type.BaseType!)
            if (type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } property)
                return (T?)property.GetValue(target);
    }
}
