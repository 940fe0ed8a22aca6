/*
 * One key/value pair recorded for a test task run, stored as confKey and confValue strings, with a
 * link back to that task's run result.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class ReportTestConfiguration
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("confKey")]
        public String ConfKey { get; set; }

        [JsonProperty("confValue")]
        public String ConfValue { get; set; }

        [JsonProperty("testTaskRunResult")]
        public ReportTestTaskRunResult TestTaskRunResult { get; set; }
    }
}
