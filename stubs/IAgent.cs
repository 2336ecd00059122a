// Stand-in for the client framework's IAgent, which the TechHub host hands to each plug-in; CpuAnalyzer calls nothing on it.
namespace Torritix.Client.Framework.Interfaces
{
    /// <summary>The agent that the host hands to each plug-in.</summary>
    public interface IAgent
    {
    }
}
