/*
 * Records one task run for one configuration matrix item: its context, state, times and a list of
 * named block results. Callers add blocks through the live BlockResultList and later change them
 * by name with UpdateBlockRunResult. RunResult is not stored directly but is recomputed from the
 * blocks on every read, ranking their results and keeping the highest, with the previous value as
 * the starting point. SetNotApplicable marks the task so that every later read stays
 * NotApplicable.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Enums;
using log4net;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API.Results
{
    public class TestTaskRunResult
    {
        /// <summary>
        /// Last aggregated result, which seeds the next aggregation. The task result can therefore
        /// rise in rank but never fall, so a block updated from Error back to Passed still leaves
        /// the task at Error.
        /// </summary>
        private RunResultEnum _runResult;

        private List<TestBlockRunResult> _blockResultList = new List<TestBlockRunResult>();

        public TestTaskRunResult()
        {
            // RunResult gets no explicit start value and holds the enum's default until the blocks
            // raise it.
            this.RunState = RunStateEnum.NotRun;
        }

        [JsonProperty("selectedConfigurationMatrixItemUuid")]
        public string SelectedConfigurationMatrixItemUuid { get; set; }

        [JsonProperty("startTime")]
        public long StartTime { get; set; }

        [JsonProperty("endTime")]
        public long EndTime { get; set; }

        [JsonProperty("blockResultList")]
        public List<TestBlockRunResult> BlockResultList
        {
            get
            {
                // Returns the live list, not a copy, so blocks that callers add here are seen by
                // name lookups and by the next RunResult read.
                return _blockResultList;
            }
        }

        [JsonProperty("context")]
        public TestTaskContext Context { get; set; }

        [JsonProperty("runState")]
        public RunStateEnum RunState { get; set; }

        /// <summary>
        /// Get Block Run result by block name
        /// </summary>
        public TestBlockRunResult GetTestBlockRunResultByName(string name)
        {
            // Returns the first block whose Name equals name under an ordinal, case-sensitive
            // comparison, or null when none matches.
            return _blockResultList.Where(r => r.Name.Equals(name)).FirstOrDefault();
        }

        /// <summary>
        /// Returns false and changes nothing when no block has that name. Only the first match is
        /// updated, and its start and end times are left untouched.
        /// </summary>
        public bool UpdateBlockRunResult(string name, RunResultEnum runResult, string message, RunStateEnum runState = RunStateEnum.Finished)
        {
            var result = _blockResultList.Where(r => r.Name.Equals(name)).FirstOrDefault();

            if (result == null)
                return false;

            result.RunState = runState;

            result.RunResult = runResult;

            result.Message = message;

            return true;
        }

        [JsonProperty("runResult")]
        public RunResultEnum RunResult
        {
            get
            {
                // Reading has a side effect: the recomputed value is stored and becomes the seed
                // for the next read.
                _runResult = this.UpdateRunResult();

                return _runResult;
            }
        }

        public void SetNotApplicable()
        {
            // The mark persists because NotApplicable is the top rank and the aggregation never
            // replaces it.
            _runResult = RunResultEnum.NotApplicable;
        }

        private RunResultEnum UpdateRunResult()
        {
            // Ranks from highest to lowest are NotApplicable, Error, Failure, Warning, Passed and
            // Skipped. Example: with seed Passed and blocks Warning then Skipped, the result
            // becomes Warning, and Skipped cannot replace it. With no blocks, the seed is returned
            // unchanged.
            var newResult = _runResult;
            this._blockResultList.ForEach((r) =>
            {
                switch (r.RunResult)
                {
                    case RunResultEnum.NotApplicable:
                        newResult = RunResultEnum.NotApplicable;
                        break;
                    case RunResultEnum.Error:
                        if (newResult != RunResultEnum.NotApplicable)
                            newResult = RunResultEnum.Error;
                        break;
                    case RunResultEnum.Failure:
                        if (newResult != RunResultEnum.NotApplicable && newResult != RunResultEnum.Error)
                            newResult = RunResultEnum.Failure;
                        break;
                    case RunResultEnum.Warning:
                        if (newResult != RunResultEnum.NotApplicable && newResult != RunResultEnum.Error && newResult != RunResultEnum.Failure)
                            newResult = RunResultEnum.Warning;
                        break;
                    case RunResultEnum.Passed:
                        if (newResult != RunResultEnum.NotApplicable && newResult != RunResultEnum.Error && newResult != RunResultEnum.Failure && newResult != RunResultEnum.Warning)
                            newResult = RunResultEnum.Passed;
                        break;
                    case RunResultEnum.Skipped:
                        if (newResult != RunResultEnum.NotApplicable && newResult != RunResultEnum.Error && newResult != RunResultEnum.Failure && newResult != RunResultEnum.Warning && newResult != RunResultEnum.Passed)
                            newResult = RunResultEnum.Skipped;
                        break;
                    // An Inconclusive block leaves the running result as it is.
                    case RunResultEnum.Inconclusive:
                        break;
                }
            });

            return newResult;
        }
    }
}
