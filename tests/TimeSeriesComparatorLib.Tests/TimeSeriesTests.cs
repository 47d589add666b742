/*
 * Tests of TimeSeries on the Observed and Simulated test files. They cover reading the times and
 * values of a chosen item, replacing them from arrays, and the header, time-axis and item text
 * that the display methods write.
 */
using System;
using System.Linq;
using System.Text;

using Xunit;

namespace TimeSeriesComparatorLib.Tests
{
    public class TimeSeriesTests
    {
        [Fact]
        public void LoadData_ReadsTimesAndValuesOfTheSelectedItem()
        {
            string file = Dfs0Files.Write(Dfs0Files.Observed);

            // Without an item number, the values of the first item are read.
            TimeSeries first = new TimeSeries(file);
            first.LoadData();
            TimeSeries second = new TimeSeries(file, 2);
            second.LoadData();

            DateTime start = new DateTime(2026, 1, 1);
            Assert.Equal(Enumerable.Range(0, 6).Select(h => start.AddHours(h)), first.time);
            Assert.Equal(new double[] { 1, 2, 3, 6, 4, 6 }, first.data);
            Assert.Equal("Observed level + uncertainty", second.itemInfo.Name);
            Assert.Equal(new double[] { 1.5, 2.5, 3.5, 6.5, 4.5, 6.5 }, second.data);
        }

        [Fact]
        public void LoadData_WithArrays_ReplacesTimesAndValues()
        {
            TimeSeries series = new TimeSeries(Dfs0Files.Write(Dfs0Files.Observed));
            DateTime[] times = { new DateTime(2026, 2, 1) };
            double[] values = { 7.5 };

            series.LoadData(times, values);

            // Assert.Same shows that the given arrays are kept as they are, not copied.
            Assert.Same(times, series.time);
            Assert.Same(values, series.data);
        }

        [Fact]
        public void DisplayAllInfo_WritesHeaderTimeAxisAndItemInfo_ForBothAxisTypes()
        {
            StringBuilder obsLog = new StringBuilder();
            StringBuilder simLog = new StringBuilder();

            // DisplayAllInfo is called without LoadData and is still expected to report the time
            // axis and the item.
            new TimeSeries(Dfs0Files.Write(Dfs0Files.Observed), 2).DisplayAllInfo("OBSERVATION:", obsLog);
            new TimeSeries(Dfs0Files.Write(Dfs0Files.Simulated)).DisplayAllInfo("SIMULATION:", simLog);

            string obs = obsLog.ToString();
            Assert.StartsWith("OBSERVATION:", obs);
            Assert.Contains("Title: Observed", obs);
            // nt is the number of time steps, and dt is the equidistant time step with its unit.
            Assert.Contains("nt: 6", obs);
            Assert.Contains("dt: 3600 eumUsec", obs);
            // Times are expected in DateTime's default ToString form, so the expectation is built
            // the same way and follows the current culture.
            Assert.Contains("Start Time: " + new DateTime(2026, 1, 1, 0, 0, 0), obs);
            Assert.Contains("End Time: " + new DateTime(2026, 1, 1, 5, 0, 0), obs);
            Assert.Contains("no: 2", obs);
            Assert.Contains("Name: Observed level + uncertainty", obs);
            // The unit abbreviation of eumUmeter, "m", ends its line.
            Assert.Contains(": m" + Environment.NewLine, obs);
            string sim = simLog.ToString();
            Assert.Contains("nt: 3", sim);
            // A non-equidistant axis gets no dt line.
            Assert.DoesNotContain("dt:", sim);
            Assert.Contains("Start Time: " + new DateTime(2026, 1, 1, 0, 30, 0), sim);
            Assert.Contains("End Time: " + new DateTime(2026, 1, 1, 4, 0, 0), sim);
        }

        [Fact]
        public void DisplayMethods_CalledAlone_PrintWithoutAnException()
        {
            TimeSeries series = new TimeSeries(Dfs0Files.Write(Dfs0Files.Observed));

            Exception error = Record.Exception(() =>
            {
                // Called without a log and without LoadData, the display methods are expected not
                // to throw.
                series.DisplayHeader();
                series.DisplayTimeAxis();
                series.DisplayItemInfo();
            });

            Assert.Null(error);
        }
    }
}
