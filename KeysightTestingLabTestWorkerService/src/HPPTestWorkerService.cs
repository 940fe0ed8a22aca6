/*
 * Emulates a test job lasting about twenty seconds: progress starts at 0, then after each of ten
 * two-second sleeps it rises by 10, reaching 100 after the tenth.
 */
using Keysight.TestingLab.API;
using Keysight.TestingLab.Common.Contexts;
using System;
using System.Threading;

namespace Keysight.TestingLab.TestWorkerService.Example
{
    public class HPPTestWorkerService : AbstractTestingLabWorkerService
    {
        public override WSRunResult Run()
        {
            UpdateProgress(0);
            Console.WriteLine("HPPTestWorkerService.Run() Started");

            // Emulate work
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(2000);
                // Update progress on the server in percent
                UpdateProgress((i + 1) * 10);
            }

            // A default-constructed result is returned once all ten steps complete.
            return new WSRunResult();
        }
    }
}
