/*
 * Describes an application: numeric id, uuid, name, description, a git URL, the command held in
 * applicationMasterCmd, and the worker services that belong to it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Entities
{
    public class Application
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("gitUrl")]
        public String GitUrl { set; get; }

        [JsonProperty("applicationMasterCmd")]
        public String ApplicationMasterCmd { set; get; }

        /// <summary>
        /// WorkerService links back through its Application property, so a graph that fills both
        /// sides forms a loop that Json.NET's default settings refuse to serialize.
        /// </summary>
        [JsonProperty("workerServiceList")]
        public List<WorkerService> WorkerServiceList { get; set; }
    }
}
