/*
 * A node in a resource tree, with a type, string metadata, child resources, test jobs, status
 * events, an optional node manager, a lab, and the CanStartAM and CanStartWS flags. The extension
 * methods filter lists of these by name, metadata or lab.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Keysight.TestingLab.Common.Enums;



namespace Keysight.TestingLab.Common.Entities
{
    public class Resource
    {
        /// <summary>
        /// The keys resource_type and resource_children are snake case while the others are camel
        /// case; the attribute strings, not the property names, fix these wire keys.
        /// </summary>
        [JsonProperty("resource_type")]
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// GetResourcesByMetadata reads this dictionary for each resource it checks, so a resource
        /// with null metadata makes that filter throw unless the filter pairs are empty.
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<String, String> Metadata { get; set; }

        /// <summary>
        /// JsonIgnore overrides the JsonProperty above, so Parent is never written or read and
        /// stays null after deserialization unless code sets it.
        /// </summary>
        [JsonProperty("parent")]
        [JsonIgnore]
        public Resource Parent { get; set; }

        [JsonProperty("resource_children")]
        public List<Resource> ResourceChildren { set; get; }

        [JsonProperty("testJobs")]
        public List<TestJob> TestJobs { set; get; }

        [JsonProperty("resourceEvents")]
        public List<ResourceEvent> ResourceEvents { set; get; }

        [JsonProperty("status")]
        public ResourceStatusEnum Status { get; set; }

        [JsonProperty("nodeManager")]
        public NodeManager NodeManager { set; get; }

        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("lab")]
        public Lab Lab { set; get; }

        [JsonProperty("canStartAM")]
        public bool CanStartAM { set; get; }

        [JsonProperty("canStartWS")]
        public bool CanStartWS { set; get; }
    }
}
