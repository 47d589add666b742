using System;
using System.IO;

namespace TimeSeriesComparatorLib.Tests
{
    /// <summary>
    /// Small dfs0 files in the stand-in's text format, written to the temporary folder.
    /// </summary>
    internal static class Dfs0Files
    {
        /// <summary>Hourly observations, item 2 = item 1 + uncertainty.</summary>
        public const string Observed = """
            Title: Observed
            TimeAxis: CalendarEquidistant 2026-01-01 00:00:00 3600
            Item: Observed level; eumIWaterLevel; eumUmeter; Instantaneous
            Item: Observed level + uncertainty; eumIWaterLevel; eumUmeter; Instantaneous
            2026-01-01 00:00:00 1 1.5
            2026-01-01 01:00:00 2 2.5
            2026-01-01 02:00:00 3 3.5
            2026-01-01 03:00:00 6 6.5
            2026-01-01 04:00:00 4 4.5
            2026-01-01 05:00:00 6 6.5
            """;

        /// <summary>Simulation on other instants, from 00:30 to 04:00.</summary>
        public const string Simulated = """
            Title: Simulated
            TimeAxis: CalendarNonEquidistant 2026-01-01 00:30:00
            Item: Simulated level; eumIWaterLevel; eumUmeter; Instantaneous
            2026-01-01 00:30:00 9
            2026-01-01 01:00:00 1
            2026-01-01 04:00:00 7
            """;

        /// <summary>Write a file and return its path.</summary>
        public static string Write(string content)
        {
            // A new Guid name for each call keeps tests from sharing or overwriting one file;
            // nothing here deletes the files afterwards.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dfs0");
            File.WriteAllText(path, content);
            return path;
        }
    }
}
