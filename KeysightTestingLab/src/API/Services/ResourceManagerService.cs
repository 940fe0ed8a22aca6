/*
 * Client for a resource manager REST service: it lists labs with their resource trees, checks
 * resources in and out, and asks for a worker service to start. Checkout and worker-service start
 * are two-step. Each async method first registers an event to get a uuid and puts that uuid into
 * the request body. It then sends the request synchronously through restClient and awaits the
 * event's task, which completes when the event center receives a reply carrying that uuid. When
 * the send fails, the method feeds a local failure reply into the same event so that the await
 * still ends. Resources from GetLabs get links back to their lab and parent before being returned
 * as a tree or as a flat list.
 */
using System.Collections.Generic;
using System.Linq;
using Keysight.TestingLab.API.Contexts;
using Keysight.TestingLab.API.Serializer;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Enums;
using RestSharp;
using log4net;
using System.Reflection;
using Keysight.TestingLab.API.Services.Events;
using System.Threading.Tasks;
using System.Threading;
using Keysight.TestingLab.Common.ExtensionMethods;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API.Services
{
    public class ResourceManagerService : AbstractTestingLabService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string resourceManagerUrl;
        public string ResourceManagerUrl
        {
            get { return resourceManagerUrl; }
        }

        /// <summary>
        /// Returns whether the request went through. Its outcome comes through the callback event
        /// whose key StartWSAsync put into context.Uuid.
        /// </summary>
        private bool StartWS(AMRMStartWSContext context)
        {
            var req = new RestRequest("/applications/startWS", Method.POST)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = NewtonsoftJsonSerializer.Default,
            };

            req.AddBody(context);

            // Only IsSuccessful is used from this response; the outcome itself arrives through the
            // event.
            var response = restClient.Execute<CheckoutResource>(req);
            return response.IsSuccessful;
        }

        public ResourceManagerService(TestingLabServiceContext testingLabServiceContext, RestClient restClient) : base(testingLabServiceContext)
        {
            this.restClient = restClient;
        }

        public bool CheckinResourceInternal(CheckinResource context)
        {
            var req = new RestRequest("/applications/checkin", Method.PUT)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = NewtonsoftJsonSerializer.Default,
            };

            req.AddBody(context);

            // Checkin involves no event, so the HTTP success flag is the whole result.
            return restClient.Execute(req).IsSuccessful;
        }
        
        /// <summary>
        /// Sends the checkout and blocks on the HTTP call. The value returned is the immediate
        /// reply body, or null when the request failed or was refused. The checkout result itself
        /// arrives later through the registered event.
        /// </summary>
        public CheckoutResource RequestResourceInternal(CheckoutResource requestResource)
        {
            var req = new RestRequest("/applications/checkout", Method.PUT)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = NewtonsoftJsonSerializer.Default,
            };
            req.AddBody(requestResource);
            log.Info("RequestResourceInternal Started");
            var response = restClient.Execute<CheckoutResource>(req);
            log.Info("RequestResourceInternal Finished");
            // A transport error or a non-success status yields null, which the callers treat as
            // not acquired.
            return response.IsSuccessful ? response.Data : null;
        }

        /// <summary>
        /// Checkout a single resource asynchronously
        /// </summary>
        /// <param name="resource">The resource requested</param>
        public async Task<CheckoutResponse> CheckoutAsync(Resource resource)
        {
            var checkoutEvent = new CheckoutEvent();

            log.Info($"{Thread.CurrentThread.ManagedThreadId}: RegisterEvent Started");
            // Registered before the request is sent, so a reply that arrives during the HTTP call
            // already finds its handler.
            var uuid = eventCenter.RegisterEvent(checkoutEvent);
            log.Info($"{Thread.CurrentThread.ManagedThreadId}: RegisterEvent Finished");


            var request = CheckoutResourceBuilder(CheckoutTypeEnum.SINGLE, resource);
            // The uuid travels in the request so the reply can be routed back to this event.
            request.Uuid = uuid;
            // A failed or refused request brings no callback, so it completes the event as not
            // acquired.
            if (this.RequestResourceInternal(request) == null)
                eventCenter.MessageReceived(new EventMessageContext { Uuid = uuid, Context = JsonConvert.SerializeObject(new CheckoutResponse { Uuid = uuid, Acquired = false }) });

            // Waits until a reply with this uuid reaches the event center; nothing in this method
            // bounds the wait.
            return await checkoutEvent.GetTask();
        }

        public bool Checkin(Resource resource)
        {
            CheckinResource context = new CheckinResource();

            context.ResourceUuid = resource.Uuid;
            // Uses the configuration last loaded by CheckoutResourceBuilder.
            context.ApplicationId = configuration.ApplicationId;

            return CheckinResourceInternal(context);
        }

        internal CheckoutResource CheckoutResourceBuilder(CheckoutTypeEnum type, params Resource[] resourceList)
        {
            CheckoutResource request = new CheckoutResource();

            // Reloads the configuration on every build, so the ApplicationId is current.
            configuration = testingLabServiceContext.GetService<ConfigurationContext>();

            request.ApplicationId = configuration.ApplicationId;

            // An empty resource list throws ArgumentException.
            if (resourceList.Length != 0)
            {
                switch (type)
                {
                    // SINGLE sends only the first resource; for example, three resources passed
                    // with SINGLE yield one uuid. ALL and ANY send every uuid.
                    case CheckoutTypeEnum.SINGLE:
                        request.ResourceUuids.Add(resourceList[0].Uuid);
                        request.CheckoutType = CheckoutTypeEnum.SINGLE;
                        break;
                    case CheckoutTypeEnum.ALL:
                        request.ResourceUuids.AddRange(resourceList.Select(r => r.Uuid));
                        request.CheckoutType = CheckoutTypeEnum.ALL;
                        break;
                    case CheckoutTypeEnum.ANY:
                        request.ResourceUuids.AddRange(resourceList.Select(r => r.Uuid));
                        request.CheckoutType = CheckoutTypeEnum.ANY;
                        break;
                }
            }
            else
            {
                throw new System.ArgumentException();
            }

            return request;
        }

        public async Task<CheckoutResponse> CheckoutAnyAsync(List<Resource> duts)
        {
            var checkoutEvent = new CheckoutEvent();
            // Same flow as CheckoutAsync, but the request offers all the given resources with type
            // ANY.
            var uuid = eventCenter.RegisterEvent(checkoutEvent);

            var request = CheckoutResourceBuilder(CheckoutTypeEnum.ANY, duts.ToArray());
            request.Uuid = uuid;
            if (this.RequestResourceInternal(request) == null)
                eventCenter.MessageReceived(new EventMessageContext { Uuid = uuid, Context = JsonConvert.SerializeObject(new CheckoutResponse { Uuid = uuid, Acquired = false }) });

            return await checkoutEvent.GetTask();
        }

        public List<Lab> GetLabs()
        {
            var req = new RestRequest("/labs", Method.GET)
            {
                JsonSerializer = NewtonsoftJsonSerializer.Default,
            };

            var response = restClient.Execute<List<Lab>>(req);

            // Data is returned without checking IsSuccessful; GetEnumerableResources guards
            // against a null list.
            return response.Data;
        }

        private IEnumerable<Resource> GetEnumerableResources()
        {
            var labs = GetLabs();

            if (labs == null)
            {
                log.Error("labs is null");
                return Enumerable.Empty<Resource>();
            }

            log.Info("lab count:" + labs.Count);

            // For each lab, the lambda sets every visited resource's Lab and each child's Parent,
            // then returns the children for Traverse.
            labs.ForEach((r) =>
            {
                // Labs without a resource list are logged and skipped here, and they are filtered
                // out again below.
                if (r.ResourceList == null)
                {
                    log.Error("r.ResourceList is null");
                    return;
                }

                r.ResourceList.Traverse((res) =>
                {
                    res.Lab = r;

                    if (res.ResourceChildren != null)
                    {
                        res.ResourceChildren.ForEach(
                            (child) =>
                            child.Parent = res
                        );
                    }

                    return res.ResourceChildren;
                });
            });

            // Yields only each lab's top-level resources, concatenated; children stay nested under
            // them.
            return labs.Where((lab) => lab.ResourceList != null).SelectMany((lab) => lab.ResourceList);
        }

        public async Task<StartWSResponseContext> StartWSAsync(AMRMStartWSContext aMRMStartWSContext, TestTaskContext context)
        {
            // The context is marked before the request is sent, even if the start later fails.
            context.UsingWS = true;
            // for future reference, but don't really need
            context.WorkerServiceUuid = aMRMStartWSContext.WorkerServiceUuid;

            var startWSEvent = new StartWSEvent();
            var uuid = eventCenter.RegisterEvent(startWSEvent);

            // Carries the uuid in the request body so the reply can be matched to this event.
            aMRMStartWSContext.Uuid = uuid;

            log.Info("Starting Worker Server Async");
            // A failed request brings no callback, so it completes the event with the default
            // run result, Error.
            if (!StartWS(aMRMStartWSContext))
                eventCenter.MessageReceived(new EventMessageContext { Uuid = uuid, Context = JsonConvert.SerializeObject(new StartWSResponseContext { Uuid = uuid, RunResult = new WSRunResult() }) });
            // Logged whether the request succeeded or a local failure reply was fed in.
            log.Info("Finished sending StartWSContext for uuid: " + uuid);

            return await startWSEvent.GetTask();
        }

        public List<Resource> GetResourcesTree()
        {
            // Returns the top-level resources, each still holding its children.
            return GetEnumerableResources().ToList();
        }

        public List<Resource> GetResources()
        {
            // Returns a flat list built by expanding each resource's ResourceChildren, with the
            // lab and parent links already set.
            return GetEnumerableResources().Flatten((res) => res.ResourceChildren).ToList();
        }
    }
}
