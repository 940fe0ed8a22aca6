/*
 * A test case identified by a numeric id, a uuid and a name.
 */
using System;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Entities
{
    public class TestCase
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }
    }
}
