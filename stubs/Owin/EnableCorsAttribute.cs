// Stand-in for the package System.Web.Http.Cors (EnableCorsAttribute), which is not served here. It
// only marks a controller: the startups never call config.EnableCors(), so no CORS header is sent.
namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
        }
    }
}
