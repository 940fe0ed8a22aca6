/*
 * Service with no members of its own; the base constructor gives it the context, configuration and
 * event center.
 */
using RestSharp;
using Keysight.TestingLab.Common.Contexts;
using log4net;

namespace Keysight.TestingLab.API.Services
{
    public class NodeManagerService : AbstractTestingLabService
    {
        public NodeManagerService(TestingLabServiceContext testingLabServiceContext) : base(testingLabServiceContext)
        {

        }
    }
}
