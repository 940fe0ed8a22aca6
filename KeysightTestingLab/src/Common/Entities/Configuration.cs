/*
 * A configuration entry with id, uuid, name, description and AvailableList, a list of strings;
 * SelectedConfiguration refers to it and keeps its own selected indexes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Entities
{
    public class Configuration
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("availableList")]
        public List<String> AvailableList { set; get; }
    }
}
