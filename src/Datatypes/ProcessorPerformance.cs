namespace Torritix.TechHub.Datatypes
{
    /// <summary>A logical processor's use of its time, in whole percentages.</summary>
    public class ProcessorPerformance
    {
        /// <summary>Gets or sets the processor's name.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>Gets or sets the busy time.</summary>
        public int? PercentProcessorTime { get; set; }

        /// <summary>Gets or sets the time in C-state C1.</summary>
        public int? PercentC1Time { get; set; }

        /// <summary>Gets or sets the time in C-state C2.</summary>
        public int? PercentC2Time { get; set; }

        /// <summary>Gets or sets the time in C-state C3.</summary>
        public int? PercentC3Time { get; set; }
    }
}
