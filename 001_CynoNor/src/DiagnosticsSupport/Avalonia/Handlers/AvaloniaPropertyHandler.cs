/*
 * Lists, describes, reads and writes Avalonia properties for the diagnostics protocol, keyed by
 * MemberId through AvRegistry.AvaloniaProperties. Every method that takes an id resolves it with
 * GetProperty, which throws for an unknown id. Listing filters the registry's properties by
 * visibility and by the target type. Definitions map XAML categories onto the protocol's editor
 * categories. Values travel as runtime variants built by the caller's RuntimeObjectConverter, and
 * their source is cast to and from BindingPriority. Bitmaps, images and geometries are rendered
 * into an encoded stream, and PropertyChanges turns an object's PropertyChanged event into a
 * stream of ids.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Diagnostics;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;
using CynoNor.DiagnosticsSupport.Utilities;
using static CynoNor.DiagnosticsSupport.Avalonia.Handlers.XamlAvaloniaPropertyCategories;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Avalonia's styled, direct and attached properties, carried over from the older Avalonia
/// RuntimeHandler: the registered properties of a type (and a grid's row and column definitions),
/// their categories, editors and defaults, values with their priority, writes at a priority, change
/// notices, and images of bitmaps, drawings and geometries.
/// </summary>
internal sealed class AvaloniaPropertyHandler : IFrameworkPropertyHandler
{
    public bool IsFrameworkObject(object obj) => obj is AvaloniaObject;

    /// <summary>
    /// True only for ids the registry already holds. An id it has not seen yet reads as not an
    /// Avalonia property.
    /// </summary>
    public bool IsFrameworkProperty(MemberId propertyId) => AvRegistry.AvaloniaProperties.TryGet(propertyId, out _);

    public IEnumerable<PropertyReference> GetFrameworkProperties(Type type)
    {
        // Union drops duplicates, so a property that is returned both as registered and as
        // attached for the type is listed once.
        var properties = AvaloniaPropertyRegistry.Instance.GetRegistered(type)
            .Union(AvaloniaPropertyRegistry.Instance.GetRegisteredAttached(type));
        // Grid's column and row definitions come from AvnPropertyHelper.Grid.
        // GetFrameworkPropertyDefinition later places these two in Common for a Grid.
        if (typeof(Grid).IsAssignableFrom(type))
            properties = properties.Concat([AvnPropertyHelper.Grid.ColumnDefinitionsProperty, AvnPropertyHelper.Grid.RowDefinitionsProperty]);

        foreach (var property in properties)
        {
            // A property is skipped if it is banned, if it has a registration that is not public,
            // if it is NativeMenu.Menu on anything but an Application or Window, or if it is a
            // scrolling property on anything but a ScrollViewer. A property with no registration
            // passes the IsPublic test, because the pattern only matches a non-null registration.
            if (AvnPropertyHelper.IsPropertyBanned(property)
                || AvnPropertyHelper.TryGetPropertyRegistration(property) is { IsPublic: false }
                || (property == NativeMenu.MenuProperty && !typeof(Application).IsAssignableFrom(type) && !typeof(Window).IsAssignableFrom(type))
                || (GetCategory(property) == ScrollingCategory && !typeof(ScrollViewer).IsAssignableFrom(type)))
            {
                continue;
            }
            // The method is a lazy iterator, so the filters run only as the caller enumerates.
            yield return property.AsPropertyReference();
        }
    }

    public PropertyDefinition GetFrameworkPropertyDefinition(Type type, MemberId propertyId, RuntimeObjectConverter objectConverter)
    {
        var property = GetProperty(propertyId);
        var reference = property.AsPropertyReference();
        var category = GetCategory(property);
        // A property owned by the inspected type itself goes to Common. For any other property the
        // XAML category decides: a layout property goes to Layout, and a selection property goes
        // to Common only on a SelectingItemsControl, else to Misc. Only styled metadata supplies a
        // default, so direct properties get no DefaultValue.
        return new PropertyDefinition(propertyId, reference.Name)
        {
            IsAttached = property.IsAttached,
            DisplayName = property.IsAttached && category == MiscCategory ? reference.Name : property.Name,
            PropertyType = reference.PropertyType,
            DeclaringType = reference.DeclaringType,
            // Name is shown read-only.
            IsReadOnly = property.IsReadOnly || property == StyledElement.NameProperty,
            EditorInfo = objectConverter.GetEditorInfo(property.PropertyType),
            DefaultValue = (property.GetMetadata(type) as IStyledPropertyMetadata)?.DefaultValue is { } defaultValue
                ? objectConverter.AsRuntimeVariant(defaultValue, property.PropertyType)
                : default!,
            Category = property.OwnerType == type || (type == typeof(Grid) && property.OwnerType == typeof(AvnPropertyHelper.Grid))
                ? PropertyEditorCategory.Common
                : category switch
                {
                    CoreCategory => PropertyEditorCategory.Common,
                    ScrollingCategory when typeof(ScrollViewer).IsAssignableFrom(type) => PropertyEditorCategory.Common,
                    SelectionCategory when typeof(SelectingItemsControl).IsAssignableFrom(type) => PropertyEditorCategory.Common,
                    AppearanceCategory or TextCategory => PropertyEditorCategory.Appearance,
                    LayoutCategory => PropertyEditorCategory.Layout,
                    BehaviorCategory or GesturesCategory => PropertyEditorCategory.Behavior,
                    AutomationCategory => PropertyEditorCategory.Automation,
                    _ => PropertyEditorCategory.Misc,
                },
        };
    }

    public PropertyValue GetFrameworkPropertyValue(object obj, MemberId propertyId, RuntimeObjectConverter objectConverter)
    {
        // The cast and the id lookup run before the try block. A non-AvaloniaObject or an unknown
        // id therefore throws to the caller instead of being reported as a value.
        var target = (AvaloniaObject)obj;
        var property = GetProperty(propertyId);
        try
        {
            // Direct properties carry no priority: their value is always reported as Local. For the
            // others a virtual value comes first, else the diagnostic read gives value and priority.
            if (property.IsDirect)
                return new PropertyValue(objectConverter.AsRuntimeVariant(target.GetValue(property), property.PropertyType), PropertyValueSource.Local);
            var value = AvnPropertyHelper.TryGetVirtualPropertyValue(target, property) ?? target.GetDiagnostic(property);
            // The diagnostic priority is cast straight to PropertyValueSource.
            return new PropertyValue(objectConverter.AsRuntimeVariant(value.Value, property.PropertyType), (PropertyValueSource)value.Priority);
        }
        catch (Exception e)
        {
            // A getter that throws is reported as its exception, so one property does not fail the request.
            return new PropertyValue(objectConverter.AsRuntimeVariant(e), PropertyValueSource.Unset);
        }
    }

    /// <summary>
    /// Returns the plain value with no conversion and no virtual-property lookup. Exceptions from
    /// the getter reach the caller.
    /// </summary>
    public object? GetFrameworkPropertyRawValue(object obj, MemberId propertyId) =>
        ((AvaloniaObject)obj).GetValue(GetProperty(propertyId));

    public void SetFrameworkPropertyValue(object obj, MemberId propertyId, PropertyValue value, RuntimeObjectConverter objectConverter)
    {
        var target = (AvaloniaObject)obj;
        var property = GetProperty(propertyId);
        // An Unset source removes the object's value instead of writing one, so the variant is
        // never converted.
        if (value.Source == PropertyValueSource.Unset)
        {
            target.ClearValue(property);
            return;
        }

        var newValue = objectConverter.AsObjectValue(value.Variant, property.PropertyType);
        // A virtual property is set by the helper alone. The sources share BindingPriority's values.
        if (!AvnPropertyHelper.TrySetVirtualPropertyValue(target, property, newValue))
            target.SetValue(property, newValue, (BindingPriority)value.Source);
    }

    /// <summary>
    /// Every path completes synchronously. The result is an encoded stream rewound to its start, or
    /// null when the object is not a bitmap, image or geometry.
    /// </summary>
    public Task<Stream?> TryGetBitmapStreamAsync(object bitmapObj, ImageOptions options)
    {
        var result = new MemoryStream();
        if (bitmapObj is Bitmap bitmap)
        {
            // Saved at its own size unless the options ask for another.
            if (MathHelper.CalculateProportionalSize(bitmap.PixelSize.Width, bitmap.PixelSize.Height, null, null,
                    options.MaxWidth, options.MaxHeight, out var width, out var height))
            {
                // A writeable bitmap is scaled from a plain copy of it.
                using var copy = bitmap is WriteableBitmap ? Reload(bitmap) : null;
                // Only the scaled bitmap and the reloaded copy are disposed here; the caller's
                // bitmap stays open.
                using var scaled = (copy ?? bitmap).CreateScaledBitmap(new PixelSize(width, height));
                scaled.Save(result, (int?)null);
            }
            else
            {
                bitmap.Save(result, (int?)null);
            }
        }
        else if (bitmapObj is IImage or Geometry)
        {
            var image = bitmapObj as IImage;
            var geometry = bitmapObj as Geometry;
            // The size is taken at scale 1. A geometry uses its bounds, and only a geometry is
            // bound by the GeometryMinSize and GeometryMaxSize options.
            var pixelSize = PixelSize.FromSize(image?.Size ?? geometry!.Bounds.Size, 1);
            MathHelper.CalculateProportionalSize(pixelSize.Width, pixelSize.Height,
                geometry != null ? options.GeometryMinSize : null, geometry != null ? options.GeometryMaxSize : null,
                options.MaxWidth, options.MaxHeight, out var width, out var height);

            // Math.Max keeps the target at least 1×1, so a zero-size result, such as empty
            // geometry bounds, still renders.
            using var target = new RenderTargetBitmap(new PixelSize(Math.Max(width, 1), Math.Max(height, 1)));
            using (var context = target.CreateDrawingContext())
            {
                if (image != null)
                {
                    // The image's whole source rectangle is drawn into the whole target.
                    image.Draw(context, new Rect(pixelSize.ToSize(1)), new Rect(0, 0, width, height));
                }
                else
                {
                    // The geometry is scaled to 75% of the target on each axis. For example,
                    // 100×50 bounds drawn into a 200×100 target give a scale of 1.5 by 1.5.
                    using (context.PushTransform(Matrix.CreateScale(
                               width * 0.75 / pixelSize.Width, height * 0.75 / pixelSize.Height)))
                    {
                        context.DrawGeometry(new ImmutableSolidColorBrush(options.GeometryFill),
                            new ImmutablePen(options.GeometryStroke, 1, null, PenLineCap.Flat, PenLineJoin.Miter, 10), geometry!);
                    }
                }
            }
            target.Save(result, (int?)null);
        }
        else
        {
            return Task.FromResult<Stream?>(null);
        }

        // Rewound so the reader starts at the encoded data rather than at its end.
        result.Seek(0, SeekOrigin.Begin);
        return Task.FromResult<Stream?>(result);
    }

    /// <summary>
    /// Ids the registry does not know are dropped before lookup, so GetProperty cannot throw here.
    /// A non-Avalonia object yields an empty stream.
    /// </summary>
    public IObservable<MemberId> OnPropertyChanged(object obj, IEnumerable<MemberId> properties) =>
        obj is AvaloniaObject target
            ? new PropertyChanges(target, properties.Where(IsFrameworkProperty).Select(GetProperty).ToHashSet())
            : Observable.Empty<MemberId>();

    /// <summary>
    /// The bitmap is encoded and decoded again, so the result is a plain Bitmap rather than a
    /// WriteableBitmap.
    /// </summary>
    private static Bitmap Reload(Bitmap bitmap)
    {
        var encoded = new MemoryStream();
        bitmap.Save(encoded, (int?)null);
        encoded.Seek(0, SeekOrigin.Begin);
        return new Bitmap(encoded);
    }

    private static AvaloniaProperty GetProperty(MemberId propertyId) =>
        AvRegistry.AvaloniaProperties.TryGet(propertyId, out var property)
            ? property
            : throw new InvalidOperationException($"Property with id {propertyId} not found.");

    /// <summary>
    /// The lookup key joins the owner's full name and the property name, as in
    /// "Namespace.Owner.Property". The owner's full name is passed as the second argument.
    /// </summary>
    private static string GetCategory(AvaloniaProperty property) =>
        XamlAvaloniaPropertyCategories.GetCategory(property.OwnerType.FullName + "." + property.Name, property.OwnerType.FullName!);

    /// <summary>
    /// The ids of the watched properties of an object as they change; banned properties are never reported.
    /// </summary>
    private sealed class PropertyChanges(AvaloniaObject target, HashSet<AvaloniaProperty> watched) : IObservable<MemberId>
    {
        /// <summary>
        /// Each subscription attaches its own handler, and disposing the subscription detaches that
        /// handler. Notices reach the observer on whatever thread raises PropertyChanged.
        /// </summary>
        public IDisposable Subscribe(IObserver<MemberId> observer)
        {
            EventHandler<AvaloniaPropertyChangedEventArgs> handler = (_, e) =>
            {
                if (watched.Contains(e.Property) && !AvnPropertyHelper.IsPropertyBanned(e.Property))
                {
                    // GetOrCreateKey turns the changed property back into the id the tools use.
                    observer.OnNext(AvRegistry.AvaloniaProperties.GetOrCreateKey(e.Property));
                }
            };
            target.PropertyChanged += handler;
            return Disposable.Create(() => target.PropertyChanged -= handler);
        }
    }
}
