/*
 * Stores a progress value and its bounds, 0 to 100 by default, and formats the value's place
 * between the bounds as a whole-number percentage.
 */
using System;

namespace Keysight.TestingLab.API.Services
{
    public class ProgressReporter : IProgressReporter
    {
        private double min = 0;
        public double Min
        {
            get { return min; }
            set { min = value; }
        }

        private double max = 100;
        public string GetPercentage()
        {
            // "{0:0%}" scales by 100 and rounds to whole: value 45 with min 0 and max 100 gives
            // "45%", and value 10 with min 10 and max 110 gives "0%".
            double percentage = (value - min) / (max - min);
            // Double division by zero gives infinity or NaN instead of throwing, so equal bounds
            // are rejected here.
            if (max - min == 0)
                throw new DivideByZeroException("Max value equals min value in Progress Reporter");
            return string.Format("{0:0%}", percentage);
        }
        
        /// <summary>
        /// UpdateProgress does not clamp this: 150 with bounds 0 and 100 formats as "150%".
        /// </summary>
        private double value;

        public double Max
        {
            get { return max; }
            set { max = value; }
        }

        public void UpdateProgress(double value)
        {
            this.value = value;
        }

        public void SetMax(double value)
        {
            this.max = value;
        }

        public void SetMin(double value)
        {
            this.min = value;
        }
    }
}
