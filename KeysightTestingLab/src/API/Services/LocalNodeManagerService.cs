/*
 * Talks to the local node manager over REST: registration calls announce this process and store
 * the returned contexts in the shared TestingLabServiceContext, while the finish and Publish calls
 * later read those contexts back by type. The same restClient carries every request, each path
 * resolved against its base URL and each body sent as JSON through NewtonsoftJsonSerializer.
 * RegisterApplicationMaster must therefore run before Publish or
 * ApplicationMasterExecutionFinished, and the internal server must have set ListeningPort before
 * either registration call. Publish first converts the job run result into a flat Report through
 * convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Keysight.TestingLab.Common.Contexts;
using System.Diagnostics;
using Keysight.TestingLab.Common.Entities;


using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.API.Contexts;
using Keysight.TestingLab.API.Serializer;

using log4net;
using Keysight.TestingLab.API.Pipeline;

namespace Keysight.TestingLab.API.Services
{
    /// <summary>
    /// Inherits testingLabServiceContext, configuration and eventCenter from the base service
    /// chain; only restClient is added here.
    /// </summary>
    public class LocalNodeManagerService : NodeManagerService
    {
        /// <summary>
        /// The base constructor does not set restClient, so it is assigned here.
        /// </summary>
        public LocalNodeManagerService(TestingLabServiceContext testingLabServiceContext, IRestClient restClient):base(testingLabServiceContext)
        {
            this.restClient = restClient;            
        }

        public void RegisterWorkerService()
        {
            // In DebugMode no registration happens and AMRMStartWSContext is never added to the
            // context.
            if(configuration.DebugMode)
            {
                return;
            }
            // Requires a successful response whose body deserializes to AMRMStartWSContext with a
            // non-null Csc, since both are dereferenced below without checks.
            RestRequest request = new RestRequest("/applications/registerWorkerService", Method.POST);
            request.RequestFormat = RestSharp.DataFormat.Json;
            // Each request in this class sets the same JSON format and serializer so bodies go out
            // through Newtonsoft rather than RestSharp's own serializer.
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // A null ApplicationId is sent as an empty string; ListeningPort is only meaningful
            // after the internal server has started.
            request.AddBody(new WSNMRegisterContext { ApplicationId = string.IsNullOrEmpty( configuration.ApplicationId ) ? "" : configuration.ApplicationId,
                WorkerServiceUuid = configuration.WorkerServiceUuid, ListeningPort = configuration.ListeningPort, ProgressReportUrl = "/api/Progress", CurrentProcessId = Process.GetCurrentProcess().Id });
            // RestSharp's Execute reports transport and HTTP failures in the response instead of
            // throwing, so a failed call surfaces only when Data is used.
            var response = restClient.Execute<AMRMStartWSContext>(request);

            var amrmStartWSContext = response.Data;
            // Both the start context and its test plan are registered so later lookups by type
            // find them.
            testingLabServiceContext.AddService(amrmStartWSContext);
            // WorkerServiceExecutionFinished later reads the first of these back by type to obtain
            // its Uuid.
            testingLabServiceContext.AddService(amrmStartWSContext.Csc.TestPlan);
        }

        public NMEnvironmentContext GetEnvironment()
        {
            // A GET with no body; RequestFormat and the serializer take effect only when a body is
            // added.
            RestRequest request = new RestRequest("/applications/environment", Method.GET);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // Unlike the registration calls, this runs even in DebugMode.
            return restClient.Execute<NMEnvironmentContext>(request).Data;
        }

        /// <summary>
        /// The application-master counterpart of RegisterWorkerService: it sends the listening port
        /// and receives the ClientSubmitContext holding the test plan and test job.
        /// </summary>
        public void RegisterApplicationMaster()
        {
            if (configuration.DebugMode)
            {
                return;
            }

            RestRequest request = new RestRequest("/applications/registerApplicationMaster", Method.POST);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // As in RegisterWorkerService, a null ApplicationId is sent as an empty string.
            request.AddBody(new AMNMContext { ApplicationId = string.IsNullOrEmpty(configuration.ApplicationId) ? "" : configuration.ApplicationId, AMListeningPort = configuration.ListeningPort });
            var response = restClient.Execute<ClientSubmitContext>(request);

            var clientSubmitContext = response.Data;
            // Publish and ApplicationMasterExecutionFinished later look up this
            // ClientSubmitContext by type.
            testingLabServiceContext.AddService(clientSubmitContext);
            testingLabServiceContext.AddService(clientSubmitContext.TestPlan);
        }

        /// <summary>
        /// The caller receives whatever text the node manager returns, or an empty or null Content
        /// if the call failed, with no status check.
        /// </summary>
        public string GetResourceManagerServiceUrl()
        {
            RestRequest request = new RestRequest("/applications/getResourceManagerUrl", Method.GET);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // The raw response body is returned without deserializing it.
            return restClient.Execute(request).Content;
        }

        /// <summary>
        /// The response is not inspected, so Shutdown returns the same way whether or not the node
        /// manager accepted it.
        /// </summary>
        public void Shutdown()
        {
            RestRequest request = new RestRequest("/applications/shutdown", Method.GET);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            restClient.Execute(request);
        }

        /// <summary>
        /// Reports this worker's outcome; the worker service is identified by the configured
        /// WorkerServiceUuid.
        /// </summary>
        internal void WorkerServiceExecutionFinished(WSRunResult runResult)
        {
            var context = testingLabServiceContext.GetService<AMRMStartWSContext>();
            RestRequest request = new RestRequest("/applications/workerServiceExecutionFinished", Method.POST);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // context may be absent, as in DebugMode, in which case Uuid is sent as null.
            request.AddBody(new WSNMExecutionFinishedContext { Uuid = context?.Uuid, ApplicationId = string.IsNullOrEmpty(configuration.ApplicationId) ? "" : configuration.ApplicationId, UuidOfWorkerService = configuration.WorkerServiceUuid, RunResult = runResult });
            // Only Publish checks IsSuccessful; this call ignores the response.
            restClient.Execute(request);
        }

        /// <summary>
        /// ApplicationId and TestJobUuid come from the submit context's TestJob, and RunResult from
        /// the pipeline's current value at call time.
        /// </summary>
        internal void ApplicationMasterExecutionFinished()
        {
            // Requires ClientSubmitContext and ITestingLabPipeline to be registered; context is
            // dereferenced without a null check.
            var context = testingLabServiceContext.GetService<ClientSubmitContext>();
            var pipeline = testingLabServiceContext.GetService<ITestingLabPipeline>();
            RestRequest request = new RestRequest("/applications/applicationMasterExecutionFinished", Method.POST);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            // The whole ClientSubmitContext is sent back as Csc alongside the run result.
            request.AddBody(new AMNMExecutionFinishedContext { ApplicationId = context.TestJob.ApplicationId, Csc = context, TestJobUuid = context.TestJob.Uuid, RunResult = pipeline.RunResult });
            restClient.Execute(request);
        }

        /// <summary>
        /// Fields copied directly are StartTime, EndTime, RunResult and RunState at job, task and
        /// block level; Message and Name are added at block level.
        /// </summary>
        internal ReportTestJobRunResult convert(TestJobRunResult testJobRunResult, ClientSubmitContext clientSubmitContext)
        {
            ReportTestJobRunResult reportTestJobRunResult = new ReportTestJobRunResult();
            reportTestJobRunResult.RunResult = testJobRunResult.RunResult;
            reportTestJobRunResult.RunState = testJobRunResult.RunState;
            reportTestJobRunResult.StartTime = testJobRunResult.StartTime;
            reportTestJobRunResult.EndTime = testJobRunResult.EndTime;
            // Flattens the job result into report objects, one per task, each with its
            // configurations and block results.
            reportTestJobRunResult.TestTaskRunResults = testJobRunResult.TaskRunResultList.Select(r =>
            {
                ReportTestTaskRunResult reportTestTaskRunResult = new ReportTestTaskRunResult();
                reportTestTaskRunResult.StartTime = r.StartTime;
                reportTestTaskRunResult.EndTime = r.EndTime;
                reportTestTaskRunResult.RunResult = r.RunResult;
                reportTestTaskRunResult.RunState = r.RunState;

                reportTestTaskRunResult.ReportTestConfigurations = new List<ReportTestConfiguration>();
                // Each task result is matched to its matrix item by Uuid.
                int index = clientSubmitContext.TestPlan.SelectedConfigurationMatrixItems.FindIndex(0, it => it.Uuid == r.SelectedConfigurationMatrixItemUuid);
                // The i-th matrix element is paired with the i-th selected configuration by
                // position. Example: configuration 0 named OS with AvailableList [Win, Linux] and
                // element 0 at CurrentSelectedIndex 1 gives ConfKey OS, ConfValue Linux.
                for (int i = 0; i < clientSubmitContext.TestPlan.SelectedConfigurationMatrixItems[index].SelectedConfigurationMatrixItemElements.Count; i++)
                {
                    ReportTestConfiguration reportTestConfiguration = new ReportTestConfiguration();
                    reportTestConfiguration.ConfKey = clientSubmitContext.TestPlan.SelectedConfigurations[i].Configuration.Name;
                    reportTestConfiguration.ConfValue = clientSubmitContext.TestPlan.SelectedConfigurations[i].Configuration.AvailableList[clientSubmitContext.TestPlan.SelectedConfigurationMatrixItems[index].SelectedConfigurationMatrixItemElements[i].CurrentSelectedIndex];
                    reportTestTaskRunResult.ReportTestConfigurations.Add(reportTestConfiguration);
                }

                // Blocks keep their order from BlockResultList, one report entry per block.
                reportTestTaskRunResult.ReportBlockRunResultList = r.BlockResultList.Select(block =>
                {
                    ReportTestBlockRunResult reportTestBlockRunResult = new ReportTestBlockRunResult();
                    reportTestBlockRunResult.StartTime = block.StartTime;
                    reportTestBlockRunResult.EndTime = block.EndTime;
                    reportTestBlockRunResult.Message = block.Message;
                    reportTestBlockRunResult.Name = block.Name;
                    reportTestBlockRunResult.RunResult = block.RunResult;
                    reportTestBlockRunResult.RunState = block.RunState;
                    return reportTestBlockRunResult;
                }).ToList();

                return reportTestTaskRunResult;
            }).ToList();

            return reportTestJobRunResult;
        }

        /// <summary>
        /// Requires RegisterApplicationMaster to have stored a ClientSubmitContext; its TestJob and
        /// TestPlan are dereferenced without null checks.
        /// </summary>
        public void Publish(TestJobRunResult testJobRunResult)
        {
            var context = testingLabServiceContext.GetService<ClientSubmitContext>();

            var report = new Report();
            report.ReportTestJobRunResult = convert(testJobRunResult, context);
                                          
            // The report carries the job's ApplicationId from the submit context, not the
            // configured one.
            report.ApplicationId = context.TestJob.ApplicationId;
            // The plan name comes from the registered submit context, not from testJobRunResult.
            report.TestPlanName = context.TestPlan.Name;
            
            RestRequest request = new RestRequest("/applications/publishTestJobRunResult", Method.POST);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;
            request.AddBody(report);
            var response = restClient.Execute(request);
            // IsSuccessful is false on both transport errors and non-success status codes;
            // ErrorMessage is null for a plain HTTP error, so the status code is reported instead,
            // for example "NotFound".
            if (!response.IsSuccessful)
                throw new InvalidOperationException("Failed to publish the test job run result: " + (response.ErrorMessage ?? response.StatusCode.ToString()), response.ErrorException);
        }
    }
}
