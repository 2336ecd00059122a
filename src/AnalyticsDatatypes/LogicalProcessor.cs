namespace Torritix.TechHub.AnalyticsDatatypes
{
    using Torritix.TechHub.Common;

    /// <summary>The analysis of a logical processor.</summary>
    public class LogicalProcessor
    {
        /// <summary>Gets or sets the processor's name.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>Gets or sets the statistics of its usage, in percent.</summary>
        public NumericalStatistics? UsageStatistics { get; set; }

        /// <summary>Gets or sets its average usage, in percent.</summary>
        public float? AverageCpuUsed { get; set; }
    }
}
