/*
 * Runs a single test task for a worker service. It reads the start context for the test plan and
 * the assigned matrix index, formats that configuration row as tab-separated text, and starts a
 * PowerShell script with a local URL built from the configured listening port. The script's exit
 * code decides the result: zero passes, anything else fails, and the row is echoed in the result
 * message. Helper methods build the same tab-separated row and can write it into a uniquely named
 * text file in the current directory.
 */
using Keysight.TestingLab.API;
using Keysight.TestingLab.Common.Contexts;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using log4net;
using System.Reflection;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;

namespace Keysight.TestingLab.BuildWorkerService.Example
{
    /// <summary>
    /// AbstractTestingLabWorkerService Example
    /// </summary>
    public class HPPBuildWorkerService : AbstractTestingLabWorkerService
    {
        /// <summary>
        /// log4net instance which was used for client logging. 
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
     
        // Entry point, the actual task run
        public override WSRunResult Run()
        {
            // Runs one assigned task: logs the chosen configuration row, launches pstest.ps1 and
            // maps its exit code to Passed or Failure.
            log.Info("In Run");
            log.Info("HPPBuildWorkerService.Run() Started");
            // The start context supplies both the test plan and the index of the matrix item
            // assigned to this task, and both feed the row printed below.
            AMRMStartWSContext amStartWSContext = TestingLabServiceContext.GetService<AMRMStartWSContext>();

            log.Info("Configuration Item in Assigned Test Task: ");
            // For example, index 3 on a selected item with two elements whose chosen indices are 0
            // and 2 yields "3\tSelected\t", then entry 0 of the first configuration's list and
            // entry 2 of the second's, each followed by a tab.
            string configurationRow = PrintTestPlanSelectedConfigurationMatrixItem(amStartWSContext.Csc.TestPlan, amStartWSContext.SelectedConfigurationMatrixIndex);
            log.Info(configurationRow);

            // Reports zero progress before the script is launched.
            UpdateProgress(0);



            log.Info("HPPTestWorkerService.Run() Started");

            ConfigurationContext cc = TestingLabServiceContext.GetService<ConfigurationContext>();
            if (cc != null)
                log.Info(cc.LocalNodeManagerPort);

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "powershell.exe";
            psi.Arguments = String.Format("-executionpolicy unrestricted \"{0}\" -WorkerServiceUrl {1} -UpdateProgressUrl {2}", @".\pstest.ps1", "http://localhost:" + cc.ListeningPort, "/api/Progress");
            using Process p = Process.Start(psi);
            // Blocks with no timeout until the script ends, so that its exit code can be read.
            p.WaitForExit();
            WSRunResult wsr = new WSRunResult();
            // Only exit code 0 counts as Passed. Any other code, including a negative one, is
            // Failure and is copied into the message.
            if (p.ExitCode == 0)
            {
                wsr.RunResult = RunResultEnum.Passed;
                wsr.ExitCode = p.ExitCode;
                wsr.Message = String.Format("Return Passed.Test script for <{0}> has been executed succesfully", configurationRow);
                return wsr;
            }
            else
            {
                wsr.RunResult = RunResultEnum.Failure;
                wsr.ExitCode = p.ExitCode;
                wsr.Message = String.Format("Test script for <{0}> executed failed. The Return exit code is: {1}", configurationRow, p.ExitCode);
                return wsr;

            }
        }

        /// <summary>
        /// Loops until it finds a name not yet on disk. Each name is "ReceivedConfiguration" plus a
        /// random file name, with the random name's extension replaced by .txt, in the current
        /// directory.
        /// </summary>
        private string GetFileName()
        {
            while (true)
            {
                string fileName = Path.Combine(Directory.GetCurrentDirectory(), "ReceivedConfiguration" + Path.GetRandomFileName());
                fileName = Path.ChangeExtension(fileName, ".txt");

                if (File.Exists(fileName) == false)// --> file name doesn't exist
                {
                    return fileName;
                }
            }
        }

        /// <summary>
        /// Builds the same tab-separated row as PrintTestPlanSelectedConfigurationMatrixItem and
        /// writes it after a header naming the file. Any exception is logged with its stack trace
        /// and turned into a false return.
        /// </summary>
        private bool SaveConfInfoToFile(TestPlan testPlan, int i, string fileName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Table Header
                sb.Append(i.ToString() + "\t");
                sb.Append((testPlan.SelectedConfigurationMatrixItems[i].IsSelected == true ? "Selected" : "Unselected") + "\t");

                for (int j = 0; j < testPlan.SelectedConfigurationMatrixItems[i].SelectedConfigurationMatrixItemElements.Count; j++)
                {
                    sb.Append(testPlan.SelectedConfigurations[j].Configuration.AvailableList[testPlan.SelectedConfigurationMatrixItems[i].SelectedConfigurationMatrixItemElements[j].CurrentSelectedIndex] + "\t");
                }

                // CreateNew throws if the file already exists, which lands in the catch and
                // returns false, so the name should come from GetFileName.
                using (FileStream fileStream = new FileStream(fileName, FileMode.CreateNew))
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.WriteLine("FileName: " + fileName);
                    writer.WriteLine("");
                    writer.WriteLine("Received Configuraion Item");
                    writer.WriteLine(sb.ToString());
                }

                return true;
            }
            catch (Exception e)
            {
                log.Info(e.Message);
                log.Info(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Column j uses the j-th selected configuration's available list, indexed by the current
        /// index of the item's j-th element. The two lists must line up and each index must be in
        /// range, or an exception is thrown.
        /// </summary>
        private string PrintTestPlanSelectedConfigurationMatrixItem(TestPlan testPlan, int i)
        {

            StringBuilder sb = new StringBuilder();

            // Table Header
            sb.Append(i.ToString() + "\t");
            sb.Append((testPlan.SelectedConfigurationMatrixItems[i].IsSelected == true ? "Selected" : "Unselected") + "\t");

            for (int j = 0; j < testPlan.SelectedConfigurationMatrixItems[i].SelectedConfigurationMatrixItemElements.Count; j++)
            {
                sb.Append(testPlan.SelectedConfigurations[j].Configuration.AvailableList[testPlan.SelectedConfigurationMatrixItems[i].SelectedConfigurationMatrixItemElements[j].CurrentSelectedIndex] + "\t");
            }

            return sb.ToString();
        }

    }
}
