/*
 * Carries an id, an application id, a worker service id and a nested WSRunResult under camel-case
 * JSON names such as "uuidOfWorkerService".
 */
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Contexts
{
    public class StartWSResponseContext
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }
        [JsonProperty("runResult")]
        public WSRunResult RunResult { get; set; }

        [JsonProperty("uuidOfWorkerService")]
        public string UuidOfWorkerService { get; set; }
        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }
    }
}
