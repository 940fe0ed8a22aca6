/*
 * REST endpoint exposing the current pipeline's run result. GET returns a new empty
 * TestJobRunResult while no pipeline is registered in the shared context.
 */
using Keysight.TestingLab.API.Pipeline;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.API.Results;
using System.Web.Http.Cors;
using Keysight.TestingLab.API.Server.RestControllers;

namespace Keysight.TestingLab.API.RestControllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class PipelineController : AbstractRestController
    {
        public TestJobRunResult Get()
        {
            ITestingLabPipeline pipeline = testingLabServiceContext.GetService<ITestingLabPipeline>();
            if(pipeline!=null)
                return pipeline.RunResult;
            return new TestJobRunResult();
        }
    }
}
