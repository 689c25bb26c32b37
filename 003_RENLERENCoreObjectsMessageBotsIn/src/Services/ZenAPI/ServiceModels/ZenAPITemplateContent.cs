using System.Collections.Generic;
using RENLEREN;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    public class ZenAPITemplateContent : IZenAPIContent {

        /// <summary>
        /// Starts with an empty field map so Fields is not null.
        /// </summary>
        public ZenAPITemplateContent(string templateId) : this(templateId, new Dictionary<string, string>()) {
        }
       
        public ZenAPITemplateContent(string templateId, IDictionary<string, string> fields) {

            Guard.Argument(templateId, nameof(templateId)).Against.NullOrWhiteSpace();

            this.TemplateId = templateId;
            // The map is kept by reference and may be null.
            this.Fields = fields;
        }

        public string Type => "template";

        public string TemplateId { get; }
        public IDictionary<string, string> Fields { get; }

    }

}
