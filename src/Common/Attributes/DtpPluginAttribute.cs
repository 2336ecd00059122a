namespace Torritix.TechHub.Common.Attributes
{
    using System;

    /// <summary>Marks a plug-in class, with what the host tells it apart by.</summary>
    public class DtpPluginAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="DtpPluginAttribute"/> class.</summary>
        public DtpPluginAttribute(string id, string name, string description)
        {
            // Values are kept as given, without checks; the example host reads only Name.
            this.Id = id;
            this.Name = name;
            this.Description = description;
        }

        /// <summary>Gets the plug-in's id.</summary>
        public string Id { get; }

        /// <summary>Gets the plug-in's name.</summary>
        public string Name { get; }

        /// <summary>Gets the plug-in's description.</summary>
        public string Description { get; }
    }
}
