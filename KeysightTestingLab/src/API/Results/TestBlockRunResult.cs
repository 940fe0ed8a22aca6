/*
 * Holds the outcome of one named block within a test task, for JSON serialization with camelCase
 * keys. Its state is NotRun until a caller sets it.
 */
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API.Results
{
    public class TestBlockRunResult
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        private RunStateEnum _runState;

        public TestBlockRunResult()
        {
            // A block that is never updated therefore serializes as NotRun rather than the enum's
            // default value.
            _runState = RunStateEnum.NotRun;
        }

        [JsonProperty("runState")]
        public RunStateEnum RunState
        {
            get { return _runState; }
            set { _runState = value; }
        }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("startTime")]
        public long StartTime { get; set; }

        [JsonProperty("endTime")]
        public long EndTime { get; set; }
    }
}
