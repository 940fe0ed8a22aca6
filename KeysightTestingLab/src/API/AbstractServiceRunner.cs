using Keysight.TestingLab.API.ExtensionMethods;
using Keysight.TestingLab.API.Logger;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.API.Services.Events;
using Keysight.TestingLab.API.RestServer;
using Keysight.TestingLab.Common.ExtensionMethods;
using System;
using System.Threading;
using log4net;
using RestSharp;
using Keysight.TestingLab.Common.Enums;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// The abstract service running class.
    /// </summary>
    public abstract class AbstractServiceRunner: IDisposable
    {
        /// <summary>
        /// Status sender which used to send status to user.
        /// </summary>
        public AbstractStatusSender StatusSender { get; set; }
        /// <summary>
        /// Web server of running service.
        /// </summary>
        public IRestServer WebServer { get; set; }
        /// <summary>
        /// Running status.
        /// </summary>
        public RunningStatusEnum RunningStatus { get; set; }
        /// <summary>
        /// Running result.
        /// </summary>
        public WSRunResult RunResult { get; set; }

        private TestingLabServiceContext testingLabServiceContext;
        public TestingLabServiceContext TestingLabServiceContext
        {
            get
            {
                return testingLabServiceContext;
            }
            set
            {
                testingLabServiceContext = value;
            }
        }

        #region Configuration
        private ConfigurationContext configurationContext;
        /// <summary>
        /// Node manager port number, configuration context,....
        /// </summary>
        public ConfigurationContext Configuration
        {
            get
            {
                return configurationContext;
            }
            set
            {
                // Validation runs before the field is set, so a configuration that fails the check
                // throws and leaves the previous value and its registration in place.
                ConfigurationContextChecker(value);
                configurationContext = value;
                // Registered under the ConfigurationContext type, so assigning again replaces the
                // earlier registration in the shared context.
                testingLabServiceContext.AddService<ConfigurationContext>(configurationContext);
            }
        }
        /// <summary>
        /// Validates the configuration; can be overridden by the client.
        /// </summary>
        /// <param name="configuration">ConfigurationContext</param>
        protected virtual void ConfigurationContextChecker(ConfigurationContext configuration)
        {
            // The names passed match the command-line options read by AppOptions.Parse.
            configuration.LocalNodeManagerPort.StringArgThrowOnNullOrEmpty("-nmport");
            configuration.ApplicationId.StringArgThrowOnNullOrEmpty("-applicationId");
        }
        #endregion
 
        /// <summary>
        /// Starts unsignalled so Wait blocks until Stop sets it. Once set it stays set, so any
        /// later Wait returns at once.
        /// </summary>
        private ManualResetEvent mre = new ManualResetEvent(false);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AbstractServiceRunner()
        {
            LogConfiguration.Setup();
            // Uses the process-wide shared context, so every runner in the process shares one
            // service map and these registrations replace earlier ones of the same type.
            testingLabServiceContext = TestingLabServiceContext.Instance;
            this.TestingLabServiceContext.AddService<IEventCenter>(new EventCenter());
            this.TestingLabServiceContext.AddService<IProgressReporter>(new ProgressReporter());
        }
        /// <summary>
        /// Run the service.
        /// </summary>
        public virtual void Run()
        {

            // The status sender starts before the web server. Either may be null and is then
            // skipped.
            if (StatusSender != null)
                StatusSender.Start();
            if (WebServer != null)
                WebServer.Start();
        }

  
        /// <summary>
        /// Wait for service exit.
        /// </summary>
        public void Wait()
        {
            mre.WaitOne();
        }

        /// <summary>
        /// Stop the service.
        /// </summary>
        public void Stop() 
        {
            WebServer.Stop();
            StatusSender.Stop();
            // Threads blocked in Wait are released only after both the web server and the status
            // sender have been stopped.
            mre.Set();
        }

        /// <summary>
        /// Release the resource and stop the service.
        /// </summary>
        public virtual void Dispose()
        {
            Stop();
            WebServer.Stop();
        }

        /// <summary>
        /// Get Progress Report
        /// </summary>
        /// <returns>ProgressReportContext</returns>
        public abstract ProgressReportContext GetProgressReport();
    }
}
