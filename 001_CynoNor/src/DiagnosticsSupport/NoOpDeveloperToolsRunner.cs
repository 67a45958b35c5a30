/*
 * Developer tools runner whose RunAsync does nothing and returns an already completed task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CynoNor.DiagnosticsSupport;

internal sealed record NoOpDeveloperToolsRunner : DeveloperToolsRunner
{
    protected internal override Task RunAsync(string args, CancellationToken cancellationToken)
        => Task.CompletedTask;
}
