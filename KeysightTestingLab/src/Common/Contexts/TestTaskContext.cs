/*
 * Per-task state in which only CurrentStep, UsingWS, WorkerServiceUuid and Message reach JSON. The
 * extras map, the selected configuration item and the test suites are ignored and live only in
 * memory. extras exposes a single dictionary created with the object, so callers change it in
 * place rather than replacing it.
 */
using Keysight.TestingLab.Common.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Contexts
{
    public class TestTaskContext
    {
        [JsonProperty("currentStep")]
        public string CurrentStep { get; set; }
        [JsonProperty("usingWS")]
        public bool UsingWS { get; set; }
        [JsonProperty("workerServiceUuid")]
        public string WorkerServiceUuid { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonIgnore]
        private Dictionary<string, object> _extras = new Dictionary<string, object>();

        [JsonIgnore]
        public Dictionary<string, object> extras { get { return _extras; } }

        [JsonIgnore]
        public SelectedConfigurationMatrixItem SelectedConfigurationMatrixItem { get; set; }
        [JsonIgnore]
        public List<TestSuite> TestSuites { get; set; }
    }
}
