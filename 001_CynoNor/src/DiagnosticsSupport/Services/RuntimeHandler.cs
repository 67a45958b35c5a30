/*
 * Answers runtime-inspection requests by looking up type, object and property ids in ClrRegistry
 * and handing property work to an ordered collection of framework property handlers. For each
 * request, the first handler that claims the id or object does the work. Type definitions are
 * built recursively, so generic arguments are described as well. Reads and writes run
 * synchronously and are wrapped in completed tasks; bitmap conversion is the only awaited step.
 * Change notifications come from a nested observable that gathers changed ids into a set and,
 * after a one-shot timer delay, emits their current values as one dictionary.
 */
using System.Buffers.Text;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using Path = System.IO.Path;

#nullable enable

namespace CynoNor.DiagnosticsSupport.Services;

internal sealed class RuntimeHandler : IRuntimeService
{
    private RuntimeObjectConverter _objectConverter;
    /// <summary>
    /// Order matters here: every lookup below scans this collection from the start and lets the
    /// first matching handler act.
    /// </summary>
    private IReadOnlyCollection<IFrameworkPropertyHandler> _frameworkHandlers;
    /// <summary>
    /// Optional; when it is null, per-property failures in GetProperties and GetPropertyValues are
    /// dropped without a log entry.
    /// </summary>
    private DiagnosticLogger? _logger;

    public RuntimeHandler(RuntimeObjectConverter objectConverter, IReadOnlyCollection<IFrameworkPropertyHandler> frameworkHandlers, DiagnosticLogger? logger)
    {
        _objectConverter = objectConverter;
        _frameworkHandlers = frameworkHandlers;
        _logger = logger;
    }
    
    /// <summary>
    /// An unknown id throws and discards everything resolved so far. ResolveType also appends
    /// generic arguments as separate entries, so the result can hold more entries than ids, and
    /// repeats when types share an argument.
    /// </summary>
    public Task<IReadOnlyCollection<TypeDefinition>> ResolveTypes(IEnumerable<TypeId> typeIds)
    {
        var results = new List<TypeDefinition>();
        
        foreach (var typeId in typeIds)
        {
            if (ClrRegistry.Type.TryGet(typeId, out var type))
            {
                ResolveType(type, results);
                continue;
            }
            
            throw new InvalidOperationException("Unknown type id.");
        }

        return Task.FromResult<IReadOnlyCollection<TypeDefinition>>(results);
    }

    /// <summary>
    /// An unknown type id gives an empty collection rather than an exception. ClrPropertyHandler is
    /// skipped unless filter.IncludeClr is set. A property whose full name is already present is
    /// left out, so the earliest handler wins a name clash. A property whose definition throws is
    /// logged and skipped while the rest continue.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070")]
    public Task<IReadOnlyCollection<PropertyDefinition>> GetProperties(PropertyFilter filter)
    {
        if (!ClrRegistry.Type.TryGet(filter.TypeId, out var root))
        {
            return Task.FromResult<IReadOnlyCollection<PropertyDefinition>>(Array.Empty<PropertyDefinition>());
        }

        var framework = new Dictionary<string, PropertyDefinition>();
        foreach (var frameworkHandler in _frameworkHandlers)
        {
            if (!filter.IncludeClr && frameworkHandler is ClrPropertyHandler)
            {
                continue;
            }
                
            var frameworkProperties = frameworkHandler.GetFrameworkProperties(root);
            foreach (var property in frameworkProperties)
            {
                try
                {
                    var definition = frameworkHandler.GetFrameworkPropertyDefinition(root, property.Id, _objectConverter);
                    if (framework.ContainsKey(property.FullName))
                    {
                        continue;
                    }

                    framework[definition.FullName] = definition;
                }
                catch (Exception exception)
                {
                    _logger?.Error(exception, $"Failed to get property definition for property {property.FullName}.");
                }
            }
        }
        
        return Task.FromResult<IReadOnlyCollection<PropertyDefinition>>(framework.Values);
    }

