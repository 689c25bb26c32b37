/*
 * Error body of a failed API call. The clients join Details into one text and fall back to the
 * HTTP status when Code or Message is missing.
 */
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    public class ZenAPIError {

        public string Code { get; private set; }
        public string Message { get; private set; }
        public IList<ZenAPIErrorDetail> Details { get; private set; }

    }

    public class ZenAPIErrorDetail {

        public string Code { get; private set; }
        public string Path { get; private set; }
        public string Message { get; private set; }

    }

}
