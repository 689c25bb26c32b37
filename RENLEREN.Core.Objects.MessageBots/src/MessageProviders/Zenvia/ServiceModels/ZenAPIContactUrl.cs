/*
 * Holds one contact web address with its type label.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactUrl
    {
        public string Url { get; set; }

        public string Type { get; set; }
    }
}
