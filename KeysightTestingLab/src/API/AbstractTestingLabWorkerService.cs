/*
 * Base class for user worker services. Start fetches the shared progress reporter from the service
 * context, then calls the user's Run and returns its result. The progress-reporting interface is
 * implemented by forwarding each call to that reporter, so these calls need Start to have run and
 * the context to be assigned first.
 */
using Keysight.TestingLab.API.Services;
using log4net;
using System.Reflection;
using Keysight.TestingLab.Common;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// The abstract worker service class
    /// </summary>
    public abstract class AbstractTestingLabWorkerService : ITestingLabWorkerService, IProgressReporter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TestingLabServiceContext TestingLabServiceContext { get; set; }

        protected static ILog Log { get { return log; } }

        /// <summary>
        /// Need user implement here.
        /// </summary>
        public abstract WSRunResult Run();

        /// <summary>
        /// Start worker service.
        /// </summary>
        public WSRunResult Start()
        {
            log.Info("Try to run user's run()");
            progressReporter = TestingLabServiceContext.GetService<IProgressReporter>();
            return Run();
        }
        /// <summary>
        /// Null until Start assigns it, so the forwarding methods below depend on Start having run.
        /// </summary>
        private IProgressReporter progressReporter;

        public void UpdateProgress(double value)
        {
            progressReporter.UpdateProgress(value);
        }

        public string GetPercentage()
        {
            return progressReporter.GetPercentage();
        }

        public void SetMax(double value)
        {
            progressReporter.SetMax(value);
        }

        public void SetMin(double value)
        {
            progressReporter.SetMin(value);
        }
    }
}
