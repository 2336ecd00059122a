namespace Torritix.TechHub.Datatypes
{
    /// <summary>What does not change of a CPU.</summary>
    public class CpuStaticInfo
    {
        /// <summary>Gets or sets the highest clock speed, in MHz.</summary>
        public uint? MaxClockSpeedMHz { get; set; }
    }
}
