namespace Torritix.TechHub.Common.Attributes
{
    using System;

    /// <summary>Marks the analysis method that the host calls.</summary>
    public class AnalysisMethodAttribute : Attribute
    {
    }
}
