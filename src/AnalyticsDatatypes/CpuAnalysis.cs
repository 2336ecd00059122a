namespace Torritix.TechHub.AnalyticsDatatypes
{
    using System.Collections.Generic;
    using Torritix.TechHub.Common;

    /// <summary>The analysis of a CPU, or of all CPUs together.</summary>
    public class CpuAnalysis
    {
        /// <summary>Gets the analysis of each logical processor.</summary>
        public List<LogicalProcessor> LogicalProcessors { get; } = new List<LogicalProcessor>();

        /// <summary>Gets or sets the statistics of the clock throttle, in percent.</summary>
        public NumericalStatistics? ThrottleStatistics { get; set; }

        /// <summary>Gets or sets the share of samples with no throttle.</summary>
        public float? Throttle0InPct { get; set; }

        /// <summary>Gets or sets the share of samples throttled by 1 to 25 percent.</summary>
        public float? Throttle1To25InPct { get; set; }

        /// <summary>Gets or sets the share of samples throttled by 26 to 50 percent.</summary>
        public float? Throttle26To50InPct { get; set; }

        /// <summary>Gets or sets the share of samples throttled by 51 to 75 percent.</summary>
        public float? Throttle51To75InPct { get; set; }

        /// <summary>Gets or sets the share of samples throttled by 76 to 100 percent.</summary>
        public float? Throttle76To100InPct { get; set; }

        /// <summary>Gets or sets the analysis of all processors together.</summary>
        public TotalPhysicalProcessor? TotalPhysicalProcessor { get; set; }
    }
}
