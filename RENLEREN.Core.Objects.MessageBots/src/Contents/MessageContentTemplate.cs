/*
 * Message content naming a template by id together with the field values that fill it, tagged
 * "template"; ToString shows only the id.
 */
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Contents
{
    public class MessageContentTemplate : IMessageContent
    {
        public const string MimeType = "application/vnd.renleren.messages.contents.template+json";

        protected MessageContentTemplate()
        {
        }

        /// <summary>
        /// Supplies an empty dictionary, so Fields is not null when no fields are given.
        /// </summary>
        public MessageContentTemplate(string templateId) :
            this(templateId, new Dictionary<string, string>())
        {
        }

        public MessageContentTemplate(string templateId, IDictionary<string, string> templateFields)
        {
            this.TemplateId = templateId;
            // Stores the caller's dictionary itself, so later edits to it show through Fields.
            this.Fields = templateFields;
        }

        public string Type => "template";
        public string TemplateId { get; private set; }
        public IDictionary<string, string> Fields { get; private set; }

        public override string ToString()
        {
            return TemplateId;
        }
    }
}
