using System;
using System.Linq;

using Xunit;

namespace TimeSeriesComparatorLib.Tests
{
    public class TimeSeriesTests
    {
        [Fact]
        public void LoadData_ReadsTimesAndValuesOfTheSelectedItem()
        {
            string file = Dfs0Files.Write(Dfs0Files.Observed);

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
    }
}
