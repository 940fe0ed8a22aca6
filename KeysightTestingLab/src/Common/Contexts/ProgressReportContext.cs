/*
 * Progress report with camel-case JSON names; WorkerServiceRunner fills every field but RunResult,
 * which keeps its default.
 */
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class ProgressReportContext
    {
        [JsonProperty("percentage")]
        public string Percentage { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("runningStatus")]
        public RunningStatusEnum RunningStatus { get; set; }
        [JsonProperty("runResult")]
        public RunResultEnum RunResult { get; set; }
        [JsonProperty("log")]
        public string Log { get; set; }
    }
}
