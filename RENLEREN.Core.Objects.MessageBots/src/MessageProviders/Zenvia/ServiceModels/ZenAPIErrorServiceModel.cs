/*
 * Holds an error response with code, message and details. The setters are private, so outside code
 * can't assign them directly.
 */
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIErrorServiceModel
    {
        public string Code { get; private set; }

        public string Message { get; private set; }

        public IList<ZenAPIErrorDetailServiceModel> Details { get; private set; }
    }
}
