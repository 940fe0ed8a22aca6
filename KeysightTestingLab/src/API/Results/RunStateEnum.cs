/*
 * Execution phase of a task or a step block, independent of its outcome.
 */
namespace Keysight.TestingLab.API.Results
{
    public enum RunStateEnum
    {
        NotRun,
        Running,
        Finished
    }
}
