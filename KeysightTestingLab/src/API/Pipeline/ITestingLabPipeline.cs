/*
 * Contract for a pipeline built by chaining AppendStep calls, each taking a synchronous or
 * task-returning step function. Complete closes the chain. Start feeds a job's items in, WaitAsync
 * waits for them to finish, and Finished stamps the job's end time.
 */
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.API.Results;

namespace Keysight.TestingLab.API.Pipeline
{
    public interface ITestingLabPipeline
    {
        List<string> GetSteps();
        ITestingLabPipeline AppendStep(string name, Func<TestTaskContext, RunResultEnum> func);
        ITestingLabPipeline AppendStep(string name, Func<TestTaskContext, Task<RunResultEnum>> func);
        void Start(TestJob testJob);
        void Finished();
        TestJobRunResult RunResult { get; }

        void Cancel();
        Task WaitAsync();
        /// <summary>
        /// Returns the same pipeline, so a chain of AppendStep calls can end with this call.
        /// </summary>
        ITestingLabPipeline Complete();
    }
}
