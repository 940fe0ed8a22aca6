/*
 * Entry point that passes the worker service type and the command-line arguments to the runner.
 */
using Keysight.TestingLab.API;

namespace Keysight.TestingLab.TestWorkerService.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            WorkerServiceRunner.Run(typeof(HPPTestWorkerService), args);
        }
    }
}
