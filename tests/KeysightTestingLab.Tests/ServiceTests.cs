/*
 * Tests for the node manager, the resource manager, the internal REST server and the event center.
 * They share the TestingLabServiceContext singleton, so each test clears it and adds the services
 * it needs before building the service under test. The StandIn-based tests pass its port to the
 * NodeManager helper as a parsed command line, and ResourceManager then reads its REST address
 * from that node manager. A CheckoutEvent's task is completed by a PUT to /api/EventCenter
 * carrying the event's uuid, as the event-center test shows, and Within caps every such wait at 30
 * seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Keysight.TestingLab.API;
using Keysight.TestingLab.API.Contexts;
using Keysight.TestingLab.API.RestServer;
using Keysight.TestingLab.API.Services;
using Keysight.TestingLab.API.Services.Events;
using Keysight.TestingLab.Common.Constants;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using Keysight.TestingLab.Common.ExtensionMethods;
using Newtonsoft.Json;
using Xunit;

namespace Keysight.TestingLab.Tests
{
    /// <summary>
    /// xUnit runs the tests of one class one after another by default, so clearing the shared
    /// context at the start of each test does not race with another test in this class.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The node manager service as ApplicationMasterRunner joins it, from the command line.
        /// </summary>
        internal static LocalNodeManagerService NodeManager(StandIn standIn, params string[] flags)
        {
            // The context is reset and filled before InitializeLocalNodeManagerService runs, so
            // the service sees only these options and this event center.
            TestingLabServiceContext context = TestingLabServiceContext.Instance;
            context.Clear();
            context.AddService(AppOptions.Parse(new[] { "program.exe", "-nmport", standIn.Port.ToString(), "-applicationId", "app-1" }.Concat(flags).ToArray()));
            context.AddService<IEventCenter>(new EventCenter());
            return ApplicationMasterRunner.InitializeLocalNodeManagerService(standIn.Port.ToString());
        }

        /// <summary>
        /// The resource manager service at the url that the node manager gives.
        /// </summary>
        internal static ResourceManagerService ResourceManager(LocalNodeManagerService nodeManager)
        {
            return new ResourceManagerService(TestingLabServiceContext.Instance, RestClientBuilder.Build("http://" + nodeManager.GetResourceManagerServiceUrl()));
        }

        [Fact]
        public void ResourceQueriesGiveTheLabsTheTreeAndTheLinkedFlatList()
        {
            using (var standIn = new StandIn())
            {
                ResourceManagerService resourceManager = ResourceManager(NodeManager(standIn));

                Assert.Equal(new[] { "Beijing Lab", "Cos VM Lab" }, resourceManager.GetLabs().Select(l => l.Name));
                List<Resource> tree = resourceManager.GetResourcesTree();
                Assert.Equal(new[] { "BJ Image Host", "Cos VM Host" }, tree.Select(r => r.Name));
                // The first root has three children, so the Beijing lab holds 1 + 3 = 4 resources,
                // which matches the count checked below.
                Assert.Equal(3, tree[0].ResourceChildren.Count);

                List<Resource> flat = resourceManager.GetResources();
                // Six in all means the Cos VM lab holds the other two: its host and P600-VM-01.
                Assert.Equal(6, flat.Count);
                Assert.All(flat, r => Assert.NotNull(r.Lab));
                Resource device = flat.GetResourcesByName("P600-VM-01").Single();
                Assert.Equal("Cos VM Lab", device.Lab.Name);
                Assert.Equal("Cos VM Host", device.Parent.Name);
                Assert.Equal(4, flat.GetResourcesInLab("Beijing Lab").Count);
                List<Resource> firstSlots = flat.GetResourcesByMetadata(new Dictionary<string, string> { { "model", "P600" }, { "slot", "1" } });
                // The names are sorted so the check does not depend on the order in which matches
                // are returned.
                Assert.Equal(new[] { "P600-BJ-01", "P600-VM-01" }, firstSlots.Select(r => r.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void CheckoutAndCheckinCompleteThroughTheCallbacks()
        {
            using (var standIn = new StandIn())
            {
                LocalNodeManagerService nodeManager = NodeManager(standIn);
                // The server is started before the application master registers and stays up for
                // every checkout below.
                InternalRestServer server = StartServer();
                try
                {
                    nodeManager.RegisterApplicationMaster();
                    ResourceManagerService resourceManager = ResourceManager(nodeManager);
                    List<Resource> devices = resourceManager.GetResources().Where(r => r.Name.StartsWith("P600")).ToList();

                    // Trace: devices[0] is acquired, a second checkout of it is refused,
                    // CheckoutAny then yields devices[1] because devices[0] is held, and after the
                    // checkin devices[0] is free and returned again. At least two P600 devices are
                    // needed.
                    CheckoutResponse single = Within(resourceManager.CheckoutAsync(devices[0]));
                    Assert.True(single.Acquired);
                    Assert.Equal(devices[0].Uuid, single.ResourceUuid);
                    Assert.False(Within(resourceManager.CheckoutAsync(devices[0])).Acquired);
                    Assert.Equal(devices[1].Uuid, Within(resourceManager.CheckoutAnyAsync(devices)).ResourceUuid);
                    resourceManager.Checkin(devices[0]);
                    Assert.Equal(devices[0].Uuid, Within(resourceManager.CheckoutAnyAsync(devices)).ResourceUuid);
                }
                finally
                {
                    // Stopping in finally frees the server even when an assertion above fails.
                    server.Stop();
                }
            }
        }

        [Fact]
        public void ResourceManagerCallsEndWhenItAnswersALabWithoutResourcesOrRefuses()
        {
            TestingLabServiceContext context = TestingLabServiceContext.Instance;
            context.Clear();
            context.AddService(new ConfigurationContext { ApplicationId = "app-1" });
            context.AddService<IEventCenter>(new EventCenter());
            using (var labs = new FixedAnswer(200, "[{\"name\":\"New Lab\"}]"))
            {
                // A status-200 answer naming one lab with no resources gives empty lists for both
                // queries.
                Assert.Empty(labs.ResourceManager.GetResourcesTree());
                Assert.Empty(labs.ResourceManager.GetResources());
            }
            using (var refusing = new FixedAnswer(503, "{\"message\":\"refused\"}"))
            {
                var device = new Resource { Uuid = "res-1" };
                // With a 503 answer, each call ends with a negative result: not acquired, an Error
                // run result, or false from Checkin.
                Assert.False(Within(refusing.ResourceManager.CheckoutAsync(device)).Acquired);
                Assert.False(Within(refusing.ResourceManager.CheckoutAnyAsync(new List<Resource> { device })).Acquired);
                Assert.Equal(RunResultEnum.Error, Within(refusing.ResourceManager.StartWSAsync(new AMRMStartWSContext(), new TestTaskContext())).RunResult.RunResult);
                Assert.False(refusing.ResourceManager.Checkin(device));
            }
        }

        [Fact]
        public void InternalRestServerStartsAgainAfterAStopAndStaysDownWhenNoPortIsFree()
        {
            TestingLabServiceContext context = TestingLabServiceContext.Instance;
            context.Clear();
            context.AddService(new ConfigurationContext());
            InternalRestServer server = StartServer();
            server.Stop();
            // The same instance is stopped, polled until down, started again and polled until up,
            // and must then answer a GET on /api/AMOperation.
            ProgramTests.Poll(() => server.IsRunning, running => !running);
            server.Start();
            ProgramTests.Poll(() => server.IsRunning, running => running);
            using (var http = new HttpClient())
                Assert.True(http.GetAsync("http://localhost:" + server.Port + "/api/AMOperation").Result.IsSuccessStatusCode);
            server.Stop();

            // Every port of the range is taken: the start fails after its tries, and this process
            // goes on.
            var taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            int port = ((IPEndPoint)taken.LocalEndpoint).Port;
            var refused = new InternalRestServer(new ConfigurationContext { StartPort = port, EndPort = port + 1 });
            refused.Start();
            // The wait gives Start time to go through its tries before IsRunning is checked.
            Thread.Sleep(6000);
            Assert.False(refused.IsRunning);
            taken.Stop();
        }

        [Fact]
        public void EventCenterControllerCompletesTheWaitingEventAndIgnoresUnknownUuids()
        {
            TestingLabServiceContext context = TestingLabServiceContext.Instance;
            context.Clear();
            context.AddService(new ConfigurationContext());
            var eventCenter = new EventCenter();
            context.AddService<IEventCenter>(eventCenter);
            InternalRestServer server = StartServer();
            try
            {
                var checkout = new CheckoutEvent();
                // RegisterEvent returns the uuid that a later PUT must carry to reach this event.
                string uuid = eventCenter.RegisterEvent(checkout);
                string url = "http://localhost:" + server.Port + "/api/EventCenter";
                using (var http = new HttpClient())
                {
                    // An unknown uuid still gets a success status but completes nothing.
                    Assert.True(Put(http, url, "unknown", "{}").IsSuccessStatusCode);
                    Assert.False(checkout.GetTask().IsCompleted);
                    // The CheckoutResponse is serialized into the Context string, which Put then
                    // serializes again inside the message.
                    Assert.True(Put(http, url, uuid, JsonConvert.SerializeObject(new CheckoutResponse { ResourceUuid = "res-1", Acquired = true })).IsSuccessStatusCode);
                }
                CheckoutResponse response = Within(checkout.GetTask());
                Assert.True(response.Acquired);
                Assert.Equal("res-1", response.ResourceUuid);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NodeManagerGivesItsEnvironmentAndShutsDown()
        {
            using (var standIn = new StandIn())
            {
                LocalNodeManagerService nodeManager = NodeManager(standIn);

                NMEnvironmentContext environment = nodeManager.GetEnvironment();
                Assert.Equal(RunningProgram.Root, environment.WorkingDirectory);
                Assert.Equal(VersionConstants.VersionString, environment.Version);
                nodeManager.Shutdown();
                Assert.True(standIn.Program.Process.WaitForExit(10000));
            }
        }

        [Fact]
        public void DebugFlagSkipsRegistration()
        {
            using (var standIn = new StandIn())
            {
                LocalNodeManagerService nodeManager = NodeManager(standIn, "-debug");

                nodeManager.RegisterApplicationMaster();
                nodeManager.RegisterWorkerService();
                // The context was cleared in NodeManager, so either context found here could only
                // have come from the two register calls.
                Assert.Null(TestingLabServiceContext.Instance.GetService<ClientSubmitContext>());
                Assert.Null(TestingLabServiceContext.Instance.GetService<AMRMStartWSContext>());
            }
        }

        private static InternalRestServer StartServer()
        {
            // The caller must add a ConfigurationContext before calling this.
            ConfigurationContext configuration = TestingLabServiceContext.Instance.GetService<ConfigurationContext>();
            var server = new InternalRestServer(configuration);
            server.Start();
            // ListeningPort stays null until the server is listening, so polling it waits out the
            // asynchronous start; the caller must stop the returned server.
            ProgramTests.Poll(() => configuration.ListeningPort, port => port != null);
            Assert.True(server.IsRunning);
            return server;
        }

        private static HttpResponseMessage Put(HttpClient http, string url, string uuid, string context)
        {
            // The message is JSON whose Context field is itself a JSON string, as the event-center
            // endpoint reads it.
            string message = JsonConvert.SerializeObject(new EventMessageContext { Uuid = uuid, Context = context });
            return http.PutAsync(url, new StringContent(message, Encoding.UTF8, "application/json")).Result;
        }

        private static T Within<T>(Task<T> task)
        {
            // A timeout fails the test with "no callback" instead of blocking; Result rethrows a
            // faulted task's error wrapped in an AggregateException.
            Assert.True(task.Wait(30000), "no callback");
            return task.Result;
        }
    }
}
