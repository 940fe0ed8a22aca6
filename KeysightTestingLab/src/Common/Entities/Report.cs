/*
 * A stored report tying an application id and a test plan name to one job-level run result, with
 * recordTime kept as an Int64. ReportTestJobRunResult points back here through its Report
 * property.
 */
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class Report
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("applicationId")]
        public String ApplicationId { get; set; }

        [JsonProperty("testPlanName")]
        public String TestPlanName { get; set; }

        [JsonProperty("reportTestJobRunResult")]
        public ReportTestJobRunResult ReportTestJobRunResult { get; set; }

        [JsonProperty("recordTime")]
        public Int64 RecordTime { set; get; }
    }
}
