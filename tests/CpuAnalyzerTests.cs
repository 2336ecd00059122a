/*
 * Runs the CPU plug-in through PluginHost.Run on JSON built from anonymous objects, over a window
 * of the first two minutes after Start. Each dynamic sample carries one processor. The tests check
 * per-CPU and total results, the window's cut and the exceptions for missing or unknown input.
 */
namespace Torritix.TechHub.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json;
    using Torritix.TechHub.AnalyticsDatatypes;
    using Torritix.TechHub.Example;
    using Torritix.TechHub.Exceptions;
    using Torritix.TechHub.Sdk.Exceptions;
    using Xunit;

    /// <summary>Runs the CPU analysis through the host's part, on samples made here.</summary>
    public class CpuAnalyzerTests
    {
        private static readonly DateTimeOffset Start = new DateTimeOffset(2026, 12, 1, 10, 0, 0, TimeSpan.Zero);

        private static readonly object[] Cpus = { Sample("CPU0", 0, new { maxClockSpeedMHz = 3000 }), Sample("CPU1", 0, new { maxClockSpeedMHz = 3000 }) };

        /// <summary>
        /// The minute-3 CPU1 sample lies after the window, and Cpu_total has no clock, only usage
        /// and C-state times.
        /// </summary>
        private static readonly object[] Samples =
        {
            Dynamic("CPU0", 0, 2400, 0), Dynamic("CPU0", 2, 3000, 50),
            Dynamic("CPU1", 0, 2250, 0), Dynamic("CPU1", 2, 1500, 0), Dynamic("CPU1", 3, 0, 0),
            Dynamic("Cpu_total", 0, null, 0, 50, 30, 20), Dynamic("Cpu_total", 2, null, 90, 10),
        };

        /// <summary>Analyses every CPU and their total.</summary>
        [Fact]
        public void AnalysesAllCpus()
        {
            var result = Analyze("all", Cpus, Samples);

            Assert.Equal("CPU0 CPU1 Cpu_total", string.Join(" ", result.Select(x => x.ItemId)));
            var cpu0 = result[0].Data;
            var usage = cpu0.LogicalProcessors.Single().UsageStatistics!;
            Assert.Equal((50f, 0f, 25f, 25f), (usage.Maximum, usage.Minimum, usage.Average, cpu0.LogicalProcessors[0].AverageCpuUsed));
            var total = result[2].Data;
            // These fit a throttle of 100 minus the clock as a percent of the 3000 MHz maximum.
            // CPU0 gives 20 and 0, and CPU1 gives 25 and 50, so the maximum is 50, the minimum 0
            // and the average 95 / 4 = 23.75.
            Assert.Equal((50f, 0f, 23.75f), (total.ThrottleStatistics!.Maximum, total.ThrottleStatistics.Minimum, total.ThrottleStatistics.Average));
            // Of the four throttles, one is 0 (25 percent), two lie in 1 to 25 (50 percent) and
            // one lies in 26 to 50.
            Assert.Equal((25f, 50f, 25f, 0f), (total.Throttle0InPct, total.Throttle1To25InPct, total.Throttle26To50InPct, total.Throttle51To75InPct));
            var cpu = total.TotalPhysicalProcessor!;
            // C0 averages the busy times 0 and 90 to 45. C1 to C3 average 50 and 10, 30 and 0, and
            // 20 and 0.
            Assert.Equal((45f, 30f, 15f, 10f), (cpu.C0StatePercentageAverage, cpu.C1StatePercentageAverage, cpu.C2StatePercentageAverage, cpu.C3StatePercentageAverage));
            Assert.Equal((50f, 0f, 50f), (cpu.Usage0InPct, cpu.Usage61To80InPct, cpu.Usage81To100InPct));

            var cpus = Cpus.Append(Sample("CPU2", 0, new { })).Append(Sample("CPU3", 0, new { maxClockSpeedMHz = 3000 }));
            // CPU2 has no maximum clock and CPU3 no current clock; the unchanged average and
            // 0-throttle share show that neither adds a throttle value.
            var partial = Analyze("all", cpus, Samples.Append(Dynamic("CPU2", 0, 1500, 0)).Append(Dynamic("CPU3", 0, null, 0))).Last().Data;
            Assert.Equal((23.75f, 25f), (partial.ThrottleStatistics!.Average, partial.Throttle0InPct));
        }

        /// <summary>Analyses one CPU, leaving out the sample after the window.</summary>
        [Fact]
        public void AnalysesOneCpuInTheWindow()
        {
            var cpu1 = Assert.Single(Analyze("CPU1", Cpus, Samples)).Data;

            // Without the minute-3 sample, whose clock of 0 would fall in 76 to 100, CPU1 keeps
            // only the throttles 25 and 50.
            Assert.Equal((50f, 25f, 0f), (cpu1.ThrottleStatistics!.Maximum, cpu1.ThrottleStatistics.Minimum, cpu1.Throttle76To100InPct));
        }

        /// <summary>Refuses missing samples and an unknown item id.</summary>
        [Fact]
        public void RefusesMissingSamplesAndUnknownItems()
        {
            Assert.Throws<InsufficientAnalyticsDependenciesException>(() => Analyze("all", Cpus, new object[0]));
            Assert.Throws<InsufficientAnalyticsDependenciesException>(() => Analyze("all", new object[0], Samples));
            // Assert.Throws matches the exact type, so an unknown item must raise a plain
            // DtpException, not the subclass.
            Assert.Throws<DtpException>(() => Analyze("CPU7", Cpus, Samples));
        }

        private static List<AnalysisDatatypeItem<CpuAnalysis>> Analyze(string itemId, object cpuStaticInfo, object cpuDynamicData)
        {
            // Options has no naming policy, so the names stay as written; the host looks up the
            // lists by their exact case.
            var file = new { itemId, fromTime = Start, toTime = Start.AddMinutes(2), CpuStaticInfo = cpuStaticInfo, CpuDynamicData = cpuDynamicData };
            return (List<AnalysisDatatypeItem<CpuAnalysis>>)PluginHost.Run(JsonSerializer.SerializeToElement(file, PluginHost.Options))!;
        }

        private static object Sample(string itemId, int minute, object data)
        {
            return new { itemId, timestamp = Start.AddMinutes(minute), data };
        }

        private static object Dynamic(string itemId, int minute, int? currentClockSpeedMHz, int percentProcessorTime, int percentC1Time = 0, int percentC2Time = 0, int percentC3Time = 0)
        {
            var processor = new { name = "0", percentProcessorTime, percentC1Time, percentC2Time, percentC3Time };
            return Sample(itemId, minute, new { currentClockSpeedMHz, processors = new[] { processor } });
        }
    }
}
