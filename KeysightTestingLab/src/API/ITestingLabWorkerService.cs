using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// The worker processes are to do the work and add the result to the particular place.
    /// </summary>
    public interface ITestingLabWorkerService
    {
        WSRunResult Run();

        void UpdateProgress(double value);
    }
}
