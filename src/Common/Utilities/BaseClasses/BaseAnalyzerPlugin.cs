namespace Torritix.TechHub.Common.Utilities.BaseClasses
{
    using System.Collections.Generic;
    using System.Linq;
    using NLog;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>Base class of the analyzer plug-ins.</summary>
    public abstract class BaseAnalyzerPlugin
    {
        /// <summary>The plug-in's logger.</summary>
        protected readonly Logger _log;

        /// <summary>Initializes a new instance of the <see cref="BaseAnalyzerPlugin"/> class with the named logger.</summary>
        protected BaseAnalyzerPlugin(string logId)
        {
            // NLog returns the same logger for the same name, so plug-ins with one log id share
            // it.
            this._log = LogManager.GetLogger(logId);
        }

        /// <summary>Groups the samples by their item id, in order.</summary>
        protected static Dictionary<ItemId, List<CollectionSample<T>>> GroupSamplesByItemId<T>(List<CollectionSample<T>> samples)
        {
            // Keys come in first-seen order and each group keeps input order; ItemId is a record,
            // so equal ids group together.
            return samples.GroupBy(x => x.ItemId).ToDictionary(g => g.Key, g => g.ToList());
        }
    }
}
