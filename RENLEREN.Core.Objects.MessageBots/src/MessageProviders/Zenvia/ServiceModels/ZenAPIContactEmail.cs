/*
 * Holds one contact email address with its type label.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactEmail
    {
        public string Email { get; set; }

        public string Type { get; set; }
    }
}
