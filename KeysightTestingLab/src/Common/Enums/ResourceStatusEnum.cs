/*
 * Lifecycle and availability states that a resource can report.
 */
namespace Keysight.TestingLab.Common.Enums
{
    public enum ResourceStatusEnum
    {
        ADDED,
        DELETED,
        RESUME,
        OFFLINE,
        OCCUPIED,
        RELEASED,
        BUSY,
        IDLE,
        ERROR
    }
}
