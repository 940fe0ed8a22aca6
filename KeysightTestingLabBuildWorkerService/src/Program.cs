using Keysight.TestingLab.API;
using System;
using System.Reflection;

namespace Keysight.TestingLab.BuildWorkerService.Example
{
    /// <summary>
    /// HPP Build Worker Service entry Program
    /// </summary>
    class Program
    {
        /// <summary>
        /// log4net instance which was used for client logging. 
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Logs each command-line argument, then hands the same arguments to the runner unchanged.
        /// </summary>
        static void Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                log.Info(args[i]);

            }

            // Start the Almighty Keysight.TestingLab Worker Service Runner
            try
            {
                // Any exception escaping the runner is logged with its stack trace and swallowed,
                // so the process still returns normally.
                WorkerServiceRunner.Run(typeof(HPPBuildWorkerService), args);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }

         
        }
    }
}
