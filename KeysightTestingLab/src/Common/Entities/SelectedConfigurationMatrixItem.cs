/*
 * One item of a test plan's configuration matrix, flagged as selected and valid, made of elements
 * that each name a selected configuration and an index.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Entities
{
    public class SelectedConfigurationMatrixItem
    {
        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("isSelected")]
        public Boolean IsSelected { get; set; }

        [JsonProperty("valid")]
        public Boolean Valid { set; get; }

        [JsonProperty("selectedConfigurationMatrixItemElements")]
        public List<SelectedConfigurationMatrixItemElement> SelectedConfigurationMatrixItemElements { get; set; }

        /// <summary>
        /// JsonIgnore wins over the JsonProperty, so the testPlan key is never written or read and
        /// TestPlan stays null after deserialization.
        /// </summary>
        [JsonProperty("testPlan")]
        [JsonIgnore]
        public TestPlan TestPlan { set; get; }
    }
}
