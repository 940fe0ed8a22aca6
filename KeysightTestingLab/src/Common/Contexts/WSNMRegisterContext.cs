using System;
using Newtonsoft.Json;

namespace Keysight.TestingLab.Common.Contexts
{
    /// <summary>
    /// When Worker Service is starting, it should tell Node Manager what this worker service's uuid,
    /// so Node Manager could provide progress reporting, and Application Master could provide event publishing.
    /// </summary>
    public class WSNMRegisterContext
    {
        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }
        [JsonProperty("workerServiceUuid")]
        public string WorkerServiceUuid { get; set; }
        /// <summary>
        /// ListeningPort is text, like the port value read from -nmport.
        /// </summary>
        [JsonProperty("listeningPort")]
        public string ListeningPort { get; set; }

        [JsonProperty("progressReportUrl")]
        public string ProgressReportUrl { get; set; }
        /// <summary>
        /// The registering process's id, the only numeric field here.
        /// </summary>
        [JsonProperty("currentProcessId")]
        public int CurrentProcessId { get; set; }
    }
}
