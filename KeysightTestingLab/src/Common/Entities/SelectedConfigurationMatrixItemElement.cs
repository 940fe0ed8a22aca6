/*
 * Joins one matrix item to one selected configuration and records a CurrentSelectedIndex for that
 * pairing. Both links are serialized, so an item and its elements refer to each other in JSON
 * graphs.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Entities
{
    public class SelectedConfigurationMatrixItemElement
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("selectedConfiguration")]
        public SelectedConfiguration SelectedConfiguration { get; set; }

        [JsonProperty("selectedConfigurationMatrixItem")]
        public SelectedConfigurationMatrixItem SelectedConfigurationMatrixItem { get; set; }

        [JsonProperty("currentSelectedIndex")]
        public Int32 CurrentSelectedIndex { get; set; }
    }
}
