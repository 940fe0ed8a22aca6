/*
 * Enables Web API on OWIN with the route api/{controller}/{id}, where id is optional; for example,
 * PUT api/AMOperation reaches AMOperationController.Put.
 */
using Owin;
using System.Web.Http;

namespace Keysight.TestingLab.API.Server
{
    public class ApplicationMasterStartup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
            appBuilder.UseWebApi(config);
        }
    }
}
