/*
 * Groups in which property editors can be placed, with Common as the zero default.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal enum PropertyEditorCategory {
    Common,
    Appearance,
    Layout,
    Behavior,
    Automation,
    Misc
}
