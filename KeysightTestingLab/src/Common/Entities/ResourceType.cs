/*
 * A resource type with id, uuid, name and description that nests child types under
 * resource_type_children, forming a tree as Resource does with resource_children.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Keysight.TestingLab.Common.Entities
{
    public class ResourceType
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("resource_type_children")]
        public List<ResourceType> ResourceTypeChildren { set; get; }
    }
}
