namespace Torritix.TechHub.Sdk.Common.Identifiers
{
    /// <summary>Identifies a collected item, or every item.</summary>
    public sealed record ItemId(string Id)
    {
        /// <summary>The id that means every item.</summary>
        public static readonly ItemId All = new ItemId("all");

        /// <summary>Gets a value indicating whether this id means every item.</summary>
        public bool IsAll => this.Equals(All);

        /// <summary>Returns the id.</summary>
        public override string ToString() => this.Id;
    }
}
