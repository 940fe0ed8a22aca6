// Stand-in for the node manager and the resource manager, the servers that start this project's
// programs and command the lab's machines; they are not part of this project. This small console
// program plays both on one port (its first argument): it answers the routes that the library calls,
// takes its job from submission.json and its labs from labs.json beside it, starts worker services
// when the application master asks, sends the callbacks to the application master's
// /api/EventCenter, and prints each request it gets (the report is the body of
// publishTestJobRunResult).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Keysight.TestingLab.API.Contexts;
using Keysight.TestingLab.Common.Constants;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Stubs.NodeManager
{
    class Program
    {
        static readonly Dictionary<string, AMRMStartWSContext> startedWorkers = new Dictionary<string, AMRMStartWSContext>();
        static readonly HashSet<string> checkedOut = new HashSet<string>();
        static string port;
        static ClientSubmitContext submission;
        static string labs;
        static string amListeningPort;

        static void Main(string[] args)
        {
            port = args[0];
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            submission = JsonConvert.DeserializeObject<ClientSubmitContext>(File.ReadAllText(Path.Combine(folder, "submission.json")));
            labs = File.ReadAllText(Path.Combine(folder, "labs.json"));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Node manager and resource manager stand-in listening at http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
        }

        static void Serve(HttpListenerContext context)
        {
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string route = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                Console.WriteLine(route + " " + body);
                string answer = "";
                Action then = null;
                switch (route)
                {
                    case "POST /applications/registerApplicationMaster":
                        amListeningPort = JsonConvert.DeserializeObject<AMNMContext>(body).AMListeningPort;
                        answer = JsonConvert.SerializeObject(submission);
                        break;
                    case "GET /applications/getResourceManagerUrl":
                        answer = "localhost:" + port;
                        break;
                    case "POST /applications/registerWorkerService":
                        answer = JsonConvert.SerializeObject(StartContextOf(JsonConvert.DeserializeObject<WSNMRegisterContext>(body).WorkerServiceUuid));
                        break;
                    case "POST /applications/startWS":
                        StartWorker(JsonConvert.DeserializeObject<AMRMStartWSContext>(body));
                        break;
                    case "POST /applications/workerServiceExecutionFinished":
                        var finished = JsonConvert.DeserializeObject<WSNMExecutionFinishedContext>(body);
                        then = () => CallBack(finished.Uuid, new StartWSResponseContext { Uuid = finished.Uuid, RunResult = finished.RunResult, UuidOfWorkerService = finished.UuidOfWorkerService, ApplicationId = finished.ApplicationId });
                        break;
                    case "GET /labs":
                        answer = labs;
                        break;
                    case "PUT /applications/checkout":
                        var checkout = JsonConvert.DeserializeObject<CheckoutResource>(body);
                        string granted = Checkout(checkout);
                        checkout.Acquired = granted != null;
                        answer = JsonConvert.SerializeObject(checkout);
                        then = () => CallBack(checkout.Uuid, new CheckoutResponse { Uuid = checkout.Uuid, ApplicationId = checkout.ApplicationId, ResourceUuid = granted, Acquired = checkout.Acquired });
                        break;
                    case "PUT /applications/checkin":
                        lock (checkedOut)
                            checkedOut.Remove(JsonConvert.DeserializeObject<CheckinResource>(body).ResourceUuid);
                        break;
                    case "POST /applications/publishTestJobRunResult":
                    case "POST /applications/applicationMasterExecutionFinished":
                        break;
                    case "GET /applications/environment":
                        answer = JsonConvert.SerializeObject(new NMEnvironmentContext { WorkingDirectory = Environment.CurrentDirectory, Version = VersionConstants.VersionString });
                        break;
                    case "GET /applications/shutdown":
                        then = () => Environment.Exit(0);
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = answer.StartsWith("{") || answer.StartsWith("[") ? "application/json" : "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                then?.Invoke();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// The context that startWS kept for this worker; for a worker started by hand, matrix item 0
        /// of the submission.
        /// </summary>
        static AMRMStartWSContext StartContextOf(string workerServiceUuid)
        {
            lock (startedWorkers)
            {
                if (workerServiceUuid != null && startedWorkers.TryGetValue(workerServiceUuid, out AMRMStartWSContext started))
                    return started;
            }
            AMRMStartWSContext context = AMRMStartWSContext.GetBuilder().WithClientSubmitContext(submission).WithTestConfigurationIndex(0).Build();
            context.WorkerServiceUuid = workerServiceUuid;
            return context;
        }

        /// <summary>
        /// Runs the worker service's command (a launcher, then the program, relative to this
        /// stand-in's folder of start) in the program's folder.
        /// </summary>
        static void StartWorker(AMRMStartWSContext context)
        {
            WorkerService workerService = context.Csc.Application.WorkerServiceList.First(ws => ws.Uuid == context.WorkerServiceInfo);
            lock (startedWorkers)
                startedWorkers[context.WorkerServiceUuid] = context;
            string[] words = workerService.WorkerServiceCmd.Split(' ');
            string program = Path.GetFullPath(words[words.Length - 1]);
            words[words.Length - 1] = "\"" + program + "\"";
            string arguments = string.Join(" ", words.Skip(1)) + " -nmport " + port + " -applicationId " + context.Csc.TestJob.ApplicationId + " -workerServiceUuid " + context.WorkerServiceUuid;
            Process.Start(new ProcessStartInfo(words[0], arguments) { WorkingDirectory = Path.GetDirectoryName(program), UseShellExecute = false });
        }

        /// <summary>
        /// Grants the first listed resource that is free (ALL: every one, only if all are free) and
        /// returns its uuid, or null to refuse.
        /// </summary>
        static string Checkout(CheckoutResource request)
        {
            lock (checkedOut)
            {
                List<string> free = request.ResourceUuids.Where(uuid => !checkedOut.Contains(uuid)).ToList();
                if (free.Count == 0 || (request.CheckoutType == CheckoutTypeEnum.ALL && free.Count < request.ResourceUuids.Count))
                    return null;
                checkedOut.UnionWith(request.CheckoutType == CheckoutTypeEnum.ALL ? free : free.Take(1));
                return free[0];
            }
        }

        static void CallBack(string uuid, object context)
        {
            if (uuid == null || amListeningPort == null)
                return;
            string message = JsonConvert.SerializeObject(new EventMessageContext { Uuid = uuid, Context = JsonConvert.SerializeObject(context) });
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString("http://localhost:" + amListeningPort + "/api/EventCenter", "PUT", message);
            }
        }
    }
}
