/*
 * Step outcomes. The pipeline runs a step only while a task is Passed or Inconclusive.
 */
namespace Keysight.TestingLab.Common.Enums
{
    public enum RunResultEnum
    {
        Passed,
        Failure,
        Error,
        Warning,
        Skipped,
        Inconclusive,
        NotApplicable
    }
}
