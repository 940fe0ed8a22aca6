using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Keysight.TestingLab.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The row that the worker's script reports for matrix item 0, its fields separated by
        /// tabs; both the application master's report and the build worker's result quote it.
        /// </summary>
        private const string FirstItemRow = "0\tSelected\tWindows\tP600\t";

        [Fact]
        public void ApplicationMasterRunsEachSelectedItemAndPublishesItsReport()
        {
            using (var standIn = new StandIn())
            using (var am = new RunningProgram(RunningProgram.ApplicationMaster, "-nmport " + standIn.Port + " -applicationId app-1"))
            {
                // Both checkins are read before the report because Line drops every line it passes
                // over, so the test needs them printed first.
                var checkedIn = new[] { standIn.Body<CheckinResource>("PUT /applications/checkin"), standIn.Body<CheckinResource>("PUT /applications/checkin") };
                Report report = standIn.Body<Report>("POST /applications/publishTestJobRunResult");
                // Line waits up to two minutes for the finished notice, so the 30 seconds of
                // WaitForExit only cover shutting down.
                standIn.Program.Line("POST /applications/applicationMasterExecutionFinished");
                Assert.True(am.Process.WaitForExit(30000));

                Assert.Equal(0, am.Process.ExitCode);
                // Only P600 items are selected, so each checked-in resource uuid names a p600
                // device.
                Assert.All(checkedIn, c => Assert.Contains("p600", c.ResourceUuid));
                Assert.Equal("HPP Nightly", report.TestPlanName);
                // Each task is keyed by its configuration pairs, for example "OS=Windows
                // DutType=P600", so the four matrix items can be looked up by name.
                var tasks = report.ReportTestJobRunResult.TestTaskRunResults.ToDictionary(t => string.Join(" ", t.ReportTestConfigurations.Select(c => c.ConfKey + "=" + c.ConfValue)));
                Assert.Equal(new[] { "OS=Linux DutType=P600", "OS=Linux DutType=P700", "OS=Windows DutType=P600", "OS=Windows DutType=P700" }, tasks.Keys.OrderBy(k => k));
                foreach (ReportTestTaskRunResult task in new[] { tasks["OS=Linux DutType=P600"], tasks["OS=Windows DutType=P600"] })
                {
                    Assert.Equal(RunResultEnum.Passed, task.RunResult);
                    Assert.Equal(new[] { "Copy Artifacts", "Deploy Image", "Run Test" }, task.ReportBlockRunResultList.Select(b => b.Name));
                    Assert.All(task.ReportBlockRunResultList, b => Assert.Equal(RunResultEnum.Passed, b.RunResult));
                }
                // The unselected items.
                Assert.Equal(RunResultEnum.NotApplicable, tasks["OS=Linux DutType=P700"].RunResult);
                Assert.Equal(RunResultEnum.NotApplicable, tasks["OS=Windows DutType=P700"].RunResult);
                // The third block, Run Test, carries the script's own message after the "Return
                // Passed." prefix.
                Assert.Equal("Return Passed.Test script for <" + FirstItemRow + "> has been executed succesfully", tasks["OS=Windows DutType=P600"].ReportBlockRunResultList[2].Message);
            }
        }

        [Fact]
        public void ApplicationMasterAnswersOverRestWhileItsJobRuns()
        {
            using (var standIn = new StandIn())
            using (var am = new RunningProgram(RunningProgram.ApplicationMaster, "-nmport " + standIn.Port + " -applicationId app-1"))
            using (var http = new HttpClient())
            {
                string url = "http://localhost:" + standIn.Body<AMNMContext>("POST /applications/registerApplicationMaster").AMListeningPort + "/api/";
                Assert.Equal("Hello", JObject.Parse(http.GetStringAsync(url + "AMOperation").Result)["name"]);

                // "Run Test" waits ten seconds before it asks for resources.
                // The selected items; the two unselected ones are not applicable.
                Func<JToken, bool> selected = task => task["runResult"].ToObject<RunResultEnum>() != RunResultEnum.NotApplicable;
                // Poll waits, about ten seconds plus read time at most, until all four tasks are
                // listed and both selected ones have reached Run Test, whose ten-second wait keeps
                // them Running while the checks are made.
                JArray tasks = Poll(() => (JArray)JObject.Parse(http.GetStringAsync(url + "Pipeline").Result)["taskRunResultList"], t => t.Count == 4 && t.Where(selected).Count(task => (string)task["context"]["currentStep"] == "Run Test") == 2);
                Assert.All(tasks.Where(selected), task => Assert.Equal(RunStateEnum.Running, task["runState"].ToObject<RunStateEnum>()));
                Assert.True(http.GetAsync(url + "Progress").Result.IsSuccessStatusCode);

                // After an empty PUT to AMOperation, the poll ends once a GET can no longer
                // connect, a failure that .Result raises as AggregateException.
                Assert.True(http.PutAsync(url + "AMOperation", new StringContent("")).Result.IsSuccessStatusCode);
                Poll(() => { try { return http.GetAsync(url + "AMOperation").Result.IsSuccessStatusCode; } catch (AggregateException) { return false; } }, up => !up);
            }
        }

        [Fact]
        public void RefusedCheckoutFailsRunTest()
        {
            using (var standIn = new StandIn())
            {
                // Another application holds every device.
                ResourceManagerService resourceManager = ServiceTests.ResourceManager(ServiceTests.NodeManager(standIn));
                Assert.True(resourceManager.RequestResourceInternal(new CheckoutResource { ApplicationId = "other", CheckoutType = CheckoutTypeEnum.ALL, ResourceUuids = { "res-bj-p600-1", "res-bj-p600-2", "res-cos-p600-1" } }).Acquired);

                using (var am = new RunningProgram(RunningProgram.ApplicationMaster, "-nmport " + standIn.Port + " -applicationId app-1"))
                {
                    Report report = standIn.Body<Report>("POST /applications/publishTestJobRunResult");
                    Assert.True(am.Process.WaitForExit(30000));

                    List<ReportTestTaskRunResult> tasks = report.ReportTestJobRunResult.TestTaskRunResults;
                    // Sorted by enum value: the two selected items end in Error and the two
                    // unselected ones are NotApplicable.
                    Assert.Equal(new[] { RunResultEnum.Error, RunResultEnum.Error, RunResultEnum.NotApplicable, RunResultEnum.NotApplicable }, tasks.Select(t => t.RunResult).OrderBy(r => r).ToArray());
                    // Copy Artifacts and Deploy Image pass; only Run Test, which asks for
                    // resources, ends in Error.
                    Assert.All(tasks.Where(t => t.RunResult == RunResultEnum.Error), task => Assert.Equal(new[] { RunResultEnum.Passed, RunResultEnum.Passed, RunResultEnum.Error }, task.ReportBlockRunResultList.Select(b => b.RunResult).ToArray()));
                    Assert.Contains("Failed to checkout resource", RunningProgram.Log(RunningProgram.ApplicationMaster));
                }
            }
        }

        [Fact]
        public void BuildWorkerPassesOnItsScriptAndShowsTheScriptsProgress()
        {
            // The build worker runs with its build output folder as working directory, so the
            // script it runs is the one in that folder; the next test gives it a folder with its
            // own script.
            string folder = Path.Combine(RunningProgram.Root, Path.GetDirectoryName(RunningProgram.BuildWorker));
            WSNMExecutionFinishedContext finished = RunBuildWorker(folder, out List<ProgressReportContext> progress);

            // The script's progress reaches the worker's /api/Progress: a value of 50 reads as 50%
            // while the run is still RUNNING.
            Assert.Contains(progress, p => p.Value == "50" && p.Percentage == "50%" && p.RunningStatus == RunningStatusEnum.RUNNING);
            Assert.Equal(RunResultEnum.Passed, finished.RunResult.RunResult);
            Assert.Equal(0, finished.RunResult.ExitCode);
            Assert.Equal("Return Passed.Test script for <" + FirstItemRow + "> has been executed succesfully", finished.RunResult.Message);
        }

        [Fact]
        public void BuildWorkerFailsWhenItsScriptExitsNonZero()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // A script that only exits with code 3 turns the worker's result into Failure with
            // that code in its message.
            File.WriteAllText(Path.Combine(folder, "pstest.ps1"), "exit 3");
            WSNMExecutionFinishedContext finished = RunBuildWorker(folder, out _);
            // The folder is removed after the worker has finished and before the asserts, so a
            // failing assert leaves no folder behind.
            Directory.Delete(folder, true);

            Assert.Equal(RunResultEnum.Failure, finished.RunResult.RunResult);
            Assert.Equal("Test script for <" + FirstItemRow + "> executed failed. The Return exit code is: 3", finished.RunResult.Message);
        }

        [Fact]
        public void TestWorkerReportsItsProgressThenItsResult()
        {
            using (var standIn = new StandIn())
            using (new RunningProgram(RunningProgram.TestWorker, "-nmport " + standIn.Port + " -applicationId app-1 -workerServiceUuid ws-by-hand"))
            {
                List<ProgressReportContext> progress = ReadProgress(standIn);
                WSNMExecutionFinishedContext finished = standIn.Body<WSNMExecutionFinishedContext>("POST /applications/workerServiceExecutionFinished");

                // Progress is sampled every 200 ms, so values can be skipped but never go back,
                // and the last one read lies between 90 and 100.
                List<int> values = progress.Select(p => int.Parse(p.Value)).ToList();
                Assert.Equal(values.OrderBy(v => v), values);
                Assert.InRange(values.Last(), 90, 100);
                Assert.Contains(progress, p => p.RunningStatus == RunningStatusEnum.RUNNING);
                Assert.Equal("ws-by-hand", finished.UuidOfWorkerService);
                Assert.Equal(-1, finished.RunResult.ExitCode);
            }
        }

        /// <summary>
        /// Each case leaves one required flag out or gives a port that is not a number; the
        /// expected text must appear in the application master's log file.
        /// </summary>
        [Theory]
        [InlineData("-applicationId app-1", "-nmport")]
        [InlineData("-nmport 1", "-applicationId")]
        [InlineData("-nmport abc -applicationId app-1", "Invalid Local Node Manager's Port:abc")]
        public void ApplicationMasterStopsOnABadCommandLineWithItsErrorLogged(string arguments, string error)
        {
            using (var am = new RunningProgram(RunningProgram.ApplicationMaster, arguments))
            {
                Assert.True(am.Process.WaitForExit(30000));
                Assert.NotEqual(0, am.Process.ExitCode);
                Assert.Contains(error, RunningProgram.Log(RunningProgram.ApplicationMaster));
            }
        }

        private static WSNMExecutionFinishedContext RunBuildWorker(string folder, out List<ProgressReportContext> progress)
        {
            using (var standIn = new StandIn())
            using (new RunningProgram(RunningProgram.BuildWorker, "-nmport " + standIn.Port + " -applicationId app-1 -workerServiceUuid ws-by-hand", folder))
            {
                progress = ReadProgress(standIn);
                return standIn.Body<WSNMExecutionFinishedContext>("POST /applications/workerServiceExecutionFinished");
            }
        }

        /// <summary>
        /// Reads the registered worker's /api/Progress until its server stops. The worker registers
        /// before its service starts, and the progress it answers until then is an error, so errors
        /// before the first answer are read past for up to five seconds.
        /// </summary>
        private static List<ProgressReportContext> ReadProgress(StandIn standIn)
        {
            // The worker's progress port comes from its registration body, which names the port
            // its server listens on.
            string url = "http://localhost:" + standIn.Body<WSNMRegisterContext>("POST /applications/registerWorkerService").ListeningPort + "/api/Progress";
            var progress = new List<ProgressReportContext>();
            int errors = 0;
            using (var http = new HttpClient())
            {
                while (true)
                {
                    try
                    {
                        progress.Add(JsonConvert.DeserializeObject<ProgressReportContext>(http.GetStringAsync(url).Result));
                    }
                    catch (AggregateException)
                    {
                        // Errors before any answer are counted, 25 of them at 200 ms apart making
                        // about five seconds; once an answer has been read, the first error means
                        // the server stopped and ends the reading.
                        if (progress.Count > 0 || ++errors == 25)
                            return progress;
                    }
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Reads up to 100 times, 100 ms apart, so for about ten seconds plus read time, and
        /// returns the first value that done accepts, or throws TimeoutException.
        /// </summary>
        internal static T Poll<T>(Func<T> read, Func<T, bool> done)
        {
            for (int i = 0; i < 100; i++)
            {
                T value = read();
                if (done(value))
                    return value;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }
    }
}
