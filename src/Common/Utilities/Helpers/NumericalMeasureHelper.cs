namespace Torritix.TechHub.Common.Utilities.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;

    /// <summary>Statistics of numerical measures.</summary>
    public static class NumericalMeasureHelper
    {
        /// <summary>Computes the statistics that the flags switch on; this result holds no median or standard deviation.</summary>
        public static StatisticsResult<T> ComputeStatistics<T>(
            IEnumerable<T> values,
            bool max = true,
            bool min = true,
            bool average = true,
            bool median = true,
            bool standardDeviation = true,
            bool distribution = true)
            where T : struct, INumber<T>
        {
            // Materialized once so Any, Max, Min and Average don't enumerate the source again.
            var list = values.ToList();
            var any = list.Any();
            // Empty input gives null max, min and average and an empty distribution; median and
            // standardDeviation are ignored. Example: 0 and 50 give 50, 0, 25 and {0: 1, 50: 1}.
            return new StatisticsResult<T>(
                max && any ? list.Max() : null,
                min && any ? list.Min() : null,
                average && any ? list.Average(x => double.CreateChecked(x)) : null,
                distribution ? list.GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count()) : new Dictionary<T, int>());
        }

        /// <summary>Statistics of a list of values; the distribution counts the values that fall on each value.</summary>
        public record StatisticsResult<T>(T? Max, T? Min, double? Average, Dictionary<T, int> Distribution)
            where T : struct;
    }
}
