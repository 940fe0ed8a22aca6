/*
 * Contract for a named wrapper around a TPL Dataflow block that can link to another wrapper.
 */
using System.Threading.Tasks.Dataflow;

namespace Keysight.TestingLab.API.Pipeline
{
    public interface ITestingLabBlock
    {
        string Name { get; set; }
        IDataflowBlock Block { get; set; }
        void TryLinkTo(ITestingLabBlock block);
    }
}
