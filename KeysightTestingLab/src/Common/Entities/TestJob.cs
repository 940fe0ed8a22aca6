/*
 * A queued test job with its uuid and id, its queue, the resource to start AM on, an Int64
 * priority, an application id, a debug flag and a job type.
 */
using Newtonsoft.Json;
using System;
using Keysight.TestingLab.API.Enums;



namespace Keysight.TestingLab.Common.Entities
{
    public class TestJob
    {
        [JsonProperty("uuid")]
        public String Uuid { get; set; }

        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("queue")]
        public Queue Queue { set; get; }

        /// <summary>
        /// JsonIgnore overrides the attribute above, so TestPlan is never serialized and stays null
        /// after deserialization; code that needs the plan must set it itself.
        /// </summary>
        [JsonProperty("testPlan")]
        [JsonIgnore]
        public TestPlan TestPlan { get; set; }

        [JsonProperty("resourceToStartAm")]
        public Resource ResourceToStartAm { get; set; }

        [JsonProperty("priority")]
        public Int64 Priority { get; set; }

        [JsonProperty("applicationId")]
        public String ApplicationId { set; get; }

        [JsonProperty("debugMode")]
        public Boolean DebugMode { get; set; }

        [JsonProperty("testJobType")]
        public TestJobTypeEnum TestJobType { set; get; }
    }
}
