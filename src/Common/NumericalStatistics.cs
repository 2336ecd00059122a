namespace Torritix.TechHub.Common
{
    /// <summary>Maximum, minimum and average of a measure.</summary>
    public class NumericalStatistics
    {
        /// <summary>Gets or sets the maximum.</summary>
        public float? Maximum { get; set; }

        /// <summary>Gets or sets the minimum.</summary>
        public float? Minimum { get; set; }

        /// <summary>Gets or sets the average.</summary>
        public float? Average { get; set; }
    }
}
