using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Keysight.TestingLab.API;
using Keysight.TestingLab.API.Services;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Keysight.TestingLab.Tests
{
    /// <summary>
    /// A built program started with mono from the repository root, as the README starts it; its
    /// printed lines are read as they come, and it is killed on Dispose if it still runs.
    /// </summary>
    sealed class RunningProgram : IDisposable
    {
        public const string ApplicationMaster = "KeysightTestingLabApplicationMaster/bin/Debug/net48/KeysightTestingLabApplicationMaster.exe";
        public const string BuildWorker = "KeysightTestingLabBuildWorkerService/bin/Debug/net48/KeysightTestingLabBuildWorkerService.exe";
        public const string TestWorker = "KeysightTestingLabTestWorkerService/bin/Debug/net48/KeysightTestingLabTestWorkerService.exe";
        public static readonly string Root = FindRoot();

        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly Process Process;

        public RunningProgram(string program, string arguments, string workingDirectory = null)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, program) + "\" " + arguments)
            {
                WorkingDirectory = workingDirectory ?? Root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process = Process.Start(start);
            Process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            Process.BeginOutputReadLine();
        }

        /// <summary>
        /// Waits for the next printed line that starts with start, passing over the others, and
        /// returns the rest of it.
        /// </summary>
        public string Line(string start, int seconds = 120)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (lines.TryTake(out string line, (int)Math.Max(0, (deadline - DateTime.Now).TotalMilliseconds)))
            {
                if (line.StartsWith(start))
                    return line.Substring(start.Length).Trim();
            }
            throw new TimeoutException("No line starting with " + start);
        }

        public T Body<T>(string route) => JsonConvert.DeserializeObject<T>(Line(route));

        /// <summary>
        /// The program's log4net file, which its LogConfiguration puts at ..\Logs beside it.
        /// </summary>
        public static string Log(string program) => File.ReadAllText(Path.Combine(Root, Path.GetDirectoryName(program), "..", "Logs", "EventLog.txt"));

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill();
        }

        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "KeysightTestingLab.slnx")))
                folder = folder.Parent;
            return folder.FullName;
        }
    }

    /// <summary>
    /// The node manager and resource manager stand-in of stubs/, on a free port.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        public readonly int Port = FreePort();
        public readonly RunningProgram Program;

        public StandIn()
        {
            Program = new RunningProgram("stubs/NodeManager/bin/Debug/net48/NodeManager.exe", Port.ToString());
            Program.Line("Node manager and resource manager stand-in listening", 30);
        }

        public T Body<T>(string route) => Program.Body<T>(route);

        public void Dispose() => Program.Dispose();

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// A resource manager on a free port that answers every request with one status and body.
    /// </summary>
    sealed class FixedAnswer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly ResourceManagerService ResourceManager;

        public FixedAnswer(int status, string body)
        {
            string url = "http://localhost:" + StandIn.FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            ResourceManager = new ResourceManagerService(TestingLabServiceContext.Instance, RestClientBuilder.Build(url));
        }

        public void Dispose() => listener.Close();
    }
}
