/*
 * Wraps an Avalonia Application as an AvaloniaObject so diagnostics can show and edit its theme
 * variant, name and data context, read its platform services, and list its top levels. A static
 * weak event relays Application property changes into this object's properties. Edits made through
 * the theme or name properties flow back to the Application in OnPropertyChanged. Listing and
 * watching top levels is handed to a group that is built on first use and chosen from design-time
 * hosts or the lifetime's type. Dispose drops the weak event subscription.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups
{
    internal class AvaloniaApplicationTopLevelGroup : AvaloniaObject, ITopLevelGroup, IDisposable,
        global::Avalonia.Utilities.IWeakEventSubscriber<global::Avalonia.AvaloniaPropertyChangedEventArgs>
    {
        public AvaloniaApplicationTopLevelGroup(Application application)
        {
            _application = application;

            // The group is chosen when ItemsCount, Items or Subscribe is first used, not here, so
            // the lifetime and its views are read at that later point.
            _lazyGroup = new Lazy<AvaloniaTopLevelGroupBase>(
                () => CreateAvaloniaTopLevelGroup(_application));

            s_propertyChangedWeakEvent.Subscribe(_application, this);
            // Seeds the mirrored theme; a null RequestedThemeVariant on the application becomes
            // Default, so this property starts non-null.
            RequestedThemeVariant = _application.RequestedThemeVariant ?? global::Avalonia.Styling.ThemeVariant.Default;
        }

        /// <summary>
        /// Checks run in a fixed order: a design-time v2 host (only when there is a lifetime), then
        /// a v1 design-time host, then the lifetime type. For example, a classic desktop lifetime
        /// outside a designer gives the desktop group, while a null lifetime gives
        /// NonStandardTopLevelGroup.
        /// </summary>
        private static AvaloniaTopLevelGroupBase CreateAvaloniaTopLevelGroup(Application application)
        {
            var lifetime = application.ApplicationLifetime;
            if (lifetime is not null && DesignTimeV2TopLevelGroup.TryCreate(lifetime) is { } designTimeV2)
                return designTimeV2;
            if (DesignTimeV1TopLevelGroup.TryCreate() is { } designTimeV1)
                return designTimeV1;

            switch (lifetime)
            {
                case IClassicDesktopStyleApplicationLifetime desktop:
                    return new ClassicDesktopStyleApplicationLifetimeTopLevelGroup(desktop);
                // TopLevel is public at run time only (Avalonia's reference assembly hides it).
                case ISingleTopLevelApplicationLifetime single
                    when typeof(ISingleTopLevelApplicationLifetime).GetProperty("TopLevel")?.GetValue(single) is TopLevel topLevel:
                    return new SingleViewTopLevelGroup(topLevel);
                // Reached when the single-top-level case does not match or reflection finds no
                // TopLevel; the TopLevel is then looked up from the main view's visual tree. A
                // view that is not yet attached breaks out of the switch and falls through to
                // NonStandardTopLevelGroup.
                case ISingleViewApplicationLifetime { MainView: { } mainView }:
                {
                    if (TopLevel.GetTopLevel(mainView) is { } topLevel)
                        return new SingleViewTopLevelGroup(topLevel);
                    break;
                }
            }
            return new NonStandardTopLevelGroup();
        }

        /// <summary>
        /// Writes new theme, name or data context values back to the wrapped Application; the other
        /// registered properties are only mirrored.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == RequestedThemeVariantProperty)
                _application.RequestedThemeVariant = change.GetNewValue<global::Avalonia.Styling.ThemeVariant>();
            else if (change.Property == NameProperty)
                _application.Name = change.GetNewValue<string?>();
            else if (change.Property == DataContextProperty)
                _application.DataContext = change.GetNewValue<object?>();
        }

        public IApplicationLifetime? ApplicationLifetime => _application.ApplicationLifetime;

        public object? DataContext => _application.DataContext;

        /// <summary>
        /// Tray icons and menu are read from the application's attached properties on every access
        /// and are not cached here.
        /// </summary>
        public TrayIcons? TrayIcons => TrayIcon.GetIcons(_application);

        public NativeMenu? Menu => NativeMenu.GetMenu(_application);

        public string? Name
        {
            // The name is read from the application once and cached; after that it changes only
            // through the setter, which OnEvent reaches through SetCurrentValue when
            // Application.Name changes.
            get => _name ?? (_name = _application.Name);
            set => SetAndRaise(NameProperty, ref _name, value);
        }
        
        private string? _name;

        public global::Avalonia.Styling.ThemeVariant RequestedThemeVariant
        {
            get => _requestedThemeVariant;
            set => SetAndRaise(RequestedThemeVariantProperty, ref _requestedThemeVariant, value);
        }
        
        private global::Avalonia.Styling.ThemeVariant _requestedThemeVariant;

        /// <summary>
        /// Each of these three properties gives the full type name of the registered platform
        /// implementation, or null when the locator or the service is not found.
        /// </summary>
        public string? PlatformWindowing =>
            GetPlatformService(typeof(global::Avalonia.Platform.IWindowingPlatform))?.GetType().FullName;

        public string? PlatformRendering =>
            GetPlatformService(typeof(global::Avalonia.Platform.IPlatformRenderInterface))?.GetType().FullName;

        public string? PlatformGraphics =>
            GetPlatformService(typeof(global::Avalonia.Platform.IPlatformGraphics))?.GetType().FullName;

        /// <summary>
        /// AvaloniaLocator.Current is public at run time only (Avalonia's reference assembly hides it).
        /// </summary>
        private static object? GetPlatformService(Type serviceType)
        {
            var locator = typeof(AvaloniaLocator).GetProperty("Current")?.GetValue(null);
            // Either reflection step returning null, whether a missing GetService method or a
            // missing service, makes the result null instead of throwing.
            return locator?.GetType().GetMethod("GetService", [typeof(Type)])?.Invoke(locator, [serviceType]);
        }

        /// <summary>
        /// Only the weak event subscription is removed; the lazily built group is left as it is.
        /// </summary>
        public void Dispose()
        {
            s_propertyChangedWeakEvent.Unsubscribe(_application, this);
        }
        /// <summary>
        /// Maps Application property changes onto this object. Theme and name go through
        /// SetCurrentValue so normal change handling runs; data context, tray icons and menu have
        /// getters only, so a change is raised with the current value as both old and new, which
        /// makes listeners read it again.
        /// </summary>
        void global::Avalonia.Utilities.IWeakEventSubscriber<global::Avalonia.AvaloniaPropertyChangedEventArgs>.OnEvent(object? sender, global::Avalonia.Utilities.WeakEvent ev, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == global::Avalonia.Application.RequestedThemeVariantProperty)
                SetCurrentValue(RequestedThemeVariantProperty, e.GetNewValue<global::Avalonia.Styling.ThemeVariant?>() ?? global::Avalonia.Styling.ThemeVariant.Default);
            else if (e.Property == global::Avalonia.Application.NameProperty)
                SetCurrentValue(NameProperty, e.GetNewValue<string?>());
            else if (e.Property == global::Avalonia.Application.DataContextProperty)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                RaisePropertyChanged(DataContextProperty, DataContext, DataContext);
#pragma warning restore CS0618
            }
            else if (e.Property == TrayIcon.IconsProperty)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                RaisePropertyChanged(TrayIconsProperty, TrayIcons, TrayIcons);
#pragma warning restore CS0618
            }
            else if (e.Property == NativeMenu.MenuProperty)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                RaisePropertyChanged(MenuProperty, Menu, Menu);
#pragma warning restore CS0618
            }
        }
        /// <summary>
        /// One registration shared by all instances; subscribing through a weak event keeps the
        /// Application's PropertyChanged handler from holding this object strongly.
        /// </summary>
        private static readonly global::Avalonia.Utilities.WeakEvent<global::Avalonia.Application, global::Avalonia.AvaloniaPropertyChangedEventArgs>
            s_propertyChangedWeakEvent = global::Avalonia.Utilities.WeakEvent.Register<global::Avalonia.Application, global::Avalonia.AvaloniaPropertyChangedEventArgs>(
                (a, h) => a.PropertyChanged += h,
                (a, h) => a.PropertyChanged -= h);

        /// <summary>
        /// Each ITopLevelGroup member reads _lazyGroup.Value, so whichever is used first triggers
        /// CreateAvaloniaTopLevelGroup.
        /// </summary>
        int ITopLevelGroup.ItemsCount => _lazyGroup.Value.ItemsCount;

        [System.ComponentModel.Browsable(false)]
        System.Collections.Generic.IEnumerable<TopLevelInfo> ITopLevelGroup.Items => _lazyGroup.Value.Items;

        System.IDisposable System.IObservable<TopLevelInfoChange>.Subscribe(System.IObserver<TopLevelInfoChange> observer)
            => _lazyGroup.Value.Subscribe(observer);

        /// <summary>
        /// The group name is the application's runtime class name, unlike the public Name property,
        /// which mirrors Application.Name.
        /// </summary>
        string ITopLevelGroup.Name => _application.GetType().Name;

        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, string?> PlatformWindowingProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, string?>(
                nameof(PlatformWindowing),
                o => o.PlatformWindowing);

        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, string?> PlatformRenderingProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, string?>(
                nameof(PlatformRendering),
                o => o.PlatformRendering);

        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, string?> PlatformGraphicsProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, string?>(
                nameof(PlatformGraphics),
                o => o.PlatformGraphics);

        /// <summary>
        /// Read-write so the theme can be edited; the setter goes through SetAndRaise, which leads
        /// to OnPropertyChanged and the write to the Application.
        /// </summary>
        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, global::Avalonia.Styling.ThemeVariant> RequestedThemeVariantProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, global::Avalonia.Styling.ThemeVariant>(
                nameof(RequestedThemeVariant),
                o => o.RequestedThemeVariant,
                (o, v) => o.RequestedThemeVariant = v);
        
        /// <summary>
        /// Takes on Application.NameProperty through AddOwner, with this class's getter and setter,
        /// so the name stays editable.
        /// </summary>
        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, string?> NameProperty =
            global::Avalonia.Application.NameProperty.AddOwner<AvaloniaApplicationTopLevelGroup>(
                applicationTopLevelGroup => applicationTopLevelGroup.Name,
                (applicationTopLevelGroup, name) => applicationTopLevelGroup.Name = name);

        
        /// <summary>
        /// These direct properties have getters only, so their values are computed on each read and
        /// cannot be set through the property system.
        /// </summary>
        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, IApplicationLifetime?> ApplicationLifetimeProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, IApplicationLifetime?>(nameof(ApplicationLifetime), o => o.ApplicationLifetime);

        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, object?> DataContextProperty =
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, object?>(nameof(DataContext), o => o.DataContext);

        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, TrayIcons?> TrayIconsProperty =  
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, TrayIcons?>(nameof(TrayIcons), o => o.TrayIcons);

#pragma warning disable 0618
#pragma warning disable CS0419
        /// <inheritdoc cref="NativeMenu.MenuProperty" />
        public static readonly DirectProperty<AvaloniaApplicationTopLevelGroup, NativeMenu?> MenuProperty = 
            AvaloniaProperty.RegisterDirect<AvaloniaApplicationTopLevelGroup, NativeMenu?>(nameof(Menu), o => o.Menu);
#pragma warning restore 0618
#pragma warning restore CS0419

        /// <summary>
        /// Created in the constructor; holds the group that the ITopLevelGroup members forward to.
        /// </summary>
        private readonly Lazy<AvaloniaTopLevelGroupBase> _lazyGroup;
        private readonly global::Avalonia.Application _application;
    }
}
