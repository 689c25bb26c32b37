using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// The status carried by a status notification, with its causes when it failed.
    /// </summary>
    public class ZenAPIMessageStatusServiceModel
    {
        public string Code { get; set; }

        public DateTime Timestamp { get; set; }

        public string Description { get; set; }

        public IEnumerable<ZenAPIStatusCausesServiceModel> Causes { get; set; }
    }
}
