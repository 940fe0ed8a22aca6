/*
 * A test plan for an application: name and description, its selected configurations, its
 * configuration matrix items and its test suites.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.Common.Entities
{
    public class TestPlan
    {
        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("id")]
        public Int64 Id { set; get; }

        [JsonProperty("name")]
        public String Name { set; get; }

        [JsonProperty("selectedConfigurations")]
        public List<SelectedConfiguration> SelectedConfigurations { set; get; }

        [JsonProperty("description")]
        public String Description { set; get; }

        [JsonProperty("application")]
        public Application Application { set; get; }

        /// <summary>
        /// SelectedConfigurationMatrixItem.TestPlan is ignored by JSON while
        /// SelectedConfiguration.TestPlan is serialized, so only the selectedConfigurations branch
        /// points back to the plan in JSON.
        /// </summary>
        [JsonProperty("selectedConfigurationMatrixItems")]
        public List<SelectedConfigurationMatrixItem> SelectedConfigurationMatrixItems { set; get; }

        [JsonProperty("testSuites")]
        public List<TestSuite> TestSuites { set; get; }
    }
}
