/*
 * Contract for a component that runs and builds the pipeline it executes.
 */
using Keysight.TestingLab.API.Pipeline;

namespace Keysight.TestingLab.API
{
    interface ITestingLabApplicationMaster
    {
        void Run();
        ITestingLabPipeline DefinePipeline();
    }
}
