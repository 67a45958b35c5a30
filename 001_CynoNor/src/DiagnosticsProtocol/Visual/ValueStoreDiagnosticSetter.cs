/*
 * Record pairing a value variant with its expression diagnostic for a value-store setter.
 */
namespace CynoNor.DiagnosticsProtocol.Visual;

using System.Diagnostics.CodeAnalysis;

using Avalonia;

using CynoNor.DiagnosticsProtocol.Runtime;

internal record ValueStoreDiagnosticSetter(
    ValueVariant Value,
    ExpressionDiagnostic Expression
);
