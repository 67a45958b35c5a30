namespace CynoNor.DiagnosticsProtocol.Visual
{
    sealed internal record BindingDiagnostic : BindingBaseDiagnostic
    {
        private readonly string _Description;
        private readonly string _UpdateSourceTrigger;
        private readonly string _Mode;
        private readonly global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference _Source;
        private readonly bool _IsSourceAttachedTreeNode;

        /// <summary>
        /// The description of this binding (as exposed in markup or code).
        /// </summary>
        public required string Description
        {
            get => _Description;
            init => _Description = value;
        }

        /// <summary>
        /// The binding's UpdateSourceTrigger.
        /// </summary>
        public required string UpdateSourceTrigger
        {
            get => _UpdateSourceTrigger;
            init => _UpdateSourceTrigger = value;
        }

        /// <summary>
        /// The binding's Mode.
        /// </summary>
        public required string Mode
        {
            get => _Mode;
            init => _Mode = value;
        }

        /// <summary>
        /// Gets the source object reference.
        /// </summary>
        public required global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference Source
        {
            get => _Source;
            init => _Source = value;
        }

        /// <summary>
        /// If <see cref="Source"/> is an attached tree node, indicates whether it is the actual source or only an ancestor of the source.
        /// </summary>
        public bool IsSourceAttachedTreeNode
        {
            get => _IsSourceAttachedTreeNode;
            init => _IsSourceAttachedTreeNode = value;
        }
    }
}

namespace CynoNor.DiagnosticsProtocol.Visual
{
    sealed internal record MultiBindingDiagnostic : BindingBaseDiagnostic
    {
        private readonly global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic> _Bindings;

        /// <summary>
        /// Child bindings (and types of the branches).
        /// </summary>
        public required global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic> Bindings
        {
            get => _Bindings;
            init => _Bindings = value;
        }
    }
}

namespace CynoNor.DiagnosticsProtocol.Visual
{
    sealed internal record UnknownBindingDiagnostic : ExpressionDiagnostic
    {
        private readonly string _Description;
        private readonly string _Mode;

        /// <summary>
        /// The description of this binding (as exposed in markup or code).
        /// </summary>
        public required string Description
        {
            get => _Description;
            init => _Description = value;
        }

        /// <summary>
        /// The binding's Mode.
        /// </summary>
        public string Mode
        {
            get => _Mode;
            init => _Mode = value;
        }
    }
}

namespace CynoNor.DiagnosticsProtocol.Visual
{
    internal record FiredRoutedEvent
    {
        private readonly int _EventId;
        private readonly global::System.DateTime _TriggerTime;
        private readonly string _FormattedArguments;
        private readonly global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink _Source;
        private readonly global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink> _Chain;
        private bool _Handled;

        public FiredRoutedEvent(int EventId, global::System.DateTime TriggerTime)
        {
            _EventId = EventId;
            _TriggerTime = TriggerTime;
            _Chain = global::System.Array.Empty<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>();
        }

        public int EventId
        {
            get => _EventId;
            init => _EventId = value;
        }

        public global::System.DateTime TriggerTime
        {
            get => _TriggerTime;
            init => _TriggerTime = value;
        }

        public string FormattedArguments
        {
            get => _FormattedArguments;
            init => _FormattedArguments = value;
        }

        public global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink Source
        {
            get => _Source;
            init => _Source = value;
        }

        public global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink> Chain
        {
            get => _Chain;
            init => _Chain = value;
        }

        public required bool Handled
        {
            get => _Handled;
            set => _Handled = value;
        }

        public void Deconstruct(out int EventId, out global::System.DateTime TriggerTime)
        {
            EventId = this.EventId;
            TriggerTime = this.TriggerTime;
        }
    }
}

namespace CynoNor.DiagnosticsProtocol.Visual
{
    internal record RoutedEventChainLink
    {
        private readonly global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference _Handler;
        private readonly bool _Handled;
        private readonly string _Route;

        public RoutedEventChainLink(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference Handler)
        {
            _Handler = Handler;
        }

        public global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference Handler
        {
            get => _Handler;
            init => _Handler = value;
        }

        public bool Handled
        {
            get => _Handled;
            init => _Handled = value;
        }

        public string Route
        {
            get => _Route;
            init => _Route = value;
        }

        public void Deconstruct(out global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference Handler)
        {
            Handler = this.Handler;
        }
    }
}

namespace CynoNor.DiagnosticsProtocol.Visual
{
    [global::System.Text.Json.Serialization.JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerMovedInputEvent), "moved")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerPressedInputEvent), "pressed")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent), "released")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.ScrollInputEvent), "scroll")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent), "keyDown")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent), "keyUp")]
    [global::System.Text.Json.Serialization.JsonDerivedType(typeof(global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent), "text")]
    internal abstract record InputEvent
    {
        private readonly global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers _Modifiers;

        protected InputEvent(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers Modifiers)
        {
            _Modifiers = Modifiers;
        }

        public global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers Modifiers
        {
            get => _Modifiers;
            init => _Modifiers = value;
        }

        public void Deconstruct(out global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers Modifiers)
        {
            Modifiers = this.Modifiers;
        }
    }
}
