/*
 * Hosts an application master process through a singleton runner. The static Run checks the given
 * type and parses the process command line into a configuration. It registers a local node manager
 * client and the runner in the shared service context, creates the master and runs it inside a
 * using block, so Dispose stops the runner afterwards. The instance Run starts the internal REST
 * server and checks that it is running, registers with the node manager and fetches the resource
 * manager address. Only then does it start the master, and the node manager is told the execution
 * finished in a finally block.
 */
using Keysight.TestingLab.API.Services;
using log4net;
using Keysight.TestingLab.API.ExtensionMethods;
using Keysight.TestingLab.API.Logger;
using Keysight.TestingLab.API.RestServer;
using System;
using System.Linq;
using System.Reflection;
using RestSharp;
using Keysight.TestingLab.Common.ExtensionMethods;
using Keysight.TestingLab.Common.Constants;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// Application master runner class.
    /// </summary>
    public class ApplicationMasterRunner : AbstractServiceRunner
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created by the static initializer before Instance is first read, so the base
        /// constructor's logging setup and service registration happen once.
        /// </summary>
        private static ApplicationMasterRunner applicationMasterRunner = new ApplicationMasterRunner();
        /// <summary>
        /// The instance of ApplicationMasterRunner.
        /// </summary>
        public static ApplicationMasterRunner Instance
        {
            get
            {
                return applicationMasterRunner;
            }
        }

        /// <summary>
        /// Start the ApplicationMasterRunner.
        /// </summary>
        /// <param name="type">The application master type which inherited from <seealso cref="AbstractTestingLabApplicationMaster"/></param>
        /// <param name="args">Arguments from command line.</param>
        public static void Run(Type type, string[] args)
        {
            try
            {
                type.ArgThrowOnNull("Type");
                args.ArgThrowOnNull("args");
                if (typeof(AbstractTestingLabApplicationMaster).IsAssignableFrom(type))
                {
                    // Environment.GetCommandLineArgs puts the program path first, which Parse
                    // drops; the args parameter is only checked for null.
                    ConfigurationContext configuration = AppOptions.Parse(Environment.GetCommandLineArgs());
                    var instance = Instance;
                    // The Configuration setter runs ConfigurationContextChecker and registers the
                    // configuration in the shared context, where the instance Run reads it for the
                    // REST server.
                    instance.Configuration = configuration;
                    LocalNodeManagerService localNodeManagerService = InitializeLocalNodeManagerService(configuration.LocalNodeManagerPort);
                    TestingLabServiceContext.Instance.AddService<LocalNodeManagerService>(localNodeManagerService);
                    // The ApplicationMaster setter hands the runner's service context to the
                    // master, which its Run needs before doing anything.
                    instance.ApplicationMaster = (AbstractTestingLabApplicationMaster)Activator.CreateInstance(type);
                    TestingLabServiceContext.Instance.AddService<AbstractServiceRunner>(instance);
                    // Dispose after Run calls Stop, which stops the web server and status sender
                    // and releases any thread blocked in Wait.
                    using (instance)
                    {
                        instance.Run();
                    }
                }
                else
                {
                    throw new Exception($"The type {type.FullName} is not inherited from AbstractTestingLabApplicationMaster");
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Initialize the service of LocalNodeManager.
        /// </summary>
        /// <param name="localNodeManagerPort">Local Node Manager Port</param>
        /// <returns><seealso cref="LocalNodeManagerService"/></returns>
        /// <exception cref="ArgumentNullException"> </exception>
        /// <exception cref="ArgumentException"> </exception>
        public static LocalNodeManagerService InitializeLocalNodeManagerService(string localNodeManagerPort)
        {
            if (string.IsNullOrEmpty(localNodeManagerPort))
                throw new ArgumentNullException("Local Node Manager's Port should not be null or empty.");
            if (!int.TryParse(localNodeManagerPort, out _))
            {
                throw new ArgumentException(string.Format("Invalid Local Node Manager's Port:{0} The port should not a number.", localNodeManagerPort));
            }
            var client = RestClientBuilder.Build("http://localhost:" + localNodeManagerPort);
            return new LocalNodeManagerService(TestingLabServiceContext.Instance, client);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        private ApplicationMasterRunner():base()
        { }

        private AbstractTestingLabApplicationMaster applicationMaster;

        /// <summary>
        /// ApplicationMaster instance.
        /// </summary>
        public AbstractTestingLabApplicationMaster ApplicationMaster
        {
            get
            {
                return applicationMaster;
            }
            set
            {
                applicationMaster = value;
                applicationMaster.testingLabServiceContext = TestingLabServiceContext;
            }
        }
        /// <summary>
        /// Release the resource and stop.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// Run the ApplicationMaster.
        /// </summary>
        public override void Run()
        {
            LocalNodeManagerService localNodeManagerService = TestingLabServiceContext.GetService<LocalNodeManagerService>();
            try
            {
                StatusSender = new ApplicationMasterStatusSender();
                // The configuration registered by the Configuration setter supplies the server's
                // settings.
                WebServer = new InternalRestServer(TestingLabServiceContext.GetService<ConfigurationContext>());
                base.Run();
                // RetryHelper gets a check that throws while the server is not running, a
                // one-second interval and a count of 5. The check comes before node manager
                // registration so the server is up first.
                RetryHelper.Do(() =>
                {
                    if (!WebServer.IsRunning)
                        throw new InvalidOperationException("Server is not started");
                }, TimeSpan.FromSeconds(1), 5);

                localNodeManagerService.RegisterApplicationMaster(); 
                string resourceManagerServiceUrl = localNodeManagerService.GetResourceManagerServiceUrl();
                // With no resource manager address, only an error is logged: the master is never
                // started, Run returns normally, and the finally block still reports completion.
                if (string.IsNullOrEmpty(resourceManagerServiceUrl))
                {
                    log.Error("ResourceManager Url is empty, exiting...");
                }
                else
                {
                    var client = RestClientBuilder.Build("http://" + resourceManagerServiceUrl);
                    ResourceManagerService rm = new ResourceManagerService(TestingLabServiceContext, client);
                    TestingLabServiceContext.AddService<ResourceManagerService>(rm);
                    // Start blocks until the pipeline finishes and its result has been published.
                    applicationMaster.Start();
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                throw;
            }
            finally
            {
                // Runs after success, after a logged and rethrown failure, and after the
                // empty-address path alike.
                localNodeManagerService.ApplicationMasterExecutionFinished();
            }
        }

        /// <summary>
        /// Unlike WorkerServiceRunner, no progress values are filled in here.
        /// </summary>
        public override ProgressReportContext GetProgressReport()
        {
            return new ProgressReportContext();
        }
    }
}
