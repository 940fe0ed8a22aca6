/*
 * Reports on one resource rather than a list: unlike CheckoutResource it carries a single
 * resourceUuid, alongside the token and an Acquired flag.
 */
using Newtonsoft.Json;
using System;

namespace Keysight.TestingLab.Common.Contexts
{
    public class CheckoutResponse
    {
        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("applicationId")]
        public String ApplicationId { get; set; }

        [JsonProperty("resourceUuid")]
        public String ResourceUuid { get; set; }

        [JsonProperty("token")]
        public String Token { set; get; }

        [JsonProperty("acquired")]
        public Boolean Acquired { set; get; }
    }
}
