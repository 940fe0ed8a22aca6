/*
 * Records a node manager's id, uuid, owning resource, host name, instance id, port and attached
 * flag.
 */
using System;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Entities
{
    public class NodeManager
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("resource")]
        public Resource Resource { set; get; }

        [JsonProperty("hostName")]
        public String HostName { set; get; }

        /// <summary>
        /// The JSON key here is "InstanceId" with a capital I, unlike the camel-case keys around
        /// it; output uses this exact spelling.
        /// </summary>
        [JsonProperty("InstanceId")]
        public String InstanceId { set; get; }

        [JsonProperty("port")]
        public Int32 Port { set; get; }

        [JsonProperty("isAttached")]
        public bool IsAttached { set; get; }
    }
}
