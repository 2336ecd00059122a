namespace Torritix.TechHub.AnalyticsDatatypes
{
    using System;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>One result of an analysis, for an item.</summary>
    public record AnalysisDatatypeItem<T>(T Data, ItemId ItemId, DateTimeOffset Timestamp);
}
