/*
 * Contract for progress tracking between a minimum and a maximum, reported as a percentage string.
 */
using System;

namespace Keysight.TestingLab.API.Services
{
    public interface IProgressReporter
    {
        void SetMax(double value);

        void SetMin(double value);

        void UpdateProgress(double value);

        String GetPercentage();
    }
}