    /// <summary>
    /// An unknown object gives an empty dictionary, but an id that no handler claims throws. Each
    /// id goes to the first handler whose IsFrameworkProperty accepts it.
    /// </summary>
    public Task<IReadOnlyDictionary<MemberId, PropertyValue>> GetPropertyValues(RuntimeObjectId objectId, IReadOnlyCollection<MemberId> propertyIds)
    {
        if (!ClrRegistry.Object.TryGet(objectId, out var @object))
        {
            return Task.FromResult<IReadOnlyDictionary<MemberId, PropertyValue>>(new Dictionary<MemberId, PropertyValue>());
        }

        var framework = new Dictionary<MemberId, PropertyValue>();
        foreach (var propertyId in propertyIds)
        {
            var found = false;
            foreach (var frameworkHandler in _frameworkHandlers)
            {
                if (!frameworkHandler.IsFrameworkProperty(propertyId))
                {
                    continue;
                }
                
                try
                {
                    var value = frameworkHandler.GetFrameworkPropertyValue(@object, propertyId, _objectConverter);
                    
                    framework.Add(propertyId, value);
                    found = true;
                    break;
                }
                catch (Exception exception)
                {
                    // The search stops at the failing handler without setting found, so a failed
                    // read also ends in the exception below. A duplicate id takes this path too,
                    // because Add throws inside the try.
                    _logger?.Error(exception, $"Failed to get property value for property id {propertyId}.");
                    break;
                }
            }

            if (!found)
            {
                throw new InvalidOperationException("Unknown property id.");
            }
        }
        
        return Task.FromResult<IReadOnlyDictionary<MemberId, PropertyValue>>(framework);
    }

    /// <summary>
    /// Works in two passes. The raw value comes from the first claiming handler that returns
    /// non-null. Then every handler, claiming or not, is offered that value for conversion, and the
    /// first non-null stream wins. The result is null when nothing yields a value or nothing
    /// converts it.
    /// </summary>
    public async Task<Stream?> GetImageStream(RuntimeObjectId objectId, MemberId propertyId, ImageOptions options)
    {
        if (!ClrRegistry.Object.TryGet(objectId, out var @object))
        {
            throw new InvalidOperationException("Unknown object id. Object might have been garbage collected.");
        }

        object? rawBitmap = null;

        foreach (var frameworkHandler in _frameworkHandlers)
        {
            if (!frameworkHandler.IsFrameworkProperty(propertyId))
            {
                continue;
            }
                
            rawBitmap = frameworkHandler.GetFrameworkPropertyRawValue(@object, propertyId);
            if (rawBitmap != null)
            {
                break;
            }
        }
        
        if (rawBitmap != null)
        {
            foreach (var frameworkHandler in _frameworkHandlers)
            {
                var stream = await frameworkHandler.TryGetBitmapStreamAsync(rawBitmap, options);
                if (stream != null)
                {
                    return stream;
                }
            }
        }
        
        return null;
    }

    
    /// <summary>
    /// The variant and source are paired into one PropertyValue. Only the first handler that claims
    /// the id writes it, and an unclaimed id throws.
    /// </summary>
    public Task SetPropertyValue(RuntimeObjectId objectId, MemberId propertyId, ValueVariant variant, PropertyValueSource source)
    {
        if (!ClrRegistry.Object.TryGet(objectId, out var @object))
        {
            throw new InvalidOperationException("Unknown object id. Object might have been garbage collected.");
        }
        
        foreach (var frameworkHandler in _frameworkHandlers)
        {
            if (!frameworkHandler.IsFrameworkProperty(propertyId))
            {
                continue;
            }
                
            frameworkHandler.SetFrameworkPropertyValue(@object, propertyId, new PropertyValue(variant, source), _objectConverter);
            return Task.CompletedTask;
        }
        
        throw new InvalidOperationException("Unknown property id.");
    }

