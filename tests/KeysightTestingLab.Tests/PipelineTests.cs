/*
 * Checks the in-process pipeline and its result types with xUnit. Run builds a test plan whose
 * matrix items are selected or not by its flags and registers it in the shared
 * TestingLabServiceContext. It then lets the test append steps, completes and starts the pipeline
 * on one job, and waits for it, so each pipeline test only supplies steps and reads the job's run
 * result. The other tests drive TestTaskRunResult, ProgressReporter and AppOptions directly,
 * pinning how a task's result is ranked, how a percentage is computed and which command-line flags
 * are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Keysight.TestingLab.API;
using Keysight.TestingLab.API.Pipeline;
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using Xunit;

namespace Keysight.TestingLab.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// Runs the plan's items through the steps, as an application master builds and starts its
        /// pipeline.
        /// </summary>
        private static TestJobRunResult Run(Func<ITestingLabPipeline, ITestingLabPipeline> appendSteps, params bool[] selected)
        {
            // Item i gets the uuid "item-" + i, so Run(..., true, false, true) makes item-0 and
            // item-2 selected and item-1 not.
            var plan = new TestPlan
            {
                TestSuites = new List<TestSuite>(),
                SelectedConfigurationMatrixItems = selected.Select((isSelected, i) => new SelectedConfigurationMatrixItem { Uuid = "item-" + i, IsSelected = isSelected }).ToList(),
            };
            // The plan goes into the same static instance that the pipeline is built from; every
            // test in the process shares that instance.
            TestingLabServiceContext.Instance.AddService(plan);
            ITestingLabPipeline pipeline = appendSteps(new TestingLabPipeline(TestingLabServiceContext.Instance)).Complete();
            pipeline.Start(new TestJob { Uuid = "job-1", TestPlan = plan });
            // Wait returns false if the pipeline has not finished within 30 seconds, which fails
            // the test instead of hanging it.
            Assert.True(pipeline.WaitAsync().Wait(30000));
            return pipeline.RunResult;
        }

        [Fact]
        public void SyncAndAsyncStepsRunForEachSelectedItemAndUnselectedOnesAreNotApplicable()
        {
            TestJobRunResult result = Run(pipeline => pipeline
                .AppendStep("Sync", context => RunResultEnum.Passed)
                .AppendStep("Async", async context =>
                {
                    await Task.Yield();
                    context.Message = "done";
                    return RunResultEnum.Warning;
                }), true, false, true);

            // TestSteps lists the step names in the order they were appended.
            Assert.Equal(new[] { "Sync", "Async" }, result.TestSteps);
            Dictionary<string, TestTaskRunResult> tasks = result.TaskRunResultList.ToDictionary(t => t.SelectedConfigurationMatrixItemUuid);
            Assert.Equal(new[] { "item-0", "item-1", "item-2" }, tasks.Keys.OrderBy(u => u));
            // item-1 was not selected: it still gets a task and blocks, but none of its blocks
            // run.
            Assert.Equal(RunResultEnum.NotApplicable, tasks["item-1"].RunResult);
            Assert.All(tasks["item-1"].BlockResultList, block => Assert.Equal(RunStateEnum.NotRun, block.RunState));
            Assert.All(new[] { tasks["item-0"], tasks["item-2"] }, task =>
            {
                Assert.Equal(RunStateEnum.Finished, task.RunState);
                // The task's result is the worst of its blocks' results, so Passed then Warning
                // gives Warning; the message the async step set on its context lands on that
                // step's own block.
                Assert.Equal(RunResultEnum.Warning, task.RunResult);
                Assert.Equal(new[] { RunResultEnum.Passed, RunResultEnum.Warning }, task.BlockResultList.Select(b => b.RunResult).ToArray());
                Assert.Equal("done", task.BlockResultList[1].Message);
            });
        }

        [Fact]
        public void AStepThatThrowsGivesErrorAndSkipsTheLaterSteps()
        {
            TestJobRunResult result = Run(pipeline => pipeline
                .AppendStep("Throws", (Func<TestTaskContext, RunResultEnum>)(context =>
                {
                    context.Message = "broken";
                    throw new InvalidOperationException();
                }))
                .AppendStep("Later", context => RunResultEnum.Passed), true);

            TestTaskRunResult task = result.TaskRunResultList.Single();
            Assert.Equal(RunResultEnum.Error, task.RunResult);
            TestBlockRunResult thrown = task.GetTestBlockRunResultByName("Throws"), later = task.GetTestBlockRunResultByName("Later");
            Assert.Equal(RunResultEnum.Error, thrown.RunResult);
            Assert.Equal("broken", thrown.Message);
            Assert.Equal(RunStateEnum.NotRun, later.RunState);
            // A StartTime of 0 shows that the step after the throwing one was never started, not
            // merely given a result.
            Assert.Equal(0, later.StartTime);
        }

        [Fact]
        public void TaskResultTakesTheWorstBlockResultAndKeepsIt()
        {
            var task = new TestTaskRunResult();
            foreach (string name in new[] { "a", "b", "c" })
                task.BlockResultList.Add(new TestBlockRunResult { Name = name });

            // Ranking traced: Skipped, Warning, Inconclusive give Warning, so Warning ranks worse
            // than both; Failure then raises it, a later Passed on the same block does not lower
            // it, and Error ranks worse than Failure.
            task.UpdateBlockRunResult("a", RunResultEnum.Skipped, "");
            task.UpdateBlockRunResult("b", RunResultEnum.Warning, "");
            task.UpdateBlockRunResult("c", RunResultEnum.Inconclusive, "");
            Assert.Equal(RunResultEnum.Warning, task.RunResult);
            task.UpdateBlockRunResult("c", RunResultEnum.Failure, "");
            Assert.Equal(RunResultEnum.Failure, task.RunResult);
            task.UpdateBlockRunResult("c", RunResultEnum.Passed, "");
            Assert.Equal(RunResultEnum.Failure, task.RunResult);
            task.UpdateBlockRunResult("a", RunResultEnum.Error, "");
            Assert.Equal(RunResultEnum.Error, task.RunResult);
            // SetNotApplicable overrides whatever rank was reached, and an unknown block name is
            // refused with false rather than added.
            task.SetNotApplicable();
            Assert.Equal(RunResultEnum.NotApplicable, task.RunResult);
            Assert.False(task.UpdateBlockRunResult("missing", RunResultEnum.Passed, ""));
        }

        [Fact]
        public void ProgressReporterGivesThePercentageOfItsRange()
        {
            var reporter = new ProgressReporter();
            // With the defaults, 45 gives 45%; after max becomes 200 the share is 45 / 200 = 22.5,
            // shown as 23%, so the default range is 0 to 100.
            reporter.UpdateProgress(45);
            Assert.Equal("45%", reporter.GetPercentage());
            reporter.SetMax(200);
            Assert.Equal("23%", reporter.GetPercentage());
            // Min is set before max, and progress moves to the new min, so (10 - 10) / (110 - 10)
            // gives 0%.
            reporter.SetMin(10);
            reporter.SetMax(110);
            reporter.UpdateProgress(10);
            Assert.Equal("0%", reporter.GetPercentage());
            // A range of zero width, min 0 and max 0, throws DivideByZeroException instead of
            // giving a percentage.
            reporter.SetMin(0);
            reporter.SetMax(0);
            Assert.Throws<DivideByZeroException>(() => reporter.GetPercentage());
        }

        [Fact]
        public void AppOptionsReadTheFlagsAfterTheProgramPath()
        {
            // The first element stands where the program path would be and is passed over, so
            // "-debug" there leaves DebugMode false; the mixed-case -NMPort is still read as the
            // node manager port.
            ConfigurationContext configuration = AppOptions.Parse(new[] { "-debug", "-NMPort", "8090", "-applicationId", "app-1", "-workerServiceUuid", "ws-1" });

            Assert.Equal("8090", configuration.LocalNodeManagerPort);
            Assert.Equal("app-1", configuration.ApplicationId);
            Assert.Equal("ws-1", configuration.WorkerServiceUuid);
            Assert.False(configuration.DebugMode);
        }
    }
}
