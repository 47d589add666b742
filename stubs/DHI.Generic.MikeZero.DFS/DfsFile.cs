// Stand-in for DHI's MIKE DFS library (DHI.Generic.MikeZero.DFS): it is not DHI's code.
// Its dfs0 file is plain text, in InvariantCulture:
//   Title: <title>
//   TimeAxis: CalendarEquidistant <yyyy-MM-dd HH:mm:ss> <time step in seconds>
//     or     CalendarNonEquidistant <yyyy-MM-dd HH:mm:ss>
//   Item: <name>; <eumItem>; <eumUnit>; <DataValueType>        (one line per item)
//   <yyyy-MM-dd HH:mm:ss> <value of item 1> <value of item 2> ...   (one line per time step)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DHI.Generic.MikeZero.DFS
{
    /// <summary>
    /// A dfs0 file held in memory: read whole on opening, written whole on closing when it was created.
    /// </summary>
    internal class DfsFile : IDfsFile
    {
        private const string timeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        private bool created;
        // One array of values per time step, one value per item
        private List<float[]> steps = new List<float[]>();
        private int nextItem;

        public IDfsFileInfo FileInfo { get; private set; }
        public IList<IDfsDynamicItemInfo> ItemInfo { get; private set; }

        public DfsFile(IDfsFileInfo fileInfo, IList<IDfsDynamicItemInfo> itemInfo, bool created)
        {
            FileInfo = fileInfo;
            ItemInfo = itemInfo;
            this.created = created;
        }

        public static DfsFile Open(string fileName)
        {
            DfsFileInfo fileInfo = new DfsFileInfo { FileName = fileName };
            DfsFile file = new DfsFile(fileInfo, new List<IDfsDynamicItemInfo>(), false);
            DfsCalendarAxis axis = null;
            foreach (string line in File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0))
            {
                string[] fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (fields[0] == "Title:")
                {
                    fileInfo.FileTitle = line.Substring(line.IndexOf(':') + 1).Trim();
                }
                else if (fields[0] == "TimeAxis:")
                {
                    DateTime start = DateTime.Parse(fields[2] + " " + fields[3], culture);
                    if (Enum.Parse<TimeAxisType>(fields[1]) == TimeAxisType.CalendarEquidistant)
                        axis = new DfsEqCalendarAxis { StartDateTime = start, TimeStep = double.Parse(fields[4], culture) };
                    else
                        axis = new DfsNonEqCalendarAxis { StartDateTime = start };
                    fileInfo.TimeAxis = axis;
                }
                else if (fields[0] == "Item:")
                {
                    string[] parts = line.Substring(line.IndexOf(':') + 1).Split(';').Select(p => p.Trim()).ToArray();
                    file.ItemInfo.Add(new DfsDynamicItemInfo
                    {
                        ItemNumber = file.ItemInfo.Count + 1,
                        Name = parts[0],
                        Quantity = eumQuantity.Create(Enum.Parse<eumItem>(parts[1]), Enum.Parse<eumUnit>(parts[2])),
                        ValueType = Enum.Parse<DataValueType>(parts[3])
                    });
                }
                else
                {
                    DateTime time = DateTime.Parse(fields[0] + " " + fields[1], culture);
                    axis.AddTimeStep((time - axis.StartDateTime).TotalSeconds);
                    file.steps.Add(fields.Skip(2).Select(v => float.Parse(v, culture)).ToArray());
                }
            }
            return file;
        }

        public IDfsItemData ReadItemTimeStep(int itemNumber, int timestepIndex)
        {
            // This stub's item data holds only the value; DHI's item data also carries the time of
            // the step.
            return new DfsItemData { Data = new float[] { steps[timestepIndex][itemNumber - 1] } };
        }

        public void WriteItemTimeStepNext(double time, float[] data)
        {
            if (nextItem == 0)
            {
                steps.Add(new float[ItemInfo.Count]);
                ((DfsCalendarAxis)FileInfo.TimeAxis).AddTimeStep(time);
            }
            steps[steps.Count - 1][nextItem] = data[0];
            nextItem = (nextItem + 1) % ItemInfo.Count;
        }

        /// <summary>
        /// Write a created file to disk; a file opened for reading is left as it is.
        /// </summary>
        public void Close()
        {
            if (!created) return;
            IDfsTemporalAxis axis = FileInfo.TimeAxis;
            List<string> lines = new List<string> { "Title: " + FileInfo.FileTitle };
            string timeStep = axis is IDfsEqCalendarAxis eqAxis ? " " + eqAxis.TimeStep.ToString(culture) : "";
            lines.Add("TimeAxis: " + axis.TimeAxisType + " " + ((DfsCalendarAxis)axis).StartDateTime.ToString(timeFormat, culture) + timeStep);
            foreach (IDfsDynamicItemInfo item in ItemInfo)
            {
                lines.Add("Item: " + string.Join("; ", item.Name, item.Quantity.Item, item.Quantity.Unit, item.ValueType));
            }
            DateTime[] times = axis.GetDateTimes();
            for (int i = 0; i < steps.Count; i++)
            {
                lines.Add(times[i].ToString(timeFormat, culture) + " " + string.Join(" ", steps[i].Select(v => v.ToString(culture))));
            }
            File.WriteAllLines(FileInfo.FileName, lines);
        }
    }
}
