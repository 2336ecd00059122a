namespace Torritix.TechHub.Common.Attributes
{
    using System;

    /// <summary>Marks the record of sample lists that an analysis needs.</summary>
    public class AnalysisDependenciesAttribute : Attribute
    {
    }
}
