/*
 * Routes each domain event to handlers whose event type matches its runtime type exactly. On
 * construction, each distinct assembly is scanned once per process for concrete EventProfiler
 * subclasses. Their handler types are paired with the TEvent of their EventHandler<TEvent> base,
 * and the pairs are cached in a static map. Dispatch creates every matching handler through
 * ActivatorUtilities from the dispatcher's provider and calls it synchronously, in registration
 * order.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects;

namespace RENLEREN.Core.BuildingBlocks.Domain.Events
{
    /// <summary>
    /// Dispatches events to the handlers registered by the EventProfiler subclasses of the given
    /// assemblies; a new handler is created through the service provider for each event.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        // An assembly's profilers are read once, however many dispatchers (one a scope) use them.
        private static readonly ConcurrentDictionary<Assembly, (Type EventType, Type HandlerType)[]> handlersByAssembly
            = new ConcurrentDictionary<Assembly, (Type, Type)[]>();

        private readonly IServiceProvider serviceProvider;
        private readonly List<(Type EventType, Type HandlerType)> handlers;

        public EventDispatcher(IServiceProvider serviceProvider, IEnumerable<Assembly> assemblies)
        {
            Guard.Argument(serviceProvider, nameof(serviceProvider)).Against.Null();
            Guard.Argument(assemblies, nameof(assemblies)).Against.Null();

            this.serviceProvider = serviceProvider;
            // Distinct stops an assembly given twice from doubling its handlers. A handler type
            // listed by two profilers still appears twice, because AddHandler only removes
            // duplicates within one profiler.
            this.handlers = assemblies.Distinct().SelectMany(a => handlersByAssembly.GetOrAdd(a, FindHandlers)).ToList();
        }

        private static (Type, Type)[] FindHandlers(Assembly assembly)
        {
            var found = new List<(Type, Type)>();

            foreach (Type profilerType in assembly.GetTypes())
            {
                // Skips abstract and open generic types, which cannot be instantiated;
                // EventProfiler itself is skipped as abstract.
                if (profilerType.IsAbstract || profilerType.ContainsGenericParameters || !typeof(EventProfiler).IsAssignableFrom(profilerType))
                    continue;

                // nonPublic allows private or internal parameterless constructors. A profiler
                // without one makes Activator throw during the scan.
                var profiler = (EventProfiler)Activator.CreateInstance(profilerType, nonPublic: true);

                foreach (Type handlerType in profiler.HandlerTypes)
                    found.Add((GetEventType(handlerType), handlerType));
            }

            return found.ToArray();
        }

        public EventDispatcher(IServiceProvider serviceProvider, params Assembly[] assemblies)
            : this(serviceProvider, (IEnumerable<Assembly>)assemblies)
        {
        }

        public void Dispatch(EventBase e)
        {
            Guard.Argument(e, nameof(e)).Against.Null();

            Type eventType = e.GetType();

            foreach (var (handledType, handlerType) in handlers)
            {
                // An exact type match: a handler for a base event type does not receive derived
                // events.
                if (handledType != eventType)
                    continue;

                // Handlers are not registered in the container themselves. Their constructor
                // parameters are filled from the provider, and a new instance is made for every
                // event.
                var handler = (IEventHandler)ActivatorUtilities.CreateInstance(serviceProvider, handlerType);
                // Handlers run one after another; an exception stops the remaining handlers for
                // this event.
                handler.Handle(e);
            }
        }

        /// <summary>
        /// The TEvent of the EventHandler&lt;TEvent&gt; the handler type derives from.
        /// </summary>
        private static Type GetEventType(Type handlerType)
        {
            // Walks up the base types, so for A deriving from B, and B from EventHandler<X>, the
            // event type found for A is X.
            for (Type type = handlerType; type is not null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(global::RENLEREN.Core.Objects.EventHandler<>))
                    return type.GetGenericArguments()[0];
            }

            // Thrown during the scan, so any dispatcher built over an assembly containing such a
            // registration fails when it is constructed.
            throw new InvalidOperationException($"Event handler {handlerType.FullName} does not derive from EventHandler<TEvent>.");
        }
    }
}
