/*
 * Job kinds. Single is set to 0, so Recurrence is 1.
 */
using System;

namespace Keysight.TestingLab.API.Enums
{
    public enum TestJobTypeEnum
    {
        Single =0,
        Recurrence
    }
}
