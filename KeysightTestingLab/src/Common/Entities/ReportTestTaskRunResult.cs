/*
 * The result of one test task: run state and result, timing, the configuration pairs it ran with
 * and its block results, linked up to the job result.
 */
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Entities
{
    public class ReportTestTaskRunResult
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { get; set; }

        /// <summary>
        /// The C# name ReportTestConfigurations maps to the JSON key testConfigurations, and
        /// ReportBlockRunResultList maps to blockRunResultList; renaming a property leaves the wire
        /// format alone, while editing the attribute string changes it.
        /// </summary>
        [JsonProperty("testConfigurations")]
        public List<ReportTestConfiguration> ReportTestConfigurations { set; get; }

        [JsonProperty("runState")]
        public RunStateEnum RunState { get; set; }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult { get; set; }

        [JsonProperty("blockRunResultList")]
        public List<ReportTestBlockRunResult> ReportBlockRunResultList { get; set; }

        [JsonProperty("testJobRunResult")]
        public ReportTestJobRunResult TestJobRunResult { get; set; }

        [JsonProperty("startTime")]
        public Int64 StartTime { set; get; }

        [JsonProperty("endTime")]
        public Int64 EndTime { set; get; }
    }
}
