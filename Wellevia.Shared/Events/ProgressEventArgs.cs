/*
 * Event data carrying a decimal completion percentage. The public setter lets handlers change it.
 */
using System;

namespace Wellevia.Shared.Events
{ 
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(decimal percentageCompleted)
        {
            this.PercentageCompleted = percentageCompleted;
        }

        public decimal PercentageCompleted { get; set; }
    }
}
