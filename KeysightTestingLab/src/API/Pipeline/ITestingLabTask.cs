/*
 * An empty interface: it declares no members for implementers to provide.
 */
namespace Keysight.TestingLab.API.Pipeline
{
    public interface ITestingLabTask
    {
    }
}
