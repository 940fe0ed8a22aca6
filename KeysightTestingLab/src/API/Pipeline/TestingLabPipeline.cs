/*
 * Concrete pipeline that uses the base chain as is. It only passes the service context to the base
 * constructor, which builds the head block.
 */
using Keysight.TestingLab.Common.Entities;
using System.Collections.Concurrent;
using System.Threading.Tasks.Dataflow;

namespace Keysight.TestingLab.API.Pipeline
{
    public class TestingLabPipeline : AbstractTestingLabPipeline
    {
        public TestingLabPipeline(TestingLabServiceContext context) : base(context)
        {
        }
    }
}
