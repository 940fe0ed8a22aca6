/*
 * Base Web API controller that gives every subclass the process-wide service context singleton.
 */
using Keysight.TestingLab.API.Pipeline;
using System.Web.Http;

namespace Keysight.TestingLab.API.Server.RestControllers
{
    public abstract class AbstractRestController : ApiController
    {
        protected TestingLabServiceContext testingLabServiceContext = TestingLabServiceContext.Instance;
    }
}
