using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.Pipelining.Features;
using RENLEREN.Core.Objects.Shared.Logging;
using RENLEREN.Core.Objects.Shared.Pipelining.Features;
using RENLEREN.Core.Objects.Shared.PlaceHolders;

namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// The context of a pipeline run: its services, cancellation, request, session, features, logger and events.
    /// </summary>
    public class ObjectContext
    {
        private readonly List<EventBase> events = new List<EventBase>();

        public ObjectContext(
            IFeatureCollection features,
            IServiceProvider services,
            CancellationToken cancellationToken,
            IRequestFeature request,
            ISessionFeature session,
            IScopedLogger scopedLogger)
        {
            Guard.Argument(features, nameof(features)).Against.Null();
            Guard.Argument(services, nameof(services)).Against.Null();
            Guard.Argument(session, nameof(session)).Against.Null();
            Guard.Argument(scopedLogger, nameof(scopedLogger)).Against.Null();

            this.Features = features;
            this.Services = services;
            this.CancellationToken = cancellationToken;
            this.Request = request;
            this.Session = session;
            this.ScopedLogger = scopedLogger;
        }

        public IServiceProvider Services { get; }

        public CancellationToken CancellationToken { get; }

        public IRequestFeature Request { get; }

        public ISessionFeature Session { get; }

        public IFeatureCollection Features { get; }

        public IScopedLogger ScopedLogger { get; }

        /// <summary>
        /// Events added while no EventDispatcherFeature was set.
        /// </summary>
        public IReadOnlyList<EventBase> Events => this.events;

        /// <summary>
        /// A new collection with the system marks {{UserName}}, {{Now}} and {{Today}}.
        /// </summary>
        public PlaceHolderCollection CreateMarks()
        {
            var now = DateTime.Now;
            return new PlaceHolderCollection
            {
                PlaceHolderFactory.Parameter("UserName", this.Session.UserName, DataType.String),
                PlaceHolderFactory.Parameter("Now", now, DataType.DateTime),
                PlaceHolderFactory.Parameter("Today", now.Date, DataType.Date),
            };
        }

        /// <summary>
        /// The system marks plus the given ones; a given mark with a system name replaces it.
        /// </summary>
        public PlaceHolderCollection CreateMarks(IEnumerable<PlaceHolder> extra)
        {
            var marks = this.CreateMarks();
            if (extra != null)
                marks.AddRange(extra);
            return marks;
        }

        /// <summary>
        /// Dispatches the event at once through the EventDispatcherFeature's dispatcher, or queues it in Events when there is none.
        /// </summary>
        public void AddEvent(EventBase e)
        {
            Guard.Argument(e, nameof(e)).Against.Null();

            var dispatcher = this.Features.Get<EventDispatcherFeature>()?.Dispatcher;
            if (dispatcher != null)
                dispatcher.Dispatch(e);
            else
                this.events.Add(e);
        }
    }
}
