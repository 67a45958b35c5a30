/*
 * Gives the routing target name for an interface type, or null when none.
 */
namespace CoreRPC.Routing;

internal interface ITargetNameExtractor
{
    string? GetTargetName(Type interfaceType);
}
