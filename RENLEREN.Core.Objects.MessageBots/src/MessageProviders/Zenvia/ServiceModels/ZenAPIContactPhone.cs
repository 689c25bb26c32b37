/*
 * Holds one contact phone with its type label and a WaId string.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactPhone
    {
        public string Phone { get; set; }

        public string Type { get; set; }

        public string WaId { get; set; }
    }
}
