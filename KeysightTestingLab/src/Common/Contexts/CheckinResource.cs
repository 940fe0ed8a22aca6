/*
 * Names one resource to check in for an application, by the record's own uuid, the application id
 * and a single resource uuid.
 */
using Newtonsoft.Json;
using Keysight.TestingLab.Common.Enums;

namespace Keysight.TestingLab.Common.Contexts
{
    public class CheckinResource
    {
        [JsonProperty("uuid")]
        public string Uuid { set; get; }

        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }

        [JsonProperty("resourceUuid")]
        public string ResourceUuid { get; set; }
    }
}
