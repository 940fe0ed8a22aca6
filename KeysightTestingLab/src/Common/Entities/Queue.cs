/*
 * A queue of test jobs with id, uuid, name, description, an Int32 priority and a default-queue
 * flag. TestJob holds a Queue reference, so a queue whose jobs point back to it forms a loop when
 * serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Entities
{
    public class Queue
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("testJobs")]
        public List<TestJob> TestJobs { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("priority")]
        public Int32 Priority { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("isDefaultQueue")]
        public Boolean IsDefaultQueue { set; get; }
    }
}
