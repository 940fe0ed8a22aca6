/*
 * Collects the per-configuration task results of one test job for JSON serialization, together
 * with the job's step names, uuid, state, result and start and end times. Task results are added
 * one at a time through AddTestTaskRunResult and read back as a list.
 */
using Keysight.TestingLab.Common.Enums;
using log4net;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.TestingLab.API.Results
{
    public class TestJobRunResult
    {
        [JsonProperty("testSteps")]
        public List<string> TestSteps { get; set; }
        
        [JsonProperty("testJobUuid")]
        public string TestJobUuid
        {
            get; set;
        }

        /// <summary>
        /// Concurrent so that results can be added while the list is being read.
        /// </summary>
        private ConcurrentDictionary<string, TestTaskRunResult> _taskRunResultDict = new ConcurrentDictionary<string, TestTaskRunResult>();

        [JsonProperty("taskRunResultList")]
        public List<TestTaskRunResult> TaskRunResultList
        {
            get
            {
                // Builds a new list from a snapshot of the values on each read, so changes to it
                // are not written back, and its order need not match the order of insertion.
                return _taskRunResultDict.Values.ToList();
            }            
        }

        public void AddTestTaskRunResult(TestTaskRunResult testTaskRunResult)
        {
            // Keyed by SelectedConfigurationMatrixItemUuid, so a second result for the same item
            // replaces the first one, and a null key throws ArgumentNullException.
            _taskRunResultDict[testTaskRunResult.SelectedConfigurationMatrixItemUuid] = testTaskRunResult;
        }

        [JsonProperty("runState")]
        public RunStateEnum RunState { get; set; }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult { get; set; }

        [JsonProperty("startTime")]
        public long StartTime { get; set; }

        [JsonProperty("endTime")]
        public long EndTime { get; set; }
    }
}
