namespace Torritix.TechHub.Datatypes
{
    using System.Collections.Generic;

    /// <summary>A CPU's state at one sample.</summary>
    public class CpuDynamicData
    {
        /// <summary>Gets or sets the clock speed, in MHz.</summary>
        public uint? CurrentClockSpeedMHz { get; set; }

        /// <summary>Gets or sets the performance of each logical processor.</summary>
        public List<ProcessorPerformance> Processors { get; set; } = new List<ProcessorPerformance>();
    }
}
