/*
 * Bundles what a client submits: the test job, its configurations, the test plan, the queue, the
 * application, and the resource to start AM on.
 */
using System;
using System.Collections.Generic;
using Keysight.TestingLab.Common.Entities;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class ClientSubmitContext
    {
        [JsonProperty("testJob")] 
        public TestJob TestJob { set; get; }

        [JsonProperty("configurations")] 
        public List<Configuration> Configurations { set; get; }

        [JsonProperty("testPlan")] 
        public TestPlan TestPlan { set; get; }

        /// <summary>
        /// Nothing in this class ties UuidOfResourceToStartAM to ResourceToStartAM.Uuid, nor
        /// UuidOfQueue to Queue.Uuid; whoever fills the object must keep each pair consistent.
        /// </summary>
        [JsonProperty("uuidOfResourceToStartAM")]
        public String UuidOfResourceToStartAM { set; get; }

        [JsonProperty("uuidOfQueue")] 
        public String UuidOfQueue { set; get; }

        [JsonProperty("queue")] 
        public Queue Queue { set; get; }

        [JsonProperty("application")] 
        public Application Application { set; get; }

        [JsonProperty("resourceToStartAM")] 
        public Resource ResourceToStartAM { set; get; }
    }
}
