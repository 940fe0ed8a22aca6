/*
 * REST endpoint for the application master. GET returns a fixed Application named "Hello", and PUT
 * stops the singleton runner, releasing any Wait caller.
 */
using Keysight.TestingLab.Common.Entities;
using System.Web.Http.Cors;
using Keysight.TestingLab.API.Server.RestControllers;

namespace Keysight.TestingLab.API.RestControllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class AMOperationController : AbstractRestController
    {
        public Application Get()
        {
            Application app = new Application();
            app.Name = "Hello";
            return app;
        }

        public void Put()
        {
            ApplicationMasterRunner.Instance.Stop();
        }
    }
}
