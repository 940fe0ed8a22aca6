/*
 * Activity states, from waiting through downloading and running to stopped.
 */
namespace Keysight.TestingLab.Common.Enums
{
    public enum RunningStatusEnum
    {
        WAITING,
        DOWNLOADING,
        RUNNING,
        STOPPED
    }
}
