/*
 * Holds the JSON payload that names a resource to run a worker service on, a resource to operate,
 * a configuration matrix index, a token and an embedded ClientSubmitContext. Each new instance
 * gets a fresh random WorkerServiceUuid, so code that needs a particular id must overwrite it
 * after construction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    public class AMRMStartWSContext
    {
        #region Properties
        [JsonProperty("uuidOfResourceToRunWorkerService")]
        public String UuidOfResourceToRunWorkerService { set; get; }

        [JsonProperty("uuidOfResourceToOperate")]
        public String UuidOfResourceToOperate { set; get; }

        [JsonProperty("selectedConfigurationMatrixIndex")]
        public Int32 SelectedConfigurationMatrixIndex { set; get; }

        [JsonProperty("token")]
        public String Token { set; get; }

        [JsonProperty("uuid")]
        public String Uuid { set; get; }

        [JsonProperty("workerServiceUuid")]
        public String WorkerServiceUuid { set; get; }

        [JsonProperty("workerServiceInfo")]
        public String WorkerServiceInfo { set; get; }

        /// <summary>
        /// Free-form string pairs; the constructor does not create this dictionary, so it stays
        /// null unless JSON or a caller supplies it.
        /// </summary>
        [JsonProperty("extras")]
        public Dictionary<String, String> Extras { set; get; }

        [JsonProperty("csc")]
        public ClientSubmitContext Csc { set; get; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Json.NET runs this constructor before setting properties, so the random GUID survives
        /// deserialization only when the JSON has no workerServiceUuid key.
        /// </summary>
        public AMRMStartWSContext() => WorkerServiceUuid = Guid.NewGuid().ToString();
        #endregion Constructors

        #region Builders
        /// <summary>
        /// Returns a new StartWorkerServiceContextBuilder on every call; no builder is shared
        /// between calls.
        /// </summary>
        public static StartWorkerServiceContextBuilder GetBuilder() => new StartWorkerServiceContextBuilder();
        #endregion Builders
    }
}
