/*
 * Minimal service locator that resolves an instance by type.
 */
namespace Keysight.TestingLab.API
{
    public interface ITestingLabServiceContext
    {
        T GetService<T>();
    }
}
