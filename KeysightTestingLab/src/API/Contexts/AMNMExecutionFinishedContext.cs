/*
 * Json.NET data object that carries the outcome of a finished test job run: the run result,
 * application and job identifiers, and the client submit context.
 */
using Keysight.TestingLab.API.Results;
using System;
using Newtonsoft.Json;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.API.Contexts
{
    internal class AMNMExecutionFinishedContext
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("runResult")]
        public TestJobRunResult RunResult { get; set; }

        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }

        [JsonProperty("testJobUuid")]
        public string TestJobUuid { get; set; }

        [JsonProperty("csc")]
        public ClientSubmitContext Csc { get; set; }

        public AMNMExecutionFinishedContext()
        {
            // Each new instance gets a fresh GUID string. Json.NET calls this constructor before
            // it sets properties, so a "uuid" value in the JSON replaces the generated one.
            Uuid = Guid.NewGuid().ToString();
        }

    }
}
