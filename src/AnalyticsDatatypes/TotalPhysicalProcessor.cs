namespace Torritix.TechHub.AnalyticsDatatypes
{
    using Torritix.TechHub.Common;

    /// <summary>The analysis of all processors together.</summary>
    public class TotalPhysicalProcessor
    {
        /// <summary>Gets or sets the average time in C-state C0, in percent.</summary>
        public float? C0StatePercentageAverage { get; set; }

        /// <summary>Gets or sets the average time in C-state C1, in percent.</summary>
        public float? C1StatePercentageAverage { get; set; }

        /// <summary>Gets or sets the average time in C-state C2, in percent.</summary>
        public float? C2StatePercentageAverage { get; set; }

        /// <summary>Gets or sets the average time in C-state C3, in percent.</summary>
        public float? C3StatePercentageAverage { get; set; }

        /// <summary>Gets or sets the statistics of the usage, in percent.</summary>
        public NumericalStatistics? UsageStatistics { get; set; }

        /// <summary>Gets or sets the share of samples with no usage.</summary>
        public float? Usage0InPct { get; set; }

        /// <summary>Gets or sets the share of samples with a usage of 1 to 20 percent.</summary>
        public float? Usage1To20InPct { get; set; }

        /// <summary>Gets or sets the share of samples with a usage of 21 to 40 percent.</summary>
        public float? Usage21To40InPct { get; set; }

        /// <summary>Gets or sets the share of samples with a usage of 41 to 60 percent.</summary>
        public float? Usage41To60InPct { get; set; }

        /// <summary>Gets or sets the share of samples with a usage of 61 to 80 percent.</summary>
        public float? Usage61To80InPct { get; set; }

        /// <summary>Gets or sets the share of samples with a usage of 81 to 100 percent.</summary>
        public float? Usage81To100InPct { get; set; }
    }
}
