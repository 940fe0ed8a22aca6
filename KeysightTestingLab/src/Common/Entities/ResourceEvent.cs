/*
 * A status event on a resource: id, uuid, the resource it belongs to, the status it records and a
 * free-text comment. Resource.ResourceEvents refers back to these.
 */
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class ResourceEvent
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { get; set; }

        [JsonProperty("resource")]
        public Resource Resource { get; set; }

        [JsonProperty("status")]
        public ResourceStatusEnum Status { get; set; }

        [JsonProperty("comments")]
        public String Comments { get; set; }
    }
}
