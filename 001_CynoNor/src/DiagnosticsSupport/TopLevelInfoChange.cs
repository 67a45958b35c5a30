/*
 * Pairs a TopLevelInfo with an IsNew flag as one value-type record.
 */
namespace CynoNor.DiagnosticsSupport;

internal record struct TopLevelInfoChange(TopLevelInfo  Info, bool IsNew);
