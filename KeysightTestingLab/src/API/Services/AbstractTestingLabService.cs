/*
 * Base class for services: the constructor pulls the configuration and the event center out of the
 * shared service context and keeps them in fields for subclasses.
 */
using RestSharp;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.Common.Entities;


using Keysight.TestingLab.API.Results;
using Keysight.TestingLab.API.Serializer;
using System.Threading.Tasks.Dataflow;

using log4net;

namespace Keysight.TestingLab.API.Services
{
    public abstract class AbstractTestingLabService
    {
        protected TestingLabServiceContext testingLabServiceContext;
        protected ConfigurationContext configuration;
        protected IRestClient restClient;

        internal Events.IEventCenter eventCenter;

        /// <summary>
        /// Write-only; subclasses read the restClient field, which stays null until this is set.
        /// </summary>
        public IRestClient RestClient
        {
            set
            {
                restClient = value;
            }
        }

        public AbstractTestingLabService(TestingLabServiceContext testingLabServiceContext)
        {
            this.testingLabServiceContext = testingLabServiceContext;
            // Both lookups run once, here, so the fields keep whatever the context held at
            // construction.
            configuration = testingLabServiceContext.GetService<ConfigurationContext>();
            eventCenter = this.testingLabServiceContext.GetService<Events.IEventCenter>();
        }
    }

}
