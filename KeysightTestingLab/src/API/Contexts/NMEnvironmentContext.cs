/*
 * JSON shape for an environment: a working directory path and a version string, both stored as
 * plain strings.
 */
using System;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API.Contexts
{
    public class NMEnvironmentContext
    {
        [JsonProperty("workingDirectory")]
        public string WorkingDirectory { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
