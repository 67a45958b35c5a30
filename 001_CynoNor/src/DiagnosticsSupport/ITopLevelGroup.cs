/*
 * Named, countable collection of top-level info that also pushes change notifications.
 */
namespace CynoNor.DiagnosticsSupport;

internal interface ITopLevelGroup : IObservable<TopLevelInfoChange>
{
    string Name { get; }
    int ItemsCount { get; }
    IEnumerable<TopLevelInfo> Items { get; }
}
