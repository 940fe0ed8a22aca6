/*
 * Job states, from queued through waiting and running to finished.
 */
namespace Keysight.TestingLab.Common.Enums
{
    public enum TestJobStatusEnum
    {
        QUEUED,
        WAITING,
        RUNNING,
        FINISHED
    }
}
