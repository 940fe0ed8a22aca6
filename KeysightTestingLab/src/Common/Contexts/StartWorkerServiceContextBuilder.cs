/*
 * Fluent builder for an AMRMStartWSContext: each method sets one field and returns the same
 * builder, so calls chain in any order. Resource and worker service arguments contribute only
 * their Uuid, so a null one throws when it is dereferenced. Build returns the object the builder
 * keeps editing. Calls made after Build therefore still change the returned context, and building
 * twice gives one shared instance.
 */
using System.Collections.Generic;
using Keysight.TestingLab.Common.Entities;
using Keysight.TestingLab.Common.Contexts;

namespace Keysight.TestingLab.Common.Contexts
{
    public class StartWorkerServiceContextBuilder
    {
        AMRMStartWSContext aMRMStartWSContext = null;

        public StartWorkerServiceContextBuilder()
        {
            aMRMStartWSContext = new AMRMStartWSContext();
        }

        public StartWorkerServiceContextBuilder RunIn(Resource resource) {
            aMRMStartWSContext.UuidOfResourceToRunWorkerService = resource.Uuid;
            return this;
        }

        public StartWorkerServiceContextBuilder WithClientSubmitContext(ClientSubmitContext clientSubmitContext) {
            aMRMStartWSContext.Csc = clientSubmitContext;
            return this;
        }

        public StartWorkerServiceContextBuilder WithTestConfigurationIndex(int index) {
            aMRMStartWSContext.SelectedConfigurationMatrixIndex = index;
            return this;
        }

        public StartWorkerServiceContextBuilder OperateResource(Resource resource) {
            aMRMStartWSContext.UuidOfResourceToOperate = resource.Uuid;
            return this;
        }

        public StartWorkerServiceContextBuilder WithExtras(Dictionary<string,string> extras) {
            aMRMStartWSContext.Extras = extras;
            return this;
        }
        public AMRMStartWSContext Build() {
            return aMRMStartWSContext;
        }
        public StartWorkerServiceContextBuilder UseWorkerService(WorkerService workerService) {
            aMRMStartWSContext.WorkerServiceInfo = workerService.Uuid;
            return this;
        }
    }
}
