/*
 * A test suite with numeric id, name, description and uuid, listed under a TestPlan's testSuites
 * key.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class TestSuite
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }
    }
}
