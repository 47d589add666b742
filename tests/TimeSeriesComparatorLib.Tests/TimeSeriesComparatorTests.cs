/*
 * Tests of TimeSeriesComparator on the small dfs0 files of Dfs0Files, written to temporary files
 * and loaded the way a caller loads them. Every check compares against values worked out by hand.
 * SetTimeInterval, where it is used, is called before Synchronize. Synchronize comes before the
 * synchronized getters, ComputePerformanceIndices and WriteOutputDfs0File.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Xunit;

namespace TimeSeriesComparatorLib.Tests
{
    public class TimeSeriesComparatorTests
    {
        /// <summary>
        /// Midnight is the start of both test files' time axes, and every expected instant is an
        /// offset from it.
        /// </summary>
        private static readonly DateTime start = new DateTime(2026, 1, 1);

        /// <summary>The comparator as a caller builds it, from two loaded files.</summary>
        private static TimeSeriesComparator Compare(string obsContent, string simContent)
        {
            // Each call writes new files under fresh GUID names, so no two comparators share a
            // file.
            TimeSeries obs = new TimeSeries(Dfs0Files.Write(obsContent));
            obs.LoadData();
            TimeSeries sim = new TimeSeries(Dfs0Files.Write(simContent));
            sim.LoadData();
            return new TimeSeriesComparator(obs, sim);
        }

        /// <summary>
        /// Rounding to six decimals lets interpolated and computed values, which pass through float
        /// in the files, match the exact expected numbers.
        /// </summary>
        private static IEnumerable<double> Rounded(IEnumerable<double> values) { return values.Select(v => Math.Round(v, 6)); }

        private static double[] Figures(TimeSeriesComparator c)
        {
            // This order must match the expected array of the figures test: observed min, max,
            // mean and std, then the same for the simulation, then the difference and error
            // indices.
            return new double[] { c.GetObsMin(), c.GetObsMax(), c.GetObsMean(), c.GetObsStd(), c.GetSimMin(), c.GetSimMax(), c.GetSimMean(), c.GetSimStd(),
                c.GetDiffMin(), c.GetDiffMax(), c.GetMeanError(), c.GetMeanAbsoluteError(), c.GetRootMeanSquareError(), c.GetStandartDeviationOfResiduals(),
                c.GetCoefficientOfDetermination(), c.GetCoefficientOfEfficiency(), c.GetIndexOfAgreement() };
        }

        [Fact]
        public void Synchronize_KeepsObservedInstantsInTheOverlap_AndInterpolatesTheSimulation()
        {
            TimeSeriesComparator comparator = Compare(Dfs0Files.Observed, Dfs0Files.Simulated);
            comparator.Synchronize();

            // 00:00 is before the simulation, 05:00 after it; 01:00 and 04:00 are simulated instants, 02:00 and 03:00 lie between them
            Assert.Equal(new[] { 1, 2, 3, 4 }.Select(h => start.AddHours(h)), comparator.GetSynchronizedTime());
            Assert.Equal(new double[] { 2, 3, 6, 4 }, comparator.GetSynchronizedObsData());
            // The simulation is linear in time between 01:00 (value 1) and 04:00 (value 7), rising
            // 2 per hour, so 02:00 gives 3 and 03:00 gives 5.
            Assert.Equal(new double[] { 1, 3, 5, 7 }, Rounded(comparator.GetSynchronizedSimData()));
            // The difference is observed minus simulated: 2-1, 3-3, 6-5 and 4-7.
            Assert.Equal(new double[] { 1, 0, 1, -3 }, Rounded(comparator.GetSynchronizedDiffData()));

            TimeSeriesComparator narrowed = Compare(Dfs0Files.Observed, Dfs0Files.Simulated);
            // Both bounds are inclusive, since the instants 02:00 and 03:00 are both kept.
            narrowed.SetTimeInterval(start.AddHours(2), start.AddHours(3));
            narrowed.Synchronize();
            Assert.Equal(new[] { start.AddHours(2), start.AddHours(3) }, narrowed.GetSynchronizedTime());

            // An interval wider than the simulation keeps to the instants that the simulation surrounds
            TimeSeriesComparator widened = Compare(Dfs0Files.Observed, Dfs0Files.Simulated);
            widened.SetTimeInterval(start, start.AddHours(5));
            widened.Synchronize();
            Assert.Equal(comparator.GetSynchronizedTime(), widened.GetSynchronizedTime());
        }

        [Fact]
        public void ComputePerformanceIndices_GivesHandWorkedFigures_AndNaNWithoutCommonInstant()
        {
            TimeSeriesComparator comparator = Compare(Dfs0Files.Observed, Dfs0Files.Simulated);
            comparator.Synchronize();
            comparator.ComputePerformanceIndices();
            comparator.DisplayStatistics();
            comparator.DisplayPerformanceV1();

            // obs 2, 3, 6, 4 (mean 3.75); sim 1, 3, 5, 7 (mean 4); residuals 1, 0, 1, -3 (mean -0.25, sum of squares 11)
            double[] expected = { 2, 6, 3.75, Math.Sqrt(8.75 / 4), 1, 7, 4, Math.Sqrt(20.0 / 4),
                -3, 1, -0.25, 1.25, Math.Sqrt(11.0 / 4), Math.Sqrt(10.75 / 4),
                9.0 * 9.0 / (8.75 * 20), 1 - 11 / 8.75, 1 - 11.0 / 47 };
            // Standard deviations divide by n: 8.75 is the sum of squared observed deviations from
            // 3.75, 20 that of simulated from 4, and 10.75 that of residuals from -0.25. The
            // covariance sum of 9 gives 81/(8.75*20). The 47 is the sum of (|sim-3.75|+|obs-3.75|)
            // squared.
            Assert.Equal(Rounded(expected), Rounded(Figures(comparator)));
            // LogInfo holds the text of the display calls, with figures to four decimals.
            Assert.Contains("Mean: 3.7500   4.0000", comparator.LogInfo());
            Assert.Contains("RMSE = 1.6583", comparator.LogInfo());
            Assert.Contains("IOA  = 0.7660", comparator.LogInfo());

            TimeSeriesComparator empty = Compare(Dfs0Files.Observed, Dfs0Files.Simulated);
            // No observed instant lies between 01:10 and 01:20, so nothing is synchronized and
            // every figure is expected to be NaN, not an exception.
            empty.SetTimeInterval(start.AddMinutes(70), start.AddMinutes(80));
            empty.Synchronize();
            empty.ComputePerformanceIndices();
            Assert.All(Figures(empty), value => Assert.True(double.IsNaN(value)));
        }

        [Fact]
        public void WriteOutputDfs0File_WritesObsSimAndDifference_ForBothObservedAxisTypes()
        {
            // Observed on an equidistant axis, then on a non-equidistant one
            foreach ((string obsContent, string simContent) in new[] { (Dfs0Files.Observed, Dfs0Files.Simulated), (Dfs0Files.Simulated, Dfs0Files.Observed) })
            {
                // On the second pass the roles swap, with observations on the non-equidistant axis
                // and an hourly simulation.
                TimeSeriesComparator comparator = Compare(obsContent, simContent);
                comparator.Synchronize();
                string folder = Directory.CreateTempSubdirectory().FullName;

                comparator.WriteOutputDfs0File(Path.Combine(folder, "output.dfs0"), "Comparison", 7);

                // The written file name gains " - Combination " and the combination number before
                // its extension.
                string written = Path.Combine(folder, "output - Combination 7.dfs0");
                List<double>[] expected = { comparator.GetSynchronizedObsData(), comparator.GetSynchronizedSimData(), comparator.GetSynchronizedDiffData() };
                List<string> names = new List<string>();
                for (int item = 1; item <= 3; item++)
                {
                    TimeSeries series = new TimeSeries(written, item);
                    series.LoadData();
                    names.Add(series.itemInfo.Name);
                    Assert.Equal(comparator.GetSynchronizedTime(), series.time);
                    // Expected values are cast through float, because the written file stores
                    // float values.
                    Assert.Equal(expected[item - 1].Select(v => (double)(float)v), series.data);
                }
                Assert.Equal(new[] { comparator.GetObsName(), comparator.GetSimName(), "Difference" }, names);
            }
        }
    }
}
