/*
 * Template item of an outgoing message: a non-blank template id plus a string map of fields.
 * ZenAPIClient builds it from template bodies and from template parts of mixed bodies.
 */
using System.Collections.Generic;
using RENLEREN;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels {

    public class ZenAPITemplateContent : IZenviaContent {

        /// <summary>
        /// Leaves TemplateId null, and Fields is the empty map from the initializer.
        /// </summary>
        public ZenAPITemplateContent() {
        }

        /// <summary>
        /// Passes an empty map, so Fields is never null on this path.
        /// </summary>
        public ZenAPITemplateContent(string templateId) : this(templateId, new Dictionary<string, string>()) {
        }
       
        public ZenAPITemplateContent(string templateId, IDictionary<string, string> fields) {

            Guard.Argument(templateId, nameof(templateId)).Against.NullOrWhiteSpace();

            this.TemplateId = templateId;
            // The map is kept by reference; a null map starts empty.
            this.Fields = fields ?? new Dictionary<string, string>();
        }

        public string Type => "template";

        public string TemplateId { get; private set; }
        public IDictionary<string, string> Fields { get; private set; } = new Dictionary<string, string>();

    }

}
