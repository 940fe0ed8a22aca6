/*
 * Holds settings under camel-case JSON keys: a resource manager base address, a node manager port,
 * application and worker service ids, a listening port and a debug flag. Ports are strings except
 * StartPort and EndPort.
 */
using System;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class ConfigurationContext
    {
        [JsonProperty("resourceManagerBaseAddress")]
        public string ResourceManagerBaseAddress { set; get; }

        [JsonProperty("localNodeManagerPort")]
        public string LocalNodeManagerPort { set; get; }

        [JsonProperty("applicationId")]
        public string ApplicationId { set; get; }

        [JsonProperty("workerServiceUuid")]
        public string WorkerServiceUuid { set; get; }

        [JsonProperty("listeningPort")]
        public string ListeningPort { set; get; }

        /// <summary>
        /// StartPort and EndPort have no JsonProperty, so Json.NET maps them by their own property
        /// names rather than camel-case keys.
        /// </summary>
        public int StartPort { set; get; }

        public int EndPort { set; get; }

        [JsonProperty("debugMode")]
        public Boolean DebugMode { set; get; }
    }
}