    /// <summary>
    /// The observable is bound to the first handler that recognises the object itself, not the
    /// property ids. SynchronizationContext.Current is captured here, so batches are later posted
    /// to the calling thread's context when it has one; otherwise they run on the timer's
    /// thread-pool thread, 100 ms after a change.
    /// </summary>
    public IObservable<IReadOnlyDictionary<MemberId, PropertyValue>> PropertyChanged(RuntimeObjectId objectId, IReadOnlyCollection<MemberId> propertyIds)
    {
        if (!ClrRegistry.Object.TryGet(objectId, out var @object))
        {
            return Observable.Empty<IReadOnlyDictionary<MemberId, PropertyValue>>();
        }

        foreach (var frameworkHandler in _frameworkHandlers)
        {
            if (!frameworkHandler.IsFrameworkObject(@object))
            {
                continue;
            }

            return new PropertyChangedObservable(objectId, propertyIds, _objectConverter, frameworkHandler, SynchronizationContext.Current, TimeSpan.FromMilliseconds(100));
        }
        
        return Observable.Empty<IReadOnlyDictionary<MemberId, PropertyValue>>();
    }

    /// <summary>
    /// Generic arguments are resolved inside the initializer, before the Add, so they land in
    /// processedTypes ahead of the type that uses them. For Dictionary&lt;string, int&gt; the list
    /// gets String, Int32, then Dictionary`2.
    /// </summary>
    internal static TypeId ResolveType(Type type, List<TypeDefinition> processedTypes)
    {
        var key = ClrRegistry.Type.GetOrCreateKey(type);
        var resolved = new TypeDefinition(key, type.Assembly.GetName().Name!, type.Namespace, type.Name)
        {
            GenericTypeArguments = type.GenericTypeArguments.Select(t => ResolveType(t, processedTypes)).ToArray()
        };
        processedTypes.Add(resolved);
        return key;
    }

    /// <summary>
    /// Batches change notifications for one object. The handler's change stream feeds this class as
    /// an IObserver of ids, and a single pending timer flushes the gathered ids as one dictionary
    /// of current values to the observers held by the base list.
    /// </summary>
    private sealed class PropertyChangedObservable : ObserversList<IReadOnlyDictionary<MemberId, PropertyValue>>, IObserver<MemberId>
    {
        private readonly RuntimeObjectId _objectId;
        private readonly IReadOnlyCollection<MemberId> _propertyIds;
        private readonly RuntimeObjectConverter _objectConverter;
        private readonly IFrameworkPropertyHandler _frameworkHandler;
        private readonly TimeSpan _refreshInterval;
        
        private readonly SynchronizationContext? _synchronizationContext;
        private readonly List<IDisposable> _subscriptions;
        /// <summary>
        /// Not readonly because SendNextBatch swaps in a fresh set; both the adds and the swap
        /// happen under _changedPropertiesGate.
        /// </summary>
        private HashSet<MemberId> _changedProperties;
        private readonly object _changedPropertiesGate = new object();
        /// <summary>
        /// Non-null only while a flush is pending; the timer callback resets it, which lets the
        /// next change start a new delay.
        /// </summary>
        private Timer? _timer;
        
        public PropertyChangedObservable(
            RuntimeObjectId objectId,
            IReadOnlyCollection<MemberId> propertyIds,
            RuntimeObjectConverter objectConverter,
            IFrameworkPropertyHandler frameworkHandler,
            SynchronizationContext? synchronizationContext,
            TimeSpan refreshInterval)
        {
            _objectId = objectId;
            _propertyIds = propertyIds;
            _objectConverter = objectConverter;
            _frameworkHandler = frameworkHandler;
            _refreshInterval = refreshInterval;
            _synchronizationContext = synchronizationContext;
            _subscriptions = new List<IDisposable>();
            _changedProperties = new HashSet<MemberId>();
        }

