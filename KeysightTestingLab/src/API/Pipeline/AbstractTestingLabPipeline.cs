/*
 * Each matrix item becomes one TestTaskRunResult. The head adds it to the shared TestJobRunResult,
 * and every later block changes that same object in place rather than making copies. The blocks
 * list stores the block names in link order: the head first, the tail last once Complete has run.
 * Slicing off both ends yields the step names used for the per-step results and for TestSteps. The
 * test plan is looked up from the service context for every item.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.API.Services.Events;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using log4net;
using System.Reflection;

namespace Keysight.TestingLab.API.Pipeline
{
    /// <summary>
    /// Runs every configuration matrix item through a chain of named steps, built as TPL
    /// Dataflow blocks: a head, one buffer and transform per step, then a tail. The steps run for
    /// the selected items; an unselected one is reported not applicable. Build it with
    /// AppendStep, then Complete, then Start, then WaitAsync.
    /// </summary>
    public abstract class AbstractTestingLabPipeline : ITestingLabPipeline
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The head resolves the TestPlan through this for each item and throws if it is null.
        /// </summary>
        private TestingLabServiceContext service;
        /// <summary>
        /// Holds the ToString names of the blocks, which come from their NameFormat. For example,
        /// [Head, A, B, Tail] has Count 4, and Skip(1).Take(2) gives [A, B].
        /// </summary>
        private List<string> blocks = new List<string>();
        /// <summary>
        /// One result object per pipeline, filled by the head and read through RunResult.
        /// </summary>
        private TestJobRunResult testJobRunResult = new TestJobRunResult();
        private TransformBlock<SelectedConfigurationMatrixItem, TestTaskRunResult> headblock;
        private ActionBlock<TestTaskRunResult> tailblock;
        /// <summary>
        /// The last appended step. It stays null until the first AppendStep, so Complete needs at
        /// least one step before it can link the tail.
        /// </summary>
        private TransformBlock<TestTaskRunResult, TestTaskRunResult> currentBlock;

        public TestJobRunResult RunResult => testJobRunResult;

        #region Life Cycle Methods

        /// <summary>
        /// To initiate the data flow
        /// </summary>
        /// <param name="context">Use to get the service instance.</param>
        public AbstractTestingLabPipeline(TestingLabServiceContext context)
        {
            service = context;
            // A MaxDegreeOfParallelism and BoundedCapacity of -1 mean unbounded, so the head
            // processes items concurrently and accepts every posted item.
            headblock = new TransformBlock<SelectedConfigurationMatrixItem, TestTaskRunResult>(
                selectedConfigurationMatrixItem =>
                {
                    //load test plan information to test task
                    TestTaskRunResult testTaskRunResult = new TestTaskRunResult();
                    testTaskRunResult.StartTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    testTaskRunResult.RunState = RunStateEnum.NotRun;
                    TestTaskContext context = new TestTaskContext();
                    testTaskRunResult.Context = context;
                    //init the head of dataflow
                    if (service != null)
                    {
                        // The plan is fetched again for every item, and its test suites are shared
                        // into each task context.
                        TestPlan testPlan = service.GetService<TestPlan>();
                        context.SelectedConfigurationMatrixItem = selectedConfigurationMatrixItem;
                        context.TestSuites = testPlan.TestSuites;
                        testTaskRunResult.SelectedConfigurationMatrixItemUuid = selectedConfigurationMatrixItem.Uuid;//It is important
                        // Creates one block result for each step ahead of time, so that
                        // GetTestBlockRunResultByName in the steps finds it. Items flow only after
                        // Start, so this relies on Complete having already added the tail name.
                        foreach (var item in blocks.Skip(1).Take(blocks.Count - 2))
                        {
                            TestBlockRunResult tbr = new TestBlockRunResult();
                            tbr.Name = item;
                            testTaskRunResult.BlockResultList.Add(tbr);
                        }
                        // The task is registered before the selection check, so unselected items
                        // also appear in the job result.
                        testJobRunResult.AddTestTaskRunResult(testTaskRunResult);
                        if (!selectedConfigurationMatrixItem.IsSelected)
                        {
                            // IndexOf gives the item's position in the plan's list for the log, or
                            // -1 if it is absent.
                            log.Info($"The SelectedConfigurationMatrixItem is not selected. Index: {testPlan.SelectedConfigurationMatrixItems.IndexOf(selectedConfigurationMatrixItem)}.");
                            testTaskRunResult.SetNotApplicable();
                        }
                    }
                    else
                    {
                        // With no service context, the head faults. PropagateCompletion carries
                        // the fault down to the tail, so WaitAsync ends faulted.
                        throw new Exception();
                    }
                    return testTaskRunResult;
                }
                , new ExecutionDataflowBlockOptions { NameFormat = "Head", MaxDegreeOfParallelism = -1, BoundedCapacity = -1 }
            );
            // "Head" becomes entry 0, which every step-name slice skips.
            blocks.Add(headblock.ToString());
        }
        #endregion
        #region Public Method
        /// <summary>
        /// To get test blocks which are filled using AppendStep(string name, Func.
        /// step = block
        /// </summary>
        /// <returns>Blocks which are filled using AppendStep.</returns>
        public List<string> GetSteps()
        {
            return blocks.Skip(1).Take(blocks.Count - 2).ToList();
        }

        public ITestingLabPipeline AppendStep(string name, Func<TestTaskContext, Task<RunResultEnum>> func)
        {
            // Items run concurrently within a step. TransformBlock still emits them in input order
            // by default.
            var transformBlock = new TransformBlock<TestTaskRunResult, TestTaskRunResult>(
                async testTaskRunResult =>
                {
                    // The context fields are reset before the result check, so even a skipped item
                    // shows this step as current.
                    testTaskRunResult.RunState = RunStateEnum.Running;
                    testTaskRunResult.Context.CurrentStep = name;
                    testTaskRunResult.Context.UsingWS = false;
                    testTaskRunResult.Context.WorkerServiceUuid = "";
                    testTaskRunResult.Context.Message = "";
                    // Only Passed or Inconclusive lets a step run. For example, once step A has
                    // left an item at Failure, step B passes it on untouched and B's block result
                    // is never started.
                    if (testTaskRunResult.RunResult != RunResultEnum.Passed
                        && testTaskRunResult.RunResult != RunResultEnum.Inconclusive)
                    {
                        return testTaskRunResult;
                    }
                    // This finds the block result that the head made. The step name must match the
                    // name given here.
                    TestBlockRunResult testBlockRunResult=testTaskRunResult.GetTestBlockRunResultByName(name);
                    testBlockRunResult.StartTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    // Marks the block as Running and carries over the task's current overall
                    // result.
                    testTaskRunResult.UpdateBlockRunResult(name, testTaskRunResult.RunResult, "", RunStateEnum.Running);
                    try
                    {

                        var runResult = await func.Invoke(testTaskRunResult.Context).ConfigureAwait(false);
                        // The step can set Context.Message during its call; that text becomes the
                        // block's message.
                        testTaskRunResult.UpdateBlockRunResult(name, runResult, testTaskRunResult.Context.Message, RunStateEnum.Finished);
                    }
                    catch (Exception storedException)
                    {
                        log.Error(storedException.Message);
                        log.Error(storedException.StackTrace);
                        // The exception is recorded as Error and not rethrown, so the block stays
                        // healthy and other items keep flowing.
                        testTaskRunResult.UpdateBlockRunResult(name, RunResultEnum.Error, testTaskRunResult.Context.Message, RunStateEnum.Finished);
                    }
                    // The end time is stamped whether the step finished or threw.
                    testBlockRunResult.EndTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    return testTaskRunResult;
                }
            , new ExecutionDataflowBlockOptions { NameFormat = name, MaxDegreeOfParallelism = -1 });
            // Every step is fed through its own buffer. Each link propagates completion, so
            // completing the head eventually completes the tail.
            var buffer = new BufferBlock<TestTaskRunResult>();

            // The first step hangs off the head; each later one hangs off the previous step.
            if (currentBlock == null)
            {
                headblock.LinkTo(buffer, new DataflowLinkOptions { PropagateCompletion = true });
                buffer.LinkTo(transformBlock, new DataflowLinkOptions { PropagateCompletion = true });
            }
            else
            {
                currentBlock.LinkTo(buffer, new DataflowLinkOptions { PropagateCompletion = true });
                buffer.LinkTo(transformBlock, new DataflowLinkOptions { PropagateCompletion = true });
            }
            // This step becomes the source for the next AppendStep or for the tail.
            currentBlock = transformBlock;
            blocks.Add(transformBlock.ToString());
            return this;
        }
        public ITestingLabPipeline AppendStep(string name, Func<TestTaskContext, RunResultEnum> func)
        {
            // Same flow as the async overload, except that the step function runs synchronously on
            // the dataflow worker.
            var transformBlock = new TransformBlock<TestTaskRunResult, TestTaskRunResult>(
                testTaskRunResult =>
                {
                    testTaskRunResult.RunState = RunStateEnum.Running;
                    testTaskRunResult.Context.CurrentStep = name;
                    testTaskRunResult.Context.UsingWS = false;
                    testTaskRunResult.Context.WorkerServiceUuid = "";
                    testTaskRunResult.Context.Message = "";
                    if (testTaskRunResult.RunResult != RunResultEnum.Passed
                        && testTaskRunResult.RunResult != RunResultEnum.Inconclusive)
                    {
                        return testTaskRunResult;
                    }

                    TestBlockRunResult testBlockRunResult = testTaskRunResult.GetTestBlockRunResultByName(name);
                    testBlockRunResult.StartTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    testTaskRunResult.UpdateBlockRunResult(name, testTaskRunResult.RunResult, "", RunStateEnum.Running);
                    try
                    {
                        var runResult = func.Invoke(testTaskRunResult.Context);
                        testTaskRunResult.UpdateBlockRunResult(name, runResult, testTaskRunResult.Context.Message, RunStateEnum.Finished);
                    }
                    catch (Exception storedException)
                    {
                        log.Error(storedException.Message);
                        log.Error(storedException.StackTrace);
                        testTaskRunResult.UpdateBlockRunResult(name, RunResultEnum.Error, testTaskRunResult.Context.Message, RunStateEnum.Finished);
                    }
                    testBlockRunResult.EndTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    return testTaskRunResult;
                }
            , new ExecutionDataflowBlockOptions { NameFormat = name, MaxDegreeOfParallelism = -1 });
            var buffer = new BufferBlock<TestTaskRunResult>();

            if (currentBlock == null)
            {
                headblock.LinkTo(buffer, new DataflowLinkOptions { PropagateCompletion = true });
                buffer.LinkTo(transformBlock, new DataflowLinkOptions { PropagateCompletion = true });
            }
            else
            {
                currentBlock.LinkTo(buffer, new DataflowLinkOptions { PropagateCompletion = true });
                buffer.LinkTo(transformBlock, new DataflowLinkOptions { PropagateCompletion = true });
            }
            currentBlock = transformBlock;
            blocks.Add(transformBlock.ToString());
            return this;
        }

        public ITestingLabPipeline Complete()
        {
            // The tail has a capacity of 1 and default parallelism, so it finishes items one at a
            // time as the last step offers them.
            tailblock = new ActionBlock<TestTaskRunResult>((testTaskRunResult) =>
            {
                testTaskRunResult.RunState = RunStateEnum.Finished;
                testTaskRunResult.Context.CurrentStep = "End";
                testTaskRunResult.Context.UsingWS = false;
                testTaskRunResult.Context.WorkerServiceUuid = "";
                testTaskRunResult.EndTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }, new ExecutionDataflowBlockOptions { NameFormat = "Tail", BoundedCapacity = 1 });
            // A NullReferenceException is raised here if no step was appended.
            currentBlock.LinkTo(tailblock, new DataflowLinkOptions { PropagateCompletion = true });
            blocks.Add(tailblock.ToString());
            // Stores the step names in the job result, excluding the head and the tail.
            testJobRunResult.TestSteps = blocks.Skip(1).Take(blocks.Count - 2).ToList();
            return this;
        }

        /// <summary>
        /// Must be called after Complete, because the head needs the tail name to size each item's
        /// step list.
        /// </summary>
        public void Start(TestJob testJob)
        {
            testJobRunResult.TestJobUuid = testJob.Uuid;
            testJobRunResult.StartTime= DateTimeOffset.Now.ToUnixTimeMilliseconds();
            foreach (var item in testJob.TestPlan.SelectedConfigurationMatrixItems)
            {
                // The head is unbounded, so Post accepts every item until Complete; the head marks
                // an unselected one not applicable.
                headblock.Post(item);
            }


            // Completing the head starts the completion chain down to the tail; without it,
            // WaitAsync never returns.
            headblock.Complete();
        }
        /// <summary>
        /// Cancellation is not supported; any call throws NotSupportedException.
        /// </summary>
        public void Cancel()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Finishes when the tail has processed every item, or faults if a block upstream faulted.
        /// Complete must have run first, or tailblock is null.
        /// </summary>
        public async Task WaitAsync()
        {
            await tailblock.Completion.ConfigureAwait(false);
        }
        /// <summary>
        /// WaitAsync does not set the job's end time, so the caller sets it here after waiting.
        /// </summary>
        public void Finished()
        {
            testJobRunResult.EndTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        #endregion
    }
}
