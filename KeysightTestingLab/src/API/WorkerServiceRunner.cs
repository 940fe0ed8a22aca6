/*
 * Hosts a user worker service process through a lazily created singleton runner. The static Run
 * parses the process command line, registers the node manager client and the runner in the shared
 * context, creates the worker service and runs it inside a using block. The instance Run starts
 * the REST server and checks that it is running, registers with the node manager, sets up the
 * resource manager client and calls the worker's Start. Any failure becomes an error result
 * instead of propagating, and the result is reported to the node manager in a finally block.
 * GetProgressReport reshapes the worker's percentage text.
 */
using Keysight.TestingLab.API.Services;
using log4net;
using System;
using Keysight.TestingLab.API.ExtensionMethods;
using Keysight.TestingLab.API.RestServer;
using System.Reflection;
using RestSharp;
using Keysight.TestingLab.Common.ExtensionMethods;
using Keysight.TestingLab.Common.Constants;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Enums;

namespace Keysight.TestingLab.API
{
    public class WorkerServiceRunner : AbstractServiceRunner
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static WorkerServiceRunner workerServiceRunner;
        public static WorkerServiceRunner Instance {
            get {
                if(workerServiceRunner == null)
                {
                    workerServiceRunner = new WorkerServiceRunner();
                }
                return workerServiceRunner;
            }
        }

        private AbstractTestingLabWorkerService workerService;

        public AbstractTestingLabWorkerService WorkerService
        {
            get { return workerService; }
            set
            {
                workerService = value;
                // Hands the runner's service context to the worker, whose Start reads the progress
                // reporter from it.
                workerService.TestingLabServiceContext = TestingLabServiceContext;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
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
        public static void Run(Type type, string[] args)
        {
            type.ArgThrowOnNull("Type");
            args.ArgThrowOnNull("args");
            // Unlike ApplicationMasterRunner.Run, a type of the wrong kind is skipped without an
            // exception.
            if (typeof(AbstractTestingLabWorkerService).IsAssignableFrom(type))
            {
                ConfigurationContext configuration = AppOptions.Parse(Environment.GetCommandLineArgs());
                var instance = Instance;
                instance.Configuration = configuration;
                LocalNodeManagerService localNodeManagerService = InitializeLocalNodeManagerService(configuration.LocalNodeManagerPort);
                TestingLabServiceContext.Instance.AddService<LocalNodeManagerService>(localNodeManagerService);
                instance.WorkerService = (AbstractTestingLabWorkerService)Activator.CreateInstance(type);
                TestingLabServiceContext.Instance.AddService<AbstractServiceRunner>(instance);
                using (instance)
                {
                    instance.Run();
                }
            }
        }

        public override void Run()
        {
            // RUNNING is what GetProgressReport shows while the worker's Run is executing.
            RunningStatus = RunningStatusEnum.RUNNING;
            LocalNodeManagerService localNodeManagerService = TestingLabServiceContext.GetService<LocalNodeManagerService>();
            try
            {
                WebServer = new InternalRestServer(TestingLabServiceContext.GetService<ConfigurationContext>());
                StatusSender = new ApplicationMasterStatusSender();
                base.Run();
                RetryHelper.Do(() =>
                {
                    if (!WebServer.IsRunning)
                        throw new InvalidOperationException("Server is not started");
                }, TimeSpan.FromSeconds(1), 5);
                localNodeManagerService.RegisterWorkerService();
                string resourceManagerServiceUrl = localNodeManagerService.GetResourceManagerServiceUrl();
                // Unlike the application master runner, a missing address throws, so the catch
                // below turns it into an error result.
                if(string.IsNullOrEmpty(resourceManagerServiceUrl))
                {
                    log.Error("ResourceManager Url is empty, exiting...");
                    throw new ArgumentException("ResourceManager Url is empty, exiting...");
                }
                var client = RestClientBuilder.Build("http://" + resourceManagerServiceUrl);
                ResourceManagerService rm = new ResourceManagerService(TestingLabServiceContext, client);
                TestingLabServiceContext.AddService<ResourceManagerService>(rm);
                // Start blocks for the whole user Run, and its return value is what the finally
                // block reports.
                RunResult = workerService.Start();
                RunningStatus = RunningStatusEnum.STOPPED;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                RunningStatus = RunningStatusEnum.STOPPED;
                // Replaces any result with an error result: exit code -1, Error, and a message
                // joining the exception's message and stack trace with newlines.
                WSRunResult wsRunResult = new WSRunResult();
                wsRunResult.ExitCode = -1;
                wsRunResult.RunResult = RunResultEnum.Error;
                wsRunResult.Message = string.Format("Exception:" + Environment.NewLine + "Message:{0}" + Environment.NewLine + "Stacktrace:{1}", e.Message, e.StackTrace);
                RunResult = wsRunResult;
            }
            finally
            {
                // Reports the worker's own result on success, or the error result built in the
                // catch.
                localNodeManagerService.WorkerServiceExecutionFinished(RunResult);
            }
        }

        public override ProgressReportContext GetProgressReport()
        {
            ProgressReportContext progressReportContext = new ProgressReportContext();
            // For example, a percentage text of " 45 %" gives Percentage "45%" and Value "45".
            progressReportContext.Percentage = workerService.GetPercentage().Replace(" ","");
            progressReportContext.Value = workerService.GetPercentage().Replace("%", "").Trim();
            progressReportContext.RunningStatus = RunningStatus;
            progressReportContext.Log = "";
            return progressReportContext;
        }
    }
}
