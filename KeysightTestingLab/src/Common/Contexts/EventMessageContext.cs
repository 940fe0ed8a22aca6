/*
 * Pairs an event uuid with a context string under the JSON keys uuid and context.
 */
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class EventMessageContext
    {
        [JsonProperty("uuid")]
        public string Uuid { set; get; }

        [JsonProperty("context")]
        public string Context { set; get; }
    }
}
