/*
 * Sources of a property value in numeric order: Animation at -1 is below Local at 0, and Unset is
 * int.MaxValue, above every other member.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal enum PropertyValueSource {
    Animation = -1,
    Local = 0,
    StyleTrigger = 1,
    Template = 2,
    Style = 3,
    Inherited = 4,
    Unset = int.MaxValue
}
