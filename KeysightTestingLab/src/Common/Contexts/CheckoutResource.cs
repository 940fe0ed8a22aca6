/*
 * Describes a checkout of several resources at once: a list of resource uuids, a checkout type, a
 * token and an acquired flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Keysight.TestingLab.Common.Enums;

namespace Keysight.TestingLab.Common.Contexts
{
    public class CheckoutResource
    {
        #region Properties
        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("applicationId")]
        public String ApplicationId { get; set; }

        [JsonProperty("resourceUuids")]
        public List<String> ResourceUuids { get; set; }

        [JsonProperty("checkoutType")]
        public CheckoutTypeEnum CheckoutType { get; set; }

        [JsonProperty("token")]
        public String Token { set; get; }

        [JsonProperty("acquired")]
        public Boolean Acquired { set; get; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Starts ResourceUuids as an empty list so callers can Add to it without a null check on a
        /// freshly built instance.
        /// </summary>
        public CheckoutResource() => ResourceUuids = new List<String>();
        #endregion Constructors
    }
}
