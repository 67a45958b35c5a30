/*
 * Turns live Avalonia input into inspection events for diagnostics subscribers, who are grouped by
 * the context each builds in Inspect. OnFirstSubscribed hooks the global raw input pre-processing
 * stream and the GotFocus routed event, and OnLastUnsubscribed disposes both and clears every
 * overlay layer. Pointer moves highlight the hovered element for HighlightNode groups, presses
 * send InspectNodeClick, and focus changes feed InspectNodeFocus groups. SendInspect turns each
 * event into node and object ids and delivers them on the UI thread through one pending dispatcher
 * operation, which a newer event cancels.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Interactivity;
using Avalonia.Threading;

using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal class OverlayInspectListener :
    ObserversList<InspectEvent, InspectContext>,
    IObserver<RawInputEventArgs>,
    IObserver<(object? Sender, RoutedEventArgs eventArgs)>,
    IOverlayService
{
    /// <summary>
    /// Last element and press state acted on. It is static, so all instances share it.
    /// RaiseInspectEvent compares against it to skip repeats.
    /// </summary>
    private static (InputElement? element, bool pressed) s_previousEvent;
    private IDisposable? _inputSubscription;
    private IDisposable? _focusSubscription;
    /// <summary>
    /// Pending UI-thread delivery from SendInspect. A newer SendInspect aborts it, so only the
    /// latest inspect arrives if several come before the dispatcher runs.
    /// </summary>
    private DispatcherOperation? _inspectNotification;

    // The raw input members are public at run time only (Avalonia's reference assembly hides them).
    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_InputHitTestResult")]
    private static extern (IInputElement? element, IInputElement? firstEnabledAncestor) GetInputHitTestResult(RawPointerEventArgs e);

    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Type")]
    private static extern RawPointerEventType GetPointerEventType(RawPointerEventArgs e);

    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Root")]
    private static extern IInputRoot GetRoot(RawInputEventArgs e);


    public IObservable<InspectEvent> Inspect(InspectParams inspectParams, IElementTree tree)
    {
        // Other tree types are rejected because SendInspect needs node ids from the Avalonia tree.
        if (tree is not AvaloniaElementTree avaloniaTree)
        {
            throw new ArgumentException("Tree must be AvaloniaElementTree", nameof(tree));
        }

        if (inspectParams?.ActivateWindow == true)
        {
            // Picks the last top-level in Items order that is not a popup. If there is none, or
            // its id is not a RuntimeObjectId, nothing is activated.
            if (avaloniaTree.TopLevelGroup.Items.LastOrDefault(i => i.IsPopup == false)?.Reference.Id is RuntimeObjectId id)
            {
                if (ClrRegistry.Object.TryGet(id, out var windowObject)
                    && windowObject is global::Avalonia.Controls.Window window)
                {
                    window.Activate();
                }
            }
        }

        return Get(new InspectContext(inspectParams, avaloniaTree));
    }

    /// <summary>
    /// Completes synchronously. Non-Visual elements and visuals without an overlay layer are
    /// ignored.
    /// </summary>
    public Task HighlightAsync(object element, HighlightConfig config)
    {
        if (element is Visual v)
        {
            DiagnosticsOverlayLayer
                .GetDiagnosticsOverlayLayer(v)
                ?.SetHighlightedControl(v, config);
        }
        return Task.CompletedTask;
    }

    public void ClearHighlight()
    {
        DiagnosticsOverlayLayer.ClearLayers();
    }

    protected override void OnFirstSubscribed()
    {
        // PreProcess is asserted non-null. Both subscriptions are kept so OnLastUnsubscribed can
        // dispose them.
        _inputSubscription = AvaloniaInput.PreProcess!.Subscribe(this);
        _focusSubscription = InputElement.GotFocusEvent.Raised.Subscribe(this);
        base.OnFirstSubscribed();
    }

    protected override void OnLastUnsubscribed()
    {
        
        _inputSubscription?.Dispose();
        _focusSubscription?.Dispose();
        // Removes highlights left by HighlightNode mode once nobody listens.
        DiagnosticsOverlayLayer.ClearLayers();
        base.OnLastUnsubscribed();
    }

    public void OnNext((object? Sender, RoutedEventArgs eventArgs) value)
    {
        if (value.eventArgs.RoutedEvent == InputElement.GotFocusEvent)
        {
            foreach (var item in this)
            {
                if (item.Param.Params.Mode == InspectEventMode.InspectNodeFocus)
                {
                    // The source is cast to InputElement, and SendInspect ignores it unless it is
                    // a StyledElement.
                    SendInspect((InputElement?)value.eventArgs.Source, InspectEventMode.InspectNodeFocus, item);
                }
            }
        }
    }

    public void OnCompleted()
    {
    }

    public void OnError(Exception error)
    {
    }

    public void OnNext(RawInputEventArgs value)
    {
        if (value is RawPointerEventArgs rawPointer)
        {
            // Null when the hit element is missing or not an InputElement; moves and presses are
            // then skipped.
            var visual = GetInputHitTestResult(rawPointer).element as InputElement;
            switch (GetPointerEventType(rawPointer))
            {
                case RawPointerEventType.Move
                    or RawPointerEventType.TouchUpdate:
                    if (visual == null)
                    {
                        break;
                    }
                    // Never marks the input handled, because RaiseInspectEvent returns false
                    // whenever pressed is false.
                    AvaloniaInput.SetHandled(value, RaiseInspectEvent(visual, false));
                    break;

                case RawPointerEventType.LeftButtonDown
                    or RawPointerEventType.TouchBegin:
                    if (visual == null)
                    {
                        break;
                    }
                    // True only when an InspectNodeClick group took the press, so that press is
                    // marked handled.
                    AvaloniaInput.SetHandled(value, RaiseInspectEvent(visual, true));
                    break;
                case RawPointerEventType.LeaveWindow:
                    if (GetRoot(rawPointer) is not Visual root)
                    {
                        break;
                    }
                    DiagnosticsOverlayLayer
                        .GetDiagnosticsOverlayLayer(root)
                        ?.Clear();
                    // The reset lets re-entering the same element act again.
                    s_previousEvent = default;
                    break;
                case RawPointerEventType.TouchCancel:
                    // A cancelled touch ends every InspectNodeClick group; null-safe access guards
                    // missing params.
                    CompleteWhere(param => param?.Params?.Mode == InspectEventMode.InspectNodeClick);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Sends the InspectNodeClick when pointer is pressed, highlights the node when it is hovered
    /// </summary>
    private bool RaiseInspectEvent(InputElement node, bool pressed)
    {
        var previous = s_previousEvent;
        // Avoid repeated sending (if mouse hovered and didn't changed the position)
        if (previous.element != node || previous.pressed != pressed)
        {
            s_previousEvent = (node, pressed);
            foreach (var item in this)
            {
                if (item.Param.Params.Mode == InspectEventMode.InspectNodeClick
                    && pressed == true)
                {
                    SendInspect(node, InspectEventMode.InspectNodeClick, item);
                    return true;
                }
                else if (item.Param.Params.Mode == InspectEventMode.HighlightNode
                    && pressed == false)
                {
                    DiagnosticsOverlayLayer
                        .GetDiagnosticsOverlayLayer(node)
                        ?.SetHighlightedControl(node, item.Param.Params.HighlightConfig);
                    return false;
                }
            }
        }

        return false;
    }

    private void SendInspect(InputElement? element, InspectEventMode eventMode, ObserversListPerParam listPerParam)
    {
        var tree = listPerParam.Param.Tree;
        // Elements that are not StyledElement get no node id, so nothing is sent.
        if (element is not StyledElement styled)
        {
            return;
        }
        var nodeId = tree.GetOrCreateNodeId(styled);
        var objectId = ClrRegistry.Object.GetOrCreateKey(element);

        _inspectNotification?.Abort();

        _inspectNotification = Dispatcher.UIThread.InvokeAsync(() =>
        {
            // Cleared first so a finished operation is never aborted by the next SendInspect.
            _inspectNotification = null;
            foreach (var item in listPerParam)
            {
                item.OnNext(new InspectEvent(nodeId, objectId, eventMode));
            }
        });
    }
}
