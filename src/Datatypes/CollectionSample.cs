namespace Torritix.TechHub.Datatypes
{
    using System;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>One collected sample of an item.</summary>
    public record CollectionSample<T>(ItemId ItemId, DateTimeOffset Timestamp, T Data);
}
