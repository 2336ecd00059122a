namespace Torritix.TechHub.Exceptions
{
    using Torritix.TechHub.Sdk.Exceptions;

    /// <summary>Samples that an analysis needs are missing.</summary>
    public class InsufficientAnalyticsDependenciesException : DtpException
    {
        /// <summary>Initializes a new instance of the <see cref="InsufficientAnalyticsDependenciesException"/> class.</summary>
        public InsufficientAnalyticsDependenciesException(string message) : base(message)
        {
        }
    }
}
