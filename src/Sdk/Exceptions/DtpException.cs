namespace Torritix.TechHub.Sdk.Exceptions
{
    using System;

    /// <summary>An error that an analysis reports instead of its result.</summary>
    public class DtpException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="DtpException"/> class.</summary>
        public DtpException(string message) : base(message)
        {
        }
    }
}