        /// <summary>
        /// If the object is already gone, OnCompleted is called immediately. Otherwise only the ids
        /// this handler claims are passed to its change stream, and the subscription is kept so
        /// that OnLastUnsubscribed can dispose it.
        /// </summary>
        protected override void OnFirstSubscribed()
        {
            if (!ClrRegistry.Object.TryGet(_objectId, out var @object))
            {
                OnCompleted();
                return;
            }
            
            _subscriptions.Add(_frameworkHandler.OnPropertyChanged(@object, _propertyIds.Where(_frameworkHandler.IsFrameworkProperty)).Subscribe(this));
            
            base.OnFirstSubscribed();
        }

        /// <summary>
        /// Only an id that is not already waiting calls ScheduleNextBatch, and that call does
        /// nothing while a timer is pending. Example at 100 ms: A at 0 ms starts the timer, while B
        /// at 30 ms and A again at 50 ms start nothing. Around 100 ms one batch holding A and B is
        /// sent.
        /// </summary>
        void IObserver<MemberId>.OnNext(MemberId propertyId)
        {
            lock (_changedPropertiesGate)
            {
                if (_changedProperties.Add(propertyId))
                {
                    ScheduleNextBatch(_refreshInterval);
                }
            }
        }

        /// <summary>
        /// The finally clears the list even when a Dispose throws, so a later first subscriber
        /// starts with an empty list.
        /// </summary>
        protected override void OnLastUnsubscribed()
        {
            try
            {
                foreach (var subscription in _subscriptions)
                {
                    subscription.Dispose();
                }
            }
            finally
            {
                _subscriptions.Clear();    
            }
            
            base.OnLastUnsubscribed();
        }
        
        /// <summary>
        /// The timer fires once: the due time is the interval in whole milliseconds, and
        /// Timeout.Infinite turns off repeats. The static lambda reaches the observable through the
        /// state argument.
        /// </summary>
        private void ScheduleNextBatch(TimeSpan interval)
        {
            if (_timer is null)
            {
                _timer = new Timer(static state =>
                {
                    var observable = (PropertyChangedObservable)state!;
                    // Cleared before the flush, so a change that arrives during the flush
                    // schedules a new batch.
                    observable._timer = null;

                    if (observable._synchronizationContext is { } sc)
                    {
                        sc.Post(static s => SendNextBatch(s), observable);
                    }
                    else
                    {
                        SendNextBatch(observable);
                    }
                }, this, (int) interval.TotalMilliseconds, Timeout.Infinite);
            }
        }
        
        /// <summary>
        /// Reads the current value of each given id from the handler. It returns false with an
        /// empty dictionary once the object is no longer registered, and the caller turns that into
        /// completion.
        /// </summary>
        private bool GetFrameworkPropertyValues(HashSet<MemberId> properties, out IReadOnlyDictionary<MemberId, PropertyValue> values)
        {
            if (ClrRegistry.Object.TryGet(_objectId, out var @object))
            {
                var framework = new Dictionary<MemberId, PropertyValue>();
                foreach (var propertyId in properties)
                {
                    framework.Add(propertyId, _frameworkHandler.GetFrameworkPropertyValue(@object, propertyId, _objectConverter));
                }
                values = framework;
                return true;
            }

            values = new Dictionary<MemberId, PropertyValue>();
            return false;
        }

        internal static void SendNextBatch(object? state)
        {
            var observable = (PropertyChangedObservable)state!;
            try
            {
                HashSet<MemberId> toProcess;
                lock (observable._changedPropertiesGate)
                {
                    // The set is swapped rather than cleared, so ids reported while values are
                    // being read collect in the new set for the next batch.
                    toProcess = Interlocked.Exchange(ref observable._changedProperties, new HashSet<MemberId>());
                }
                if (observable.GetFrameworkPropertyValues(toProcess, out var values))
                {
                    observable.OnNext(values);
                }
                else
                {
                    observable.OnCompleted();
                }
            }
            catch (Exception exception)
            {
                // A failed read ends the stream with OnError, then releases the handler
                // subscription just as the last unsubscribe would.
                observable.OnError(exception);
                observable.OnLastUnsubscribed();
            }
        }
    }
}
