/*
 * Creates a target object from a type; the annotation tells the trimmer to keep its public
 * parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace CoreRPC.Routing;

internal interface ITargetFactory
{
    object CreateInstance([DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] Type type, object? callContext);
}
