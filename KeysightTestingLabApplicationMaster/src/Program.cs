/*
 * Defines a Testing Lab application master whose entry point hands its type to
 * ApplicationMasterRunner, and builds a three-step pipeline of "Copy Artifacts", "Deploy Image"
 * and "Run Test". Steps share data through context.extras: the first step stores a ConfValues
 * object under "values", and the later two cast it back, so they depend on that key being set
 * earlier. "Run Test" picks P600 devices from two labs, checks one out, and starts the "Build
 * Worker" service on the device's parent resource. It returns that service's run result and checks
 * the device back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Keysight.TestingLab.API;
using log4net;
using System.Reflection;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Exceptions;
using Newtonsoft.Json;
using Keysight.TestingLab.Common.ExtensionMethods;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Enums;
using Keysight.TestingLab.API.Pipeline;

namespace Keysight.TestingLab.ApplicationMaster.Example
{
    /// <summary>
    /// Carries the OS and device type from the first step to the later ones through context.extras,
    /// where "Run Test" copies them into a string dictionary.
    /// </summary>
    public class ConfValues
    {
        public string OS { get; set; }
        public string DutType { get; set; }
    }
    public class Program
    {
        static void Main(string[] args) => ApplicationMasterRunner.Run(typeof(SYRITIATestApplicationMaster), args);
    }


    public class SYRITIATestApplicationMaster : AbstractTestingLabApplicationMaster
    {
        /// <summary>
        /// The logger is named after the declaring class, resolved by reflection at type load.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the start request from the shared test plan and the submit context; the parent of
        /// the device is the resource the service runs in.
        /// </summary>
        private AMRMStartWSContext GenerateStartWS(SelectedConfigurationMatrixItem testConf, ClientSubmitContext csc, Resource dut1, Dictionary<string, string> dict)
        {
            TestPlan testPlan = this.testingLabServiceContext.GetService<TestPlan>();

            Resource img = dut1.Parent;
            // FirstOrDefault yields null when no worker service has this name.
            WorkerService workerService = csc.Application.WorkerServiceList.Where(ws => ws.Name == "Build Worker").FirstOrDefault();

            // The configuration index is the position of the step's item within the plan's
            // selected list.
            return AMRMStartWSContext.GetBuilder().UseWorkerService(workerService).RunIn(img).WithClientSubmitContext(csc).WithTestConfigurationIndex(testPlan.SelectedConfigurationMatrixItems.IndexOf(testConf)).OperateResource(dut1).WithExtras(dict).Build();
        }

        public override ITestingLabPipeline DefinePipeline()
        {
            log.Info("define pipeline");
            return new TestingLabPipeline(this.testingLabServiceContext)
              .AppendStep("Copy Artifacts", context =>
              {
                  log.Info("Test Suites:");
                  context.TestSuites.ForEach(r => log.Info(r.Name));

                  ConfValues values = new ConfValues();
                  values.OS = "Linux";
                  values.DutType = "P600";
                  // Stored before the selection check, so the key is set even when this step
                  // returns NotApplicable.
                  context.extras["values"] = values;



                  if (context.SelectedConfigurationMatrixItem.IsSelected)
                  {
                      context.extras["a"] = "b";
                      context.Message = "Finished copying artifactes.";
                      return RunResultEnum.Passed;
                  }
                  else
                  {
                      context.Message = "Not Applicable";
                      return RunResultEnum.NotApplicable;
                  }
              })
              .AppendStep("Deploy Image", (context) =>
              {
                  // The cast assumes "Copy Artifacts" already stored a ConfValues under this key;
                  // a missing key throws.
                  ConfValues conf = (ConfValues)context.extras["values"];

                  log.Info(conf.OS);
                  log.Info(conf.DutType);
                  context.Message = "Successfully deployed image";
                  return RunResultEnum.Passed;
              })
              .AppendStep("Run Test", async (context) =>
              {

                  // Blocks the current thread for ten seconds before resources are queried.
                  Thread.Sleep(10000);
                  ResourceManagerService resourceManagerService = this.testingLabServiceContext.GetService<ResourceManagerService>();
                  List<Resource> flatResources = resourceManagerService.GetResources();
                  ClientSubmitContext csc = this.testingLabServiceContext.GetService<ClientSubmitContext>();
                  log.Info("TestJobType:" + csc.TestJob.TestJobType.ToString());

                  // Union merges the two labs' lists without entries that compare equal, and only
                  // names starting with "P600" remain.
                  List<Resource> duts = flatResources.GetResourcesInLab("Cos VM Lab").Union(flatResources.GetResourcesInLab("Beijing Lab")).Where(r => r.Name.StartsWith("P600")).ToList();


                  if (duts != null && duts.Count > 0)
                  {
                      log.Info("CheckoutAsync Started");
                      log.Info("Requesting Resources:");
                      // Asks for any one of the candidates; the response reports whether one was
                      // acquired and its uuid.
                      CheckoutResponse checkoutResponse = await resourceManagerService.CheckoutAnyAsync(duts);
                      log.Info("CheckoutAsync Finished");

                      // Thrown before the try block, so no check-in is attempted when nothing was
                      // acquired.
                      if (!checkoutResponse.Acquired)
                          throw new CheckoutResourceException("Failed to checkout resource");
                      try
                      {
                          // The response holds only a uuid, so the full Resource is found in the
                          // flat list; First throws if it is absent, yet the finally block still
                          // checks the device in.
                          Resource assignedResource = flatResources.Where(r => r.Uuid == checkoutResponse.ResourceUuid).First();
                          log.Info("assignedResource:" + assignedResource.Name);
                          Thread.Sleep(1000);

                          ConfValues cv = (ConfValues)context.extras["values"];
                          // The extras for the start request must be strings, so each ConfValues
                          // field is copied under its own key.
                          Dictionary<string, string> newDict = new Dictionary<string, string>();
                          newDict["OS"] = cv.OS;
                          newDict["DutType"] = cv.DutType;


                          AMRMStartWSContext amrmStartWSContext = GenerateStartWS(context.SelectedConfigurationMatrixItem, csc, assignedResource, newDict);

                          log.Info("StartWS Async");
                          var wsResponse = await resourceManagerService.StartWSAsync(amrmStartWSContext, context);
                          context.Message = wsResponse.RunResult.Message;
                          log.Info("StartWS Async Finished");
                          log.Info("Run result:" + wsResponse.RunResult.ExitCode);
                          log.Info("Run result:" + wsResponse.RunResult.RunResult);
                          log.Info("Run result:" + wsResponse.RunResult.Message);


                          // The step's outcome is whatever result the worker service reported.
                          return wsResponse.RunResult.RunResult;
                      }
                      finally
                      {
                          // The device is checked in however the step ends, by the uuid that the
                          // checkout granted.
                          resourceManagerService.Checkin(new Resource { Uuid = checkoutResponse.ResourceUuid });
                      }
                  }
                  else
                  {
                      // The message is set before the throw so the step still reports why it
                      // failed.
                      context.Message = "no available resource.";
                      throw new Exception("no available resource");
                  }

              })
              .Complete();
        }

    }
}
