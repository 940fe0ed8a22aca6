/*
 * A lab with id, uuid, name and description that holds a list of resources. Resource has its own
 * Lab property, so a filled graph can refer in both directions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Keysight.TestingLab.Common.Entities
{
    public class Lab
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { get; set; }

        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("description")]
        public String Description { get; set; }

        [JsonProperty("resourceList")]
        public List<Resource> ResourceList { set; get; }
    }
}
