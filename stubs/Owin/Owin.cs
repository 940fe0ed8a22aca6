// Stand-in for the packages Owin (IAppBuilder) and System.Web.Http.Owin (UseWebApi), which are not
// served here: only what the startups call. UseWebApi hands Web API's own HttpServer to the builder.
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware);
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            return builder.Use(new HttpServer(configuration));
        }
    }
}
