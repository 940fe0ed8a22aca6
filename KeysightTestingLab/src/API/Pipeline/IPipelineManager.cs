/*
 * Contract for something that lists pipeline tasks, starts them and reports whether cancellation
 * succeeded.
 */
using System.Collections.Generic;

namespace Keysight.TestingLab.API.Pipeline
{
    public interface IPipelineManager
    {
        List<ITestingLabTask> GetTasks();
        bool Cancel();
        void Start();
    }
}
