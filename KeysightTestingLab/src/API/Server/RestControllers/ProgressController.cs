/*
 * Web API controller reached at api/Progress through the default route, with CORS open to any
 * origin, header and method. GET returns the service runner's progress report. POST reads Value as
 * a number and passes it to an IProgressReporter, if one is registered.
 */
using System.Web.Http;
using System.Web.Http.Cors;
using Keysight.TestingLab.Common.Contexts;
using Keysight.TestingLab.API.Services;

namespace Keysight.TestingLab.API.Server.RestControllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class ProgressController : AbstractRestController
    {
        private AbstractServiceRunner serviceRunner = null;

        public ProgressController()
        {
            serviceRunner = testingLabServiceContext.GetService<AbstractServiceRunner>();
        }
        
        public ProgressReportContext Get()
        {
            return serviceRunner.GetProgressReport();
        }

        [HttpPost]
        public void Post([FromBody]ProgressReportContext value)
        {
            var progressReporter = testingLabServiceContext.GetService<IProgressReporter>();
            if (progressReporter != null)
            {
                // double.Parse uses the current culture and throws when Value is null or not a
                // number.
                progressReporter.UpdateProgress(double.Parse(value.Value));
            }
        }
    }
}
