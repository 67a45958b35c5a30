/*
 * Turns raw Avalonia key-down input into hot key notifications for subscribers grouped by
 * registration. The first subscriber starts listening to AvaloniaInput.PreProcess, and the last
 * one leaving disposes that subscription, so input is watched only while someone listens.
 */
using System;
using System.Runtime.CompilerServices;

#nullable enable

using Avalonia.Input;
using Avalonia.Input.Raw;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Application;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers
{
    class AvaloniaHotKeyObservable : ObserversList<RaisedHotKey, HotKeyRegistration>, IObserver<RawInputEventArgs>
    {
        /// <summary>
        /// Stays null when PreProcess is null, and then there is nothing to dispose.
        /// </summary>
        private System.IDisposable? _subscription;

        // Avalonia 12 keeps the raw input members out of its reference assemblies; they are reached
        // at run time by name (see AvaloniaInput).
        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Type")]
        private static extern RawKeyEventType GetKeyEventType(RawKeyEventArgs input);

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Modifiers")]
        private static extern RawInputModifiers GetModifiers(RawKeyEventArgs input);

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_PhysicalKey")]
        private static extern PhysicalKey GetPhysicalKey(RawKeyEventArgs input);

        protected override void OnFirstSubscribed() =>
            _subscription = AvaloniaInput.PreProcess?.Subscribe(this);

        protected override void OnLastUnsubscribed() =>
            _subscription?.Dispose();

        public void OnCompleted() => CompleteAll();

        public void OnError(Exception error) => OnErrorAll(error);

        public void OnNext(RawInputEventArgs input)
        {
            // Key-up events and non-key input are ignored.
            if (input is RawKeyEventArgs keyInput && GetKeyEventType(keyInput) == RawKeyEventType.KeyDown)
            {
                // The lookup text is built from the physical key name plus the modifiers, so
                // matching follows key position rather than keyboard layout.
                var hotKey = new HotKey(GetModifiers(keyInput), GetPhysicalKey(keyInput).ToString());
                foreach (var observers in this)
                {
                    // Each registration group is checked on its own, so one key press can notify
                    // several groups.
                    if (observers.Param.HotKeys.TryGetValue(hotKey.ToString(), out var result))
                    {
                        foreach (var observer in observers)
                        {
                            observer.OnNext(new RaisedHotKey(result));
                        }
                        // Input is marked handled only when some registration matched, so keys
                        // that match nothing pass through.
                        AvaloniaInput.SetHandled(keyInput, true);
                    }
                }
            }
        }
    }
}
