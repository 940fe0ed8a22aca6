/*
 * The job-level result in a report: overall run state and result, start and end times, and the
 * task results beneath it.
 */
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Entities
{
    public class ReportTestJobRunResult
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        /// <summary>
        /// Report.ReportTestJobRunResult points back here, and each task result's TestJobRunResult
        /// does too, so both links form loops when every side is filled.
        /// </summary>
        [JsonProperty("report")]
        public Report Report { set; get; }

        [JsonProperty("testTaskRunResults")]
        public List<ReportTestTaskRunResult> TestTaskRunResults { set; get; }

        [JsonProperty("runState")]
        public RunStateEnum RunState { set; get; }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult { set; get; }

        [JsonProperty("startTime")]
        public Int64 StartTime { set; get; }

        [JsonProperty("endTime")]
        public Int64 EndTime { set; get; }
    }
}
