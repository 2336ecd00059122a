/*
 * Turns collected CPU samples for a time window into CPU analysis results: per-CPU throttling and
 * per-logical-processor usage, plus, when every item is requested, a machine-wide total.
 * RunCpuAnalysis checks its dependencies, groups static info by item ID, and groups only the
 * dynamic samples timestamped between fromTime and toTime. It then calls AnalyzeCpuByItemId once
 * for each CPU that has static info. For the all-items request it folds those per-CPU throttle
 * figures into one total entry, whose C-state and usage figures come from AnalyzeTotalCpu.
 * Throttle turns a current and a maximum clock speed into an integer percentage of slowdown, which
 * feeds the throttle statistics and buckets.
 */
namespace Torritix.TechHub.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Torritix.Client.Framework.Interfaces;
    using Torritix.TechHub.AnalyticsDatatypes;
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Common.Utilities.Helpers;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Exceptions;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
    using Torritix.TechHub.Sdk.Exceptions;

    /// <summary>
    /// Analyze CPU data
    /// </summary>
    [DtpPlugin(Id, Name, Description)]
    public class CpuAnalyzer : BaseAnalyzerPlugin
    {
        /// <summary>
        /// Marked with AnalysisDependencies and taken as the dependencies parameter of
        /// RunCpuAnalysis, which throws InsufficientAnalyticsDependenciesException when either
        /// sequence is empty.
        /// </summary>
        [AnalysisDependencies]
        private record CpuAnalyzerDependencies(
            IEnumerable<CollectionSample<CpuDynamicData>> CpuDynamicData,
            IEnumerable<CollectionSample<CpuStaticInfo>> CpuStaticInfo);

        private record IntervalDataBound<T>(T? LowerBound, T? UpperBound);

        /// <summary>
        /// Passed to the DtpPlugin attribute on the class together with Name and Description.
        /// </summary>
        private const string Id = "{942c5742-0c84-48d0-8d0a-4583d6b04015}";

        private const string Name = "CPU Analyzer";

        /// <summary>
        /// Handed to the base class constructor.
        /// </summary>
        private const string LogId = "CpuAnlz";

        private const string Description = "Analyze the data related to CPU";

        private const string AnalysisResultItemId = "CpuAnalyzer";

        /// <summary>
        /// Initializes a new instance of the <see cref="CpuAnalyzer"/> class
        /// </summary>
        /// <param name="agent">Agent object</param>
        public CpuAnalyzer(IAgent agent) : base(LogId)
        {
        }

        /// <summary>
        /// The item ID selects one CPU, or all CPUs plus a total entry when IsAll is set; every
        /// returned item is stamped with the current UTC time.
        /// </summary>
        [AnalysisMethod]
        private List<AnalysisDatatypeItem<CpuAnalysis>> RunCpuAnalysis(
            ItemId itemId,
            DateTimeOffset fromTime,
            DateTimeOffset toTime,
            CpuAnalyzerDependencies dependencies,
            CancellationToken ct)
        {
            if (!dependencies.CpuDynamicData.Any())
            {
                throw new InsufficientAnalyticsDependenciesException("Lack of CpuDynamicData data.");
            }

            if (!dependencies.CpuStaticInfo.Any())
            {
                throw new InsufficientAnalyticsDependenciesException("Lack of CpuStaticInfo data.");
            }

            _log.Trace($"{nameof(RunCpuAnalysis)}: Analyze CPU data with itemID = \"{itemId}\", fromTime = {fromTime}, toTime = {toTime}.");
            // Static info is grouped without the time filter, while dynamic samples outside
            // fromTime..toTime are dropped before grouping, so the CPU list comes from static info
            // alone.
            var groupedStaticInfo = GroupSamplesByItemId(dependencies.CpuStaticInfo.ToList());
            var groupedDynamicData = GroupSamplesByItemId(
                dependencies.CpuDynamicData.Where(x => x.Timestamp.Between(fromTime, toTime)).ToList());
            _log.Debug($"{groupedStaticInfo.Keys.Count} CPUs are found in the system.");

            // A CPU count of zero means there is nothing to analyze, so the run stops here instead
            // of returning an empty list.
            if (!groupedStaticInfo.Keys.Any())
            {
                throw new DtpException("No CPU is found in static info, abort the analysis.");
            }

            var retData = new List<AnalysisDatatypeItem<CpuAnalysis>>();
            var totalItemId = new ItemId("Cpu_total");
            // One running sum for each of the five throttle buckets; a slot stays null until a CPU
            // with throttle statistics adds to it.
            var throttlePctSum = new float?[]
                {
                default,
                default,
                default,
                default,
                default,
                };
            // Seeded so that the first CPU's maximum and minimum always replace these values;
            // Average holds a sum until it is divided after the loop.
            var totalThrottleStatistics = new NumericalStatistics()
                {
                    Maximum = float.MinValue,
                    Minimum = float.MaxValue,
                    Average = 0f,
                };

            if (itemId.IsAll)
            {
                foreach (var cpuItemId in groupedStaticInfo.Keys)
                {
                    var result = this.AnalyzeCpuByItemId(cpuItemId, groupedStaticInfo[cpuItemId], groupedDynamicData[cpuItemId]);
                    // CPUs whose throttle analysis was skipped still get a result entry, but they
                    // add nothing to the sums.
                    if (result.ThrottleStatistics != null)
                    {
                        throttlePctSum[0] = result.Throttle0InPct + throttlePctSum[0].GetValueOrDefault();
                        throttlePctSum[1] = result.Throttle1To25InPct + throttlePctSum[1].GetValueOrDefault();
                        throttlePctSum[2] = result.Throttle26To50InPct + throttlePctSum[2].GetValueOrDefault();
                        throttlePctSum[3] = result.Throttle51To75InPct + throttlePctSum[3].GetValueOrDefault();
                        throttlePctSum[4] = result.Throttle76To100InPct + throttlePctSum[4].GetValueOrDefault();
                        totalThrottleStatistics.Maximum = Math.Max(result.ThrottleStatistics.Maximum!.Value, totalThrottleStatistics.Maximum!.Value);
                        totalThrottleStatistics.Minimum = Math.Min(result.ThrottleStatistics.Minimum!.Value, totalThrottleStatistics.Minimum!.Value);
                        // Per-CPU averages are summed, so the total becomes an unweighted mean of
                        // CPU averages: averages of 10 and 30 give 20, whatever each CPU's sample
                        // count.
                        totalThrottleStatistics.Average = result.ThrottleStatistics.Average + totalThrottleStatistics.Average.GetValueOrDefault();
                    }

                    retData.Add(new AnalysisDatatypeItem<CpuAnalysis>(result, cpuItemId, DateTimeOffset.UtcNow));
                }

                // The total entry's processor figures come from the dynamic samples grouped under
                // the Cpu_total item ID, not from the per-CPU samples.
                var analysisResult = AnalyzeTotalCpu(totalItemId, groupedDynamicData[totalItemId]);
                // Counts only the CPUs that added to the throttle sums, so those sums are divided
                // by the right count.
                var allCpuCount = retData.Count(x => x.Data.ThrottleStatistics != null);
                analysisResult.ThrottleStatistics = allCpuCount == 0 ? null : new NumericalStatistics()
                {
                    Maximum = totalThrottleStatistics.Maximum,
                    Minimum = totalThrottleStatistics.Minimum,
                    Average = totalThrottleStatistics.Average / allCpuCount,
                };
                // Each bucket becomes the mean of the per-CPU percentages; when no CPU had
                // throttle statistics the sum is null and the result stays null, so no division by
                // zero takes place.
                analysisResult.Throttle0InPct = throttlePctSum[0] / allCpuCount;
                analysisResult.Throttle1To25InPct = throttlePctSum[1] / allCpuCount;
                analysisResult.Throttle26To50InPct = throttlePctSum[2] / allCpuCount;
                analysisResult.Throttle51To75InPct = throttlePctSum[3] / allCpuCount;
                analysisResult.Throttle76To100InPct = throttlePctSum[4] / allCpuCount;
                retData.Add(new AnalysisDatatypeItem<CpuAnalysis>(analysisResult, totalItemId, DateTimeOffset.UtcNow));
                return retData;
            }
            else
            {
                // A single requested ID must appear among the static-info keys; otherwise the run
                // is aborted with an exception.
                if (groupedStaticInfo.Keys.Contains(itemId))
                {
                    var analysisResult = this.AnalyzeCpuByItemId(itemId, groupedStaticInfo[itemId], groupedDynamicData[itemId]);
                    return new List<AnalysisDatatypeItem<CpuAnalysis>>() { new AnalysisDatatypeItem<CpuAnalysis>(analysisResult, itemId, DateTimeOffset.UtcNow) };
                }
                else
                {
                    throw new DtpException($"Invalid item id {itemId}, abort the analysis.");
                }
            }
        }

        /// <summary>
        /// Builds one CPU's result: usage statistics for each logical processor, then throttle
        /// statistics measured against the CPU's maximum clock speed.
        /// </summary>
        private CpuAnalysis AnalyzeCpuByItemId(
            ItemId itemId,
            List<CollectionSample<CpuStaticInfo>> staticInfo,
            List<CollectionSample<CpuDynamicData>> dynamicData)
        {
            if (!staticInfo.Any())
            {
                throw new DtpException($"No static info of item ID {itemId} are not found for analysis");
            }

            if (!dynamicData.Any())
            {
                throw new DtpException($"No dynamic data of item ID {itemId} are not found for analysis");
            }

            // Processor entries from every sample are pooled and grouped by name, giving one
            // logical processor result per distinct name built from all of its readings.
            var processorNameToPerformanceMaps = dynamicData.SelectMany(x => x.Data.Processors).GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.ToList());
            var ret = new CpuAnalysis();
            foreach (var (name, list) in processorNameToPerformanceMaps)
            {
                var logical = GenerateLogicalProcessorAnalysis(name, list);
                ret.LogicalProcessors.Add(logical);
            }

            // The maximum clock speed is read from the first static sample only.
            var maxClockSpeedMHz = staticInfo?.FirstOrDefault()?.Data.MaxClockSpeedMHz;
            if (!maxClockSpeedMHz.HasValue)
            {
                _log.Error($"no maxClockSpeedMHz or {itemId} is not found in static info, throttle analysis is skipped.");
                // Without a maximum clock speed, the result keeps its logical processor data but
                // leaves ThrottleStatistics null, which the caller then leaves out of the totals.
                return ret;
            }

            List<int> throttleList = new List<int>();
            // Samples with no current clock speed are skipped, so allSampleCount can be smaller
            // than the number of dynamic samples.
            throttleList.AddRange(from x in dynamicData where x.Data.CurrentClockSpeedMHz.HasValue
                                  select Throttle(x.Data.CurrentClockSpeedMHz.Value, maxClockSpeedMHz.Value));
            var throttleStatistics = NumericalMeasureHelper.ComputeStatistics(throttleList);

            var allSampleCount = throttleList.Count;
            if (allSampleCount == 0)
            {
                _log.Error($"no current clock speed of {itemId} is found in dynamic data, throttle analysis is skipped.");
                return ret;
            }

            ret.ThrottleStatistics = new NumericalStatistics()
            {
                Maximum = throttleStatistics.Max,
                Minimum = throttleStatistics.Min,
                Average = (float?)throttleStatistics.Average!.Value,
            };
            // Each bucket is its share of samples as a percentage: with 10 samples and 3 at
            // throttle 0, Throttle0InPct is 30.
            ret.Throttle0InPct = throttleStatistics.Distribution.CountAt(0) * 100f / allSampleCount;
            ret.Throttle1To25InPct = throttleStatistics.Distribution.SumInRange(1, 25) * 100f / allSampleCount;
            ret.Throttle26To50InPct = throttleStatistics.Distribution.SumInRange(26, 50) * 100f / allSampleCount;
            ret.Throttle51To75InPct = throttleStatistics.Distribution.SumInRange(51, 75) * 100f / allSampleCount;
            ret.Throttle76To100InPct = throttleStatistics.Distribution.SumInRange(76, 100) * 100f / allSampleCount;

            return ret;
        }

        /// <summary>
        /// Throws when there are no samples; otherwise it returns a result that holds only the
        /// physical processor totals.
        /// </summary>
        private static CpuAnalysis AnalyzeTotalCpu(ItemId itemId, List<CollectionSample<CpuDynamicData>> dynamicData)
        {
            if (!dynamicData.Any())
            {
                throw new DtpException($"No dynamic data of item ID {itemId} are found for analysis");
            }

            return new CpuAnalysis()
            {
                TotalPhysicalProcessor = GenerateTotalPhysicalProcessorAnalysis(dynamicData.SelectMany(x => x.Data.Processors)),
            };
        }

        /// <summary>
        /// Summarizes the PercentProcessorTime readings of one named logical processor;
        /// AverageCpuUsed repeats the average given in UsageStatistics.
        /// </summary>
        private static LogicalProcessor GenerateLogicalProcessorAnalysis(
            string name,
            IEnumerable<ProcessorPerformance> processors)
        {
            var ret = new LogicalProcessor()
            {
                Name = name,
            };
            var statisticsResult = NumericalMeasureHelper.ComputeStatistics(
                processors.Select(p => p.PercentProcessorTime!.Value));

            ret.UsageStatistics = new NumericalStatistics()
            {
                Maximum = statisticsResult.Max != null ? (float?)statisticsResult.Max : default,
                Minimum = statisticsResult.Min != null ? (float?)statisticsResult.Min : default,
                Average = (float?)statisticsResult.Average!.Value,
            };

            ret.AverageCpuUsed = (float?)statisticsResult.Average;

            return ret;
        }

        private static TotalPhysicalProcessor GenerateTotalPhysicalProcessorAnalysis(IEnumerable<ProcessorPerformance> processors)
        {
            var ret = new TotalPhysicalProcessor();
            // DefaultIfEmpty turns an empty sequence into a single zero, so each C-state average
            // is computed over at least one value.
            ret.C1StatePercentageAverage = (float?)NumericalMeasureHelper.ComputeStatistics(processors.Select(p => p.PercentC1Time!.Value).DefaultIfEmpty(), false, false, true, false, false, false).Average;
            ret.C2StatePercentageAverage = (float?)NumericalMeasureHelper.ComputeStatistics(processors.Select(p => p.PercentC2Time!.Value).DefaultIfEmpty(), false, false, true, false, false, false).Average;
            ret.C3StatePercentageAverage = (float?)NumericalMeasureHelper.ComputeStatistics(processors.Select(p => p.PercentC3Time!.Value).DefaultIfEmpty(), false, false, true, false, false, false).Average;
            // C0 is taken as whatever time is left after C1, C2 and C3: averages of 20, 10 and 5
            // give 65.
            ret.C0StatePercentageAverage = 100.0f - ret.C1StatePercentageAverage - ret.C2StatePercentageAverage - ret.C3StatePercentageAverage;
            var statisticsResult = NumericalMeasureHelper.ComputeStatistics(
                processors.Select(p => p.PercentProcessorTime!.Value));

            // The divisor counts every processor entry in every sample, including entries whose
            // PercentProcessorTime is null.
            var sampleCount = processors.Select(p => p.PercentProcessorTime).Count();
            ret.UsageStatistics = new NumericalStatistics()
            {
                Maximum = statisticsResult.Max != null ? (float?)statisticsResult.Max : default,
                Minimum = statisticsResult.Min != null ? (float?)statisticsResult.Min : default,
                Average = (float?)statisticsResult.Average!.Value,
            };

            // The usage buckets are percentages of sampleCount, so with 50 entries and 5 in the
            // 1–20 range, Usage1To20InPct is 10.
            ret.Usage0InPct = statisticsResult.Distribution.CountAt(0) * 100f / sampleCount;
            ret.Usage1To20InPct = statisticsResult.Distribution.SumInRange(1, 20) * 100f / sampleCount;
            ret.Usage21To40InPct = statisticsResult.Distribution.SumInRange(21, 40) * 100f / sampleCount;
            ret.Usage41To60InPct = statisticsResult.Distribution.SumInRange(41, 60) * 100f / sampleCount;
            ret.Usage61To80InPct = statisticsResult.Distribution.SumInRange(61, 80) * 100f / sampleCount;
            ret.Usage81To100InPct = statisticsResult.Distribution.SumInRange(81, 100) * 100f / sampleCount;

            return ret;
        }

        /// <summary>
        /// Returns the percentage by which frac falls below total, truncated toward zero; speeds at
        /// or above the maximum count as 0.
        /// </summary>
        internal static int Throttle(uint frac, uint total)
        {
            if (frac >= total)
            {
                return 0;
            }

            // For a maximum of 3000 MHz and a current speed of 2400 MHz: 100 * 600 / 3000 gives
            // 20. At 2999 MHz the result is 0.033, which truncates to 0.
            return (int)((100 * (total - frac)) / (float)(total));
        }
    }
}
