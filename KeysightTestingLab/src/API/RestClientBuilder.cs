using Keysight.TestingLab.API.Serializer;

namespace Keysight.TestingLab.API
{
    /// <summary>
    /// Build a RestSharp.RestClient useful with Newtonsoft.Json serializer as default json serializer.
    /// </summary>
    public class RestClientBuilder
    {
        /// <summary>
        /// Build a RestSharp.RestClient with Newtonsoft.Json serializer.
        /// </summary>
        /// <param name="url">Rest Server's baseUrl, format like http://localhost:8099</param>
        /// <returns></returns>
        public static RestSharp.RestClient Build(string url)
        {
            RestSharp.RestClient restClient = new RestSharp.RestClient(url);
            // All five JSON content types share the same Newtonsoft.Json serializer instance, so
            // responses of any of these types are deserialized through Newtonsoft.
            restClient.AddHandler("application/json", NewtonsoftJsonSerializer.Default);
            restClient.AddHandler("text/json", NewtonsoftJsonSerializer.Default);
            restClient.AddHandler("text/x-json", NewtonsoftJsonSerializer.Default);
            restClient.AddHandler("text/javascript", NewtonsoftJsonSerializer.Default);
            restClient.AddHandler("*+json", NewtonsoftJsonSerializer.Default);
            return restClient;
        }
    }
}
