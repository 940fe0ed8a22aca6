/*
 * Runs a user-defined test pipeline as an application master. Run gets the pipeline from the
 * abstract DefinePipeline and registers it in the shared service context, where PipelineController
 * looks it up. It then starts the pipeline with the client-submitted test job, waits for it to
 * complete and publishes its result through the local node manager service. The service context
 * must be assigned before Start or Run, because every step reads services from it.
 */
using Keysight.TestingLab.API.Pipeline;
using Keysight.TestingLab.API.Services;
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Keysight.TestingLab.Common;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// The abstract application master class.
    /// </summary>
    public abstract class AbstractTestingLabApplicationMaster : ITestingLabApplicationMaster
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public TestingLabServiceContext testingLabServiceContext { get; set; }
        private ITestingLabPipeline pipeline;

        /// <summary>
        /// Need user implement here.
        /// </summary>
        /// <returns>The defined pipeline object.</returns>
        public abstract ITestingLabPipeline DefinePipeline();
        /// <summary>
        /// Start application.
        /// </summary>
        public virtual void Run()
        {
            // The async work runs on the thread pool while the caller blocks until it ends.
            // GetAwaiter().GetResult() rethrows the logged exception itself rather than an
            // AggregateException.
            Task.Run(async () =>
            {
                try
                {
                    pipeline = DefinePipeline();
                    testingLabServiceContext.AddService<ITestingLabPipeline>(pipeline);
                    ClientSubmitContext csc = testingLabServiceContext.GetService<ClientSubmitContext>();
                    // The submitted plan is copied onto the job before starting, because the
                    // pipeline receives only the job.
                    csc.TestJob.TestPlan = csc.TestPlan;
                    pipeline.Start(csc.TestJob);
                    await pipeline.WaitAsync();
                    pipeline.Finished();
                    LocalNodeManagerService localNodeManagerService = testingLabServiceContext.GetService<LocalNodeManagerService>();
                    localNodeManagerService.Publish(pipeline.RunResult);
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    log.Error(e.StackTrace);
                    throw;
                }
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The pipeline field is assigned only inside Run, so this needs Run to have started first.
        /// </summary>
        public async Task Wait()
        {
            await pipeline.WaitAsync();
        }

        public void Start()
        {
            Run();
        }
    }
}
