/*
 * Ties a Configuration to a test plan with a list of selected Int32 indexes and the matrix item
 * elements that point back here through SelectedConfiguration. TestPlan holds a list of these, so
 * the two refer to each other.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Entities
{
    public class SelectedConfiguration
    {
        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("configuration")]
        public Configuration Configuration { set; get; }

        [JsonProperty("selectedIndexes")]
        public List<Int32> SelectedIndexes { set; get; }

        [JsonProperty("selectedConfigurationMatrixItemElements")]
        public List<SelectedConfigurationMatrixItemElement> SelectedConfigurationMatrixItemElements { get; set; }

        [JsonProperty("testPlan")]
        public TestPlan TestPlan { set; get; }
    }
}
