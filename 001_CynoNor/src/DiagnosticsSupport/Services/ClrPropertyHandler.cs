/*
 * Exposes the ordinary CLR properties of any object to the diagnostics protocol through
 * reflection, resolving each MemberId back to a PropertyInfo through ClrRegistry.Member.
 * GetFrameworkProperties obtains the keys with GetOrCreateKey, and the definition, value and set
 * methods later look those same keys up. When a key doesn't resolve to a property, the definition
 * and value methods throw, while the set method does nothing. Change notifications come from
 * INotifyPropertyChanged through a small observable whose subscriptions attach a handler when
 * created and detach it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport.Services;

[UnconditionalSuppressMessage("Trimming", "IL2072", Justification = "Best-effort support for trimming.")]
[UnconditionalSuppressMessage("Trimming", "IL2070", Justification = "Best-effort support for trimming.")]
internal sealed class ClrPropertyHandler : IFrameworkPropertyHandler
{
    /// <summary>
    /// Any object is accepted, so this handler treats every instance as having reflectable
    /// properties.
    /// </summary>
    public bool IsFrameworkObject(object obj) => true;

    public bool IsFrameworkProperty(MemberId propertyId)
    {
        // True only when the id is known to the registry and maps to a PropertyInfo, so ids for
        // fields, methods or other member kinds return false.
        return ClrRegistry.Member.TryGet(propertyId, out var member) && member is PropertyInfo;
    }
    
    public IEnumerable<PropertyReference> GetFrameworkProperties(Type type)
    {
        // Indexers are excluded because they need index arguments, and the GetValue and SetValue
        // calls in this class never supply any.
        return type.GetProperties()
            .Where(p => p.GetIndexParameters().Length == 0)
            .Select(p => new PropertyReference(ClrRegistry.Member.GetOrCreateKey(p), p.Name)
            {
                DeclaringType = ClrRegistry.AsTypeReference(p.DeclaringType),
                PropertyType = ClrRegistry.AsTypeReference(p.PropertyType)
            });
    }

    public PropertyDefinition GetFrameworkPropertyDefinition(Type type, MemberId propertyId,
        RuntimeObjectConverter objectConverter)
    {
        if (ClrRegistry.Member.TryGet(propertyId, out var member) && member is PropertyInfo p)
        {
            // Properties declared on an interface get a qualified display name, so Bar on IFoo
            // shows as IFoo.Bar.
            bool isInterface = p.DeclaringType?.IsInterface == true;
            var detectedEditorInfo = objectConverter.GetEditorInfo(p.PropertyType);

            // The default value comes only from a DefaultValueAttribute, converted to the property
            // type, and stays default without one. A property is browsable unless it is marked
            // [Browsable(false)].
            return new PropertyDefinition(propertyId, p.Name)
            {
                IsAttached = false,
                DisplayName = isInterface ? $"{p.DeclaringType!.Name}.{p.Name}" : p.Name,
                PropertyType = ClrRegistry.AsTypeReference(p.PropertyType),
                DeclaringType = ClrRegistry.AsTypeReference(p.DeclaringType),
                IsReadOnly = p.SetMethod == null,
                EditorInfo = detectedEditorInfo,
                DefaultValue = p.GetCustomAttribute<DefaultValueAttribute>() is { } defaultValueAttribute
                    ? objectConverter.AsRuntimeVariant(defaultValueAttribute.Value, p.PropertyType) : default,
                IsBrowsable = p.GetCustomAttribute<BrowsableAttribute>()?.Browsable ?? true
            };
        }

        throw new InvalidOperationException($"Property with id {propertyId} not found.");
    }

    public PropertyValue GetFrameworkPropertyValue(object obj, MemberId propertyId,
        RuntimeObjectConverter objectConverter)
    {
        if (ClrRegistry.Member.TryGet(propertyId, out var member) && member is PropertyInfo p)
        {
            var val = p.GetValue(obj);
            // The value is converted for the protocol and always reported as a local value,
            // because plain CLR properties have no other value source to tell apart.
            return new PropertyValue(objectConverter.AsRuntimeVariant(val, p.PropertyType), PropertyValueSource.Local);
        }

        throw new InvalidOperationException($"Property with id {propertyId} not found.");
    }

    public object? GetFrameworkPropertyRawValue(object obj, MemberId propertyId)
    {
        if (ClrRegistry.Member.TryGet(propertyId, out var member) && member is PropertyInfo p)
            return p.GetValue(obj);

        throw new InvalidOperationException($"Property with id {propertyId} not found.");
    }

    public void SetFrameworkPropertyValue(object obj, MemberId propertyId, PropertyValue value,
        RuntimeObjectConverter objectConverter)
    {
        // Unlike the getters, an unknown id is ignored here. The incoming variant is converted to
        // the property's own type before reflection assigns it.
        if (ClrRegistry.Member.TryGet(propertyId, out var member) && member is PropertyInfo p)
            p.SetValue(obj, objectConverter.AsObjectValue(value.Variant, p.PropertyType));
    }
    
    public IObservable<MemberId> OnPropertyChanged(object obj, IEnumerable<MemberId> properties)
    {
        if (obj is INotifyPropertyChanged inpc)
            return new NotifyPropertyChangedObservable(inpc, properties);

        // Objects without INotifyPropertyChanged give an empty stream, so their observers are
        // never notified.
        return Observable.Empty<MemberId>();
    }

    private class NotifyPropertyChangedObservable : IObservable<MemberId>
    {
        private INotifyPropertyChanged _obj;
        private IEnumerable<MemberId> _properties;

        public NotifyPropertyChangedObservable(INotifyPropertyChanged obj, IEnumerable<MemberId> properties)
        {
            _obj = obj;
            _properties = properties;
        }
        
        /// <summary>
        /// Each Subscribe call builds its own Subscription with its own handler, so several
        /// observers can attach and detach independently.
        /// </summary>
        public IDisposable Subscribe(IObserver<MemberId> observer) => new Subscription(_obj, _properties, observer);
        
        private class Subscription : IDisposable
        {
            private readonly INotifyPropertyChanged _obj;
            private readonly IEnumerable<MemberId> _properties;
            private readonly IObserver<MemberId> _observer;
            public Subscription(INotifyPropertyChanged obj, IEnumerable<MemberId> properties, IObserver<MemberId> observer)
            {
                obj.PropertyChanged += OnPropertyChanged;
                _obj = obj;
                _properties = properties;
                _observer = observer;
            }

            public void Dispose()
            {
                // Detaching here removes the object's reference to this handler and stops further
                // notifications to the observer.
                _obj.PropertyChanged -= OnPropertyChanged;
            }

            private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                foreach (var p in _properties)
                {
                    if (ClrRegistry.Member.TryGet(p, out var member) 
                        && member is PropertyInfo property 
                        && (property.Name == e.PropertyName || e.PropertyName == null))
                    {
                        _observer.OnNext(p);
                    }
                }
            }
        }
    }

    public Task<Stream?> TryGetBitmapStreamAsync(object bitmapObj, ImageOptions options)
    {
        // Bitmap previews aren't supported, so this always completes with null.
        return Task.FromResult<Stream?>(null);
    }
}
