/*
 * Carries an application id and a listening port, both held as strings under camel-case JSON keys.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Contexts
{
    public class AMNMContext
    {
        [JsonProperty("applicationId")] public String ApplicationId { get; set; }
        [JsonProperty("amListeningPort")]public String AMListeningPort { get; set; }
    }
}
