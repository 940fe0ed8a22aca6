/*
 * A worker service of an application, with id, name, uuid and the command string held in
 * workerServiceCmd, plus a reference back to its Application.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class WorkerService
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("workerServiceCmd")]
        public String WorkerServiceCmd { set; get; }

        [JsonProperty("application")]
        public Application Application { set; get; }
    }
}
