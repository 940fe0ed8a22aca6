/*
 * Worker run outcome serialized as runResult, message and exitCode. A new instance starts as Error
 * with exit code -1, so it reads as a failure until its fields are set.
 */
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class WSRunResult
    {
        public WSRunResult()
        {
            RunResult = RunResultEnum.Error;
            ExitCode = -1;
        }
        [JsonProperty("runResult")]
        public RunResultEnum RunResult { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("exitCode")]
        public int ExitCode { get; set; }
    }
}
