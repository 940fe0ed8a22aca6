using Newtonsoft.Json.Converters;
using System.Web.Http;
using Owin;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace Keysight.TestingLab.API.RestServer
{
    /// <summary>
    /// WebApp.Start calls Configuration(IAppBuilder) on this type by the OWIN startup convention.
    /// </summary>
    class ApplicationMasterStartup
    {
        //This code configures Web API. The Startup class is specified as a type
        //parameter in the WebApp.Start method.
        public void Configuration(IAppBuilder appBuilder)
        {
            // Configure Web API for self-host. 
            HttpConfiguration config = new HttpConfiguration();
            // With this template ProgressController answers at /api/Progress, the path sent as
            // ProgressReportUrl at registration.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new {id = RouteParameter.Optional});

            appBuilder.UseWebApi(config);
        }
    }
}
