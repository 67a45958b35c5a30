/*
 * Serves a diagnostics runtime protocol for live Avalonia objects. It lists the registered and
 * attached properties of a type with categories, editors and defaults, and reads and writes their
 * values on objects. It streams property changes in batches and renders bitmap, image or geometry
 * values into an encoded stream. Every override tries the Avalonia path first and hands anything
 * else to the base handler. Property ids come from AvRegistry.AvaloniaProperties.GetOrCreateKey,
 * and the same integer key is looked up again when values are read, set, watched or rendered. An
 * id that did not come from this handler therefore falls through to the base implementation.
 */
using CynoNor.DiagnosticsSupport.Services;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Handlers;
using CynoNor.DiagnosticsSupport.Utilities;
using CynoNor.Designer.Models;
using IImage = Avalonia.Media.IImage;
using PenLineCap = Avalonia.Media.PenLineCap;
using PenLineJoin = Avalonia.Media.PenLineJoin;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers
{
    internal sealed class RuntimeHandler : RuntimeHandlerBase
    {
        /// <summary>
        /// Set to true only while SetPropertyValue converts and applies a value; the finally block
        /// clears it again even when the conversion or the set throws.
        /// </summary>
        private bool _isSettingValue;
        
        public RuntimeHandler(IObjectConverter objectConverter) : base(objectConverter)
        {
        }

        /// <summary>
        /// Returns an empty array for an unknown type id. Otherwise it builds one entry per visible
        /// Avalonia property and then appends base-handler entries whose names were not already
        /// seen.
        /// </summary>
        public override async Task<IReadOnlyCollection<RuntimePropertyInfo>> GetProperties(RuntimePropertiesFilter filter)
        {
            if (!ServiceProvider.Type.TryGet(filter.TypeId, out var type))
                return Array.Empty<RuntimePropertyInfo>();

            // Union drops a property that appears both as a regular and as an attached
            // registration, so it is reported once.
            var properties = AvaloniaPropertyRegistry.Instance.GetRegistered(type)
                .Union(AvaloniaPropertyRegistry.Instance.GetRegisteredAttached(type));

            var supportsScrollingProperties = typeof(ScrollViewer).IsAssignableFrom(type);
            var supportsSelectionProperties = typeof(SelectingItemsControl).IsAssignableFrom(type);

            var result = new List<RuntimePropertyInfo>();
            // Every visited name is recorded before any filtering, so a property hidden below also
            // suppresses a base-handler entry with the same name.
            var knownNames = new HashSet<string>();
            
            // Grid and its subclasses get two helper properties appended; their owner is
            // AvnPropertyHelper.Grid, which the category check below treats as Common only when
            // the type is exactly Grid.
            if (typeof(Grid).IsAssignableFrom(type))
            {
                properties = properties.Concat([
                    AvnPropertyHelper.Grid.ColumnDefinitionsProperty,
                    AvnPropertyHelper.Grid.RowDefinitionsProperty]);
            }
            
            foreach (var property in properties)
            {
                knownNames.Add(property.Name);
                
                if (IsPropertyBanned(property))
                    continue;
                
                var propertyRegistration = AvnPropertyHelper.TryGetPropertyRegistration(property);
                
                // A property with a registration that is not public is skipped; a property with no
                // registration at all (null) is kept.
                if (propertyRegistration != null && !propertyRegistration.IsPublic)
                    continue;
                
                // NativeMenu.Menu is offered only on Application or Window types and hidden
                // everywhere else.
                if (property == NativeMenu.MenuProperty && 
                    !typeof(Application).IsAssignableFrom(type) &&
                    !typeof(Window).IsAssignableFrom(type)
                    )
                {
                    continue;
                }
                
                var className = property.OwnerType.FullName;
                var fullName = className + "." + property.Name;
                // The lookup key is the owner's full type name plus the property name, e.g. owner
                // "Avalonia.Controls.Grid" and name "Row" give "Avalonia.Controls.Grid.Row".
                var category = XamlAvaloniaPropertyCategories.GetCategory(fullName, className);
                
                // Scrolling properties are hidden on types that do not derive from ScrollViewer,
                // so any "Scrolling" category reaching the switch below already satisfies its
                // guard.
                if (category == "Scrolling" && !supportsScrollingProperties)
                    continue;

                // GetOrCreateKey returns the same key for the same property on later calls, which
                // lets the value, set and change methods map the id back with TryGet.
                var propertyId = (RuntimePropertyId)AvRegistry.AvaloniaProperties.GetOrCreateKey(property);
                // Attached properties are named with the owner's short name, e.g. Grid.Row, while
                // DisplayName keeps that prefix only when the category is "Misc".
                var propertyName = property.IsAttached
                    ? $"{property.OwnerType.Name}.{property.Name}"
                    : property.Name;
                var editorInfo = ObjectConverter.GetEditorInfo(property.PropertyType);

                var propertyInfo = new RuntimePropertyInfo(propertyId, propertyName)
                {
                    IsAttached = property.IsAttached,
                    DisplayName = property.IsAttached && category == "Misc" ? propertyName : property.Name,
                    PropertyType = ServiceProvider.AsTypeReference(property.PropertyType),
                    DeclaringType = ServiceProvider.AsTypeReference(property.OwnerType),
                    IsReadOnly = property.IsReadOnly || property == StyledElement.NameProperty,
                    EditorInfo = editorInfo,
                    DefaultValue = ((property.GetMetadata(type) as IStyledPropertyMetadata)?.DefaultValue) is { } defaultValue
                        ? ObjectConverter.AsRuntimeVariant(defaultValue, property.PropertyType)
                        : null,
                };

                // Properties declared directly on the inspected type are always Common, whatever
                // category the lookup returned.
                if (property.OwnerType == type ||
                    (type == typeof(Grid) && property.OwnerType == typeof(AvnPropertyHelper.Grid)))
                {
                    propertyInfo.Category = RuntimePropertyCategory.Common;
                }
                else
                {
                    // Maps category strings to protocol categories; any unlisted string, including
                    // "Selection" on a type not derived from SelectingItemsControl, ends up in
                    // Misc.
                    propertyInfo.Category = category switch
                    {
                        "Core" => RuntimePropertyCategory.Common,
                        "Scrolling" when supportsScrollingProperties => RuntimePropertyCategory.Common,
                        "Selection" when supportsSelectionProperties => RuntimePropertyCategory.Common,
                        "Appearance" or "Text" => RuntimePropertyCategory.Appearance,
                        "Layout" => RuntimePropertyCategory.Layout,
                        "Behavior" or "Gestures" => RuntimePropertyCategory.Behavior,
                        "Automation" => RuntimePropertyCategory.Automation,
                        _ => RuntimePropertyCategory.Misc
                    };
                }

                result.Add(propertyInfo);
            }

            // Base entries are added after all Avalonia entries and only when no Avalonia property
            // of the same name was seen.
            foreach (var item in await base.GetProperties(filter))
            {
                if (!knownNames.Contains(item.Name))
                    result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty dictionary for an unknown object. Otherwise it takes the base results
        /// and adds an Avalonia value for each requested id found in the registry.
        /// </summary>
        public override async Task<IReadOnlyDictionary<RuntimePropertyId, RuntimePropertyValue>> GetPropertyValues(
            RuntimeObjectId objectId, IReadOnlyCollection<RuntimePropertyId> propertyIds)
        {
            if (!ServiceProvider.Object.TryGet(objectId, out var o))
                return new Dictionary<RuntimePropertyId, RuntimePropertyValue>();

            // The cast requires the base handler to return a Dictionary; any other collection type
            // makes it throw.
            var result = (Dictionary<RuntimePropertyId, RuntimePropertyValue>)await base.GetPropertyValues(objectId, propertyIds);

            if (o is AvaloniaObject ao)
            {
                foreach (var i in propertyIds)
                {
                    // Add throws if the base results already contain the same id, so the base
                    // handler must not answer for registry-backed ids.
                    if (AvRegistry.AvaloniaProperties.TryGet((int)i, out var p))
                        result.Add(i, GetAvaloniaPropertyValue(ao, p));
                }
            }

            return result;
        }

        /// <summary>
        /// Throws for an unknown object id. For Avalonia properties, Unset clears the value and any
        /// other source converts the variant and applies it at the matching priority.
        /// </summary>
        public override Task SetPropertyValue(RuntimeObjectId objectId, RuntimePropertyId propertyId, RuntimeVariant variant,
            RuntimePropertyValueSource source)
        {
            if (!ServiceProvider.Object.TryGet(objectId, out var o))
                throw new InvalidOperationException("Unknown object id. Object might have been garbage collected.");

            if (o is AvaloniaObject ao && AvRegistry.AvaloniaProperties.TryGet((int)propertyId, out var p))
            {
                if (source == RuntimePropertyValueSource.Unset)
                {
                    ao.ClearValue(p);
                }
                else
                {
                    _isSettingValue = true;
                    try
                    {
                        var value = ObjectConverter.AsObjectValue(variant, p.PropertyType);

                        // The virtual-property helper gets the first chance; when it reports
                        // success nothing else is set.
                        if (AvnPropertyHelper.TrySetVirtualPropertyValue(ao, p, value))
                        {
                        }
                        else if (source == RuntimePropertyValueSource.Local)
                        {
                            ao.SetValue(p, value, BindingPriority.LocalValue);
                        }
                        else
                        {
                            // Non-local sources are cast straight to BindingPriority, so their
                            // numeric values must line up with Avalonia's priority enum.
                            ao.SetValue(p, value, (BindingPriority)source);
                        }
                    }
                    finally
                    {
                        _isSettingValue = false;
                    }
                }
                return Task.CompletedTask;
            }

            return base.SetPropertyValue(objectId, propertyId, variant, source);
        }

        /// <summary>
        /// For Avalonia objects, returns an observable that reports changes of the requested ids in
        /// batches at most every 100 ms; other objects use the base implementation.
        /// </summary>
        public override IObservable<IReadOnlyDictionary<RuntimePropertyId, RuntimePropertyValue>> PropertyChanged(
            RuntimeObjectId objectId, IReadOnlyCollection<RuntimePropertyId> propertyIds)
        {
            if (ServiceProvider.GetObject(objectId) is AvaloniaObject)
            {
                return new AvaloniaPropertyChangedObservable(
                    this, objectId, new HashSet<RuntimePropertyId>(propertyIds), TimeSpan.FromMilliseconds(100));
            }

            return base.PropertyChanged(objectId, propertyIds);
        }

        /// <summary>
        /// Returns null for an unknown object. For an Avalonia property, returns a rewound stream
        /// holding a bitmap, a rendered image or a rendered geometry; any other value type yields
        /// an empty stream.
        /// </summary>
        public override Task<Stream?> GetImageStream(RuntimeObjectId objectId, RuntimePropertyId propertyId, ImageOptions options)
        {
            if (!ServiceProvider.Object.TryGet(objectId, out var o))
                return Task.FromResult<Stream?>(null);

            if (o is AvaloniaObject ao && AvRegistry.AvaloniaProperties.TryGet((int)propertyId, out var p))
            {
                var value = ao.GetValue(p);
                var result = new MemoryStream();
                
                if (value is Bitmap bitmap)
                {
                    // When the helper reports a target size, the bitmap is scaled to it; otherwise
                    // the original bitmap is saved unchanged.
                    if (
                        MathUtilities.CalculateProportionalSize(
                            bitmap.PixelSize.Width,
                            bitmap.PixelSize.Height,
                            null,
                            null,
                            options.MaxWidth,
                            options.MaxHeight,
                            out var resultWidth,
                            out var resultHeight))
                    {
                        Bitmap? convertedBitmap = null;
                        // A WriteableBitmap is first saved to memory and reloaded as a plain
                        // Bitmap, and that copy is scaled instead; the copy is disposed once the
                        // scaled result is written.
                        if (bitmap is WriteableBitmap wbm)
                        {
                            var ms = new MemoryStream();
                            wbm.Save(ms, null);
                            // Rewinding is needed so the Bitmap constructor reads the encoded data
                            // from the start rather than from the end of what was written.
                            ms.Seek(0, SeekOrigin.Begin);
                            convertedBitmap = new Bitmap(ms);
                            bitmap = convertedBitmap;
                        }
                        using var resizedBitmap =
                            bitmap.CreateScaledBitmap(new PixelSize(resultWidth, resultHeight));
                        
                        resizedBitmap.Save(result, null);
                        
                        convertedBitmap?.Dispose();
                    }
                    else
                    {
                        bitmap.Save(result, null);
                    }
                }
                else if (value is IImage || value is Geometry)
                {
                    var image = value as IImage;
                    var geometry = value as Geometry;
                    // Size is taken from the image, or from the geometry bounds when the value is
                    // not an image, and converted to pixels at scale 1.
                    var size = image?.Size ?? geometry!.Bounds.Size;
                    var pixelSize = PixelSize.FromSize(size, 1);

                    // The geometry-specific minimum and maximum are passed only for Geometry
                    // values; this call's return value is not checked, and only the out sizes are
                    // used.
                    MathUtilities.CalculateProportionalSize(
                        pixelSize.Width,
                        pixelSize.Height,
                        value is Geometry ? options.GeometryMinSize : null,
                        value is Geometry ? options.GeometryMaxSize : null,
                        options.MaxWidth, 
                        options.MaxHeight,
                        out var resultWidth,
                        out var resultHeight);

                    using var renderTargetBitmap =
                        new RenderTargetBitmap(new PixelSize(resultWidth, resultHeight));

                    using (var context = renderTargetBitmap.CreateDrawingContext())
                    {
                        if (image != null)
                        {
                            image.Draw(
                                context,
                                new Rect(default, pixelSize.ToSize(1)),
                                new Rect(0, 0, resultWidth, resultHeight));
                        }
                        else if (geometry is { } g)
                        {
                            // Geometry is scaled to 75% of the target in each axis, e.g. 40×20
                            // bounds into a 100×50 target give scale 100*0.75/40 = 1.875 on both
                            // axes, so it fills 75×37.5.
                            using (context.PushTransform(
                                Matrix.CreateScale(
                                   resultWidth * 0.75 / pixelSize.Width,
                                   resultHeight * 0.75 / pixelSize.Height)))
                            {
                                // The fill brush and stroke colour come from the options; the pen
                                // is 1 unit wide with flat caps, mitred joins and a miter limit of
                                // 10.
                                context.DrawGeometry(
                                    new ImmutableSolidColorBrush(options.GeometryFill),
                                    new ImmutablePen(
                                        options.GeometryStroke,
                                        1,
                                        null,
                                        PenLineCap.Flat,
                                        PenLineJoin.Miter,
                                        10),
                                    g);
                            }
                        }
                    }

                    // Saving happens after the drawing context is disposed by the using block
                    // above.
                    renderTargetBitmap.Save(result, null);
                }

                // The stream is rewound so the caller reads from the start, including when nothing
                // was written.
                result.Seek(0, SeekOrigin.Begin);
                return Task.FromResult<Stream?>(result);
            }

            return base.GetImageStream(objectId, propertyId, options);
        }

        /// <summary>
        /// Direct properties are read with GetValue and always reported as Local. Other properties
        /// try the virtual-property helper, then GetDiagnostic, and report its priority. Any
        /// exception becomes an exception variant with source Unset instead of propagating.
        /// </summary>
        private RuntimePropertyValue GetAvaloniaPropertyValue(
            AvaloniaObject obj,
            AvaloniaProperty property)
        {
            if (property.IsDirect)
            {
                try
                {
                    var value = obj.GetValue(property);
                    return new RuntimePropertyValue(
                        ObjectConverter.AsRuntimeVariant(value, property.PropertyType),
                        RuntimePropertyValueSource.Local);
                }
                catch (Exception e)
                {
                    return new RuntimePropertyValue(
                        new RuntimeExceptionVariant(new RuntimeExceptionInfo(e)),
                        RuntimePropertyValueSource.Unset);
                }
            }
            else
            {
                try
                {
                    var value = AvnPropertyHelper.TryGetVirtualPropertyValue(obj, property)
                                ?? obj.GetDiagnostic(property);

                    var source = value.Priority;
                    return new RuntimePropertyValue(
                        ObjectConverter.AsRuntimeVariant(value.Value, property.PropertyType), source);
                }
                catch (Exception e)
                {
                    return new RuntimePropertyValue(
                        new RuntimeExceptionVariant(new RuntimeExceptionInfo(e)),
                        RuntimePropertyValueSource.Unset);
                }
            }
        }

        private static bool IsPropertyBanned(AvaloniaProperty property) =>
            AvnPropertyHelper.IsPropertyBanned(property);

        /// <summary>
        /// Attaches to an object's PropertyChanged event, forwards changes of the watched ids to
        /// the batching base class, and uses a one-shot dispatcher timer to trigger each batch.
        /// When a batch is due it reads the current values through the handler.
        /// </summary>
        private class AvaloniaPropertyChangedObservable : BatchingPropertyChangedObservable<AvaloniaProperty>
        {
            private readonly RuntimeHandler _handler;
            private readonly RuntimeObjectId _objectId;
            private readonly HashSet<RuntimePropertyId> _propertyIds;
            private IDisposable? _timer;
            
            public AvaloniaPropertyChangedObservable(
                RuntimeHandler handler,
                RuntimeObjectId objectId,
                HashSet<RuntimePropertyId> propertyIds,
                TimeSpan refreshInterval) : base(refreshInterval)
            {
                _handler = handler;
                _objectId = objectId;
                _propertyIds = propertyIds;
            }

            protected override bool Subscribe()
            {
                // Returns false when the object is no longer registered or is not an
                // AvaloniaObject, so no handler is attached.
                if (ServiceProvider.Object.TryGet(_objectId, out var o) && o is AvaloniaObject ao)
                {
                    ao.PropertyChanged += TargetOnPropertyChanged;
                    return true;
                }
                return false;
            }

            private void TargetOnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
            {
                // Only non-banned properties whose registry key is among the requested ids are
                // forwarded to the base class.
                if (!IsPropertyBanned(e.Property) &&
                    _propertyIds.Contains((RuntimePropertyId)AvRegistry.AvaloniaProperties.GetOrCreateKey(e.Property)))
                {
                    OnFrameworkPropertyChanged(e.Property);
                }
            }

            protected override void Unsubscribe()
            {
                // The pending timer is disposed first, so no batch fires after unsubscription.
                _timer?.Dispose();
                _timer = null;
                
                if (ServiceProvider.Object.TryGet(_objectId, out var o) && o is AvaloniaObject ao)
                    ao.PropertyChanged -= TargetOnPropertyChanged;
            }

            protected override void ScheduleNextBatch(TimeSpan interval)
            {
                // At most one timer is pending at a time; calls while one is waiting do not start
                // another.
                if (_timer == null)
                {
                    _timer = DispatcherTimer.RunOnce(() =>
                    {
                        // The field is cleared before sending, so scheduling during or after
                        // SendNextBatch can start a new timer.
                        _timer = null;
                        SendNextBatch();
                    }, interval, DispatcherPriority.Background);
                }
            }

            /// <summary>
            /// Reads the current value of each property in the batch, keyed by registry id. When
            /// the object is gone it returns false with an empty dictionary.
            /// </summary>
            protected override bool GetFrameworkPropertyValues(HashSet<AvaloniaProperty> properties, out IReadOnlyDictionary<RuntimePropertyId, RuntimePropertyValue> values)
            {
                if (ServiceProvider.Object.TryGet(_objectId, out var o) && o is AvaloniaObject ao)
                {
                    var result = new Dictionary<RuntimePropertyId, RuntimePropertyValue>();

                    foreach (var p in properties)
                    {
                        result.Add((RuntimePropertyId)AvRegistry.AvaloniaProperties.GetOrCreateKey(p), _handler.GetAvaloniaPropertyValue(ao, p));
                    }

                    // The handler is attached again after each batch of values is read, keeping a single copy.
                    ao.PropertyChanged -= TargetOnPropertyChanged;
                    ao.PropertyChanged += TargetOnPropertyChanged;
                    
                    values = result;
                    return true;
                }
                values = new Dictionary<RuntimePropertyId, RuntimePropertyValue>();
                return false;
            }
        }
    }
}
