using TimeSeriesComparatorLib;

namespace CompareTimeSeries
{
    /// <summary>
    /// Compares an observed and a simulated dfs0 time series.
    /// Usage: CompareTimeSeries observed.dfs0 simulated.dfs0 output.dfs0
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            TimeSeries obs = new TimeSeries(args[0]);
            obs.LoadData();
            TimeSeries sim = new TimeSeries(args[1]);
            sim.LoadData();

            TimeSeriesComparator comparator = new TimeSeriesComparator(obs, sim);
            comparator.Synchronize();
            comparator.ComputePerformanceIndices();
            comparator.DisplayStatistics();
            comparator.DisplayPerformanceV1();
            // As the output test shows, the file is written beside args[2] as "<name> -
            // Combination 1.dfs0", not at args[2] itself.
            comparator.WriteOutputDfs0File(args[2], "Observed and simulated water level", 1);
        }
    }
}
