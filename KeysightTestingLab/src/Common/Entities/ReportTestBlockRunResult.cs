/*
 * The result of one block within a test task run: its name, run state, run result, a message, and
 * start and end times stored as Int64.
 */
using System;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using Keysight.TestingLab.API.Results;

namespace Keysight.TestingLab.Common.Entities
{
    public class ReportTestBlockRunResult
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        /// <summary>
        /// Refers up to the owning task result, whose ReportBlockRunResultList holds blocks of this
        /// type, so filling both links creates a loop that Json.NET's default settings reject.
        /// </summary>
        [JsonProperty("testTaskRunResult")]
        public ReportTestTaskRunResult TestTaskRunResult { get; set; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("runState")]
        public RunStateEnum RunState { set; get; }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult { set; get; }

        [JsonProperty("message")]
        public String Message { set; get; }

        [JsonProperty("startTime")]
        public Int64 StartTime { set; get; }

        [JsonProperty("endTime")]
        public Int64 EndTime { set; get; }
    }
}
