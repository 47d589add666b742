using System;
using System.Text;

using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;


namespace TimeSeriesComparatorLib
{
    /// <summary>
    /// Wraps one dynamic item of a dfs0 file. The constructors open the file and read the header,
    /// time axis and item info. The time and data arrays stay null until a LoadData overload runs.
    /// </summary>
    public class TimeSeries
    {
        #region DATA FIELDS

        /// <summary>
        /// Log target for WriteLine. DisplayAllInfo replaces it with the caller's builder.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        #endregion Data fields

        #region PROPERTIES

        /// <summary>
        /// Filename contaning the time series
        /// </summary>
        public string fileName { get; private set; }

        /// <summary>
        /// Provides an access to the IDfsFile class
        /// </summary>
        public IDfsFile dfsFile { get; private set; }

        /// <summary>
        /// Provides an access to dfs0 file header
        /// </summary>
        public IDfsFileInfo header { get; private set; }

        /// <summary>
        /// Provides an access to the TimeAxis
        /// </summary>
        /// 
        public IDfsTemporalAxis timeAxis { get; private set; }

        /// <summary> Array of time. </summary>
        public DateTime[] time { get; private set; }

        /// <summary> 
        /// Number of the dynamic item to be accessed. 
        /// </summary>
        public int itemNumber { get; private set; }

        /// <summary>
        /// Provides an access to the ItemInfo
        /// </summary>
        public IDfsSimpleDynamicItemInfo itemInfo { get; private set; }

        /// <summary> Array of data. </summary>
        public double[] data { get; private set; }
        #endregion PROPERTIES


        #region CONSTRUCTORS
        /// <summary>
        /// Provide a time series from a dfs0 file
        /// This constructor implicitly selects the first item as the data of the time series.
        /// </summary>
        /// <param name="aFileName"></param>
        public TimeSeries(string aFileName) 
        {
            fileName = aFileName;
            // Item numbers are one-based, while ItemInfo is indexed from zero, hence itemNumber -
            // 1 elsewhere.
            itemNumber = 1;
            
            IDfsParameters parameters = DfsFileFactory.CreateDefaultParameters();
            parameters.Converters.Add(new DHI.Generic.MikeZero.DFS.Converters.DfsConvertToUbg());
            // read file
            dfsFile = DfsFileFactory.DfsGenericOpen(fileName, parameters);

            header = dfsFile.FileInfo;
            timeAxis = dfsFile.FileInfo.TimeAxis;
            itemInfo = dfsFile.ItemInfo[0];
        }

        /// <summary>
        /// Provide a time series from a dfs0 file
        /// The itemNumber must be provided by the user.
        /// </summary>
        /// <param name="aFileName"></param>
        /// <param name="anItemNumber"></param>
        public TimeSeries(string aFileName, int anItemNumber) 
        {
            fileName = aFileName;
            // Must lie between 1 and the number of items, or the ItemInfo lookup below fails.
            itemNumber = anItemNumber;

            IDfsParameters parameters = DfsFileFactory.CreateDefaultParameters();
            parameters.Converters.Add(new DHI.Generic.MikeZero.DFS.Converters.DfsConvertToUbg());
            // read file
            dfsFile = DfsFileFactory.DfsGenericOpen(fileName, parameters);

            header = dfsFile.FileInfo;
            timeAxis = dfsFile.FileInfo.TimeAxis;
            itemInfo = dfsFile.ItemInfo[itemNumber - 1];
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Retrieve the time and data values from the dfs0 file
        /// Note that the dfsFile is closed on exit.
        /// </summary>
        public void LoadData()    {
            // Get time instants
            time = timeAxis.GetDateTimes();

            // Holds one value per timestep. Only the first element of each read is kept, as a dfs0
            // item holds a single value per step.
            data = new double[timeAxis.NumberOfTimeSteps];
            
            IDfsItemData itemdata;
            // The first timestep is read once to position the cursor,
            // then the selected item is read for every timestep.
            itemdata = dfsFile.ReadItemTimeStep(1, 0);
            for (int i = 0; i < timeAxis.NumberOfTimeSteps; ++i)
            {
                itemdata = dfsFile.ReadItemTimeStep(itemNumber, i);
                data[i] = Convert.ToDouble(itemdata.Data.GetValue(0));
            }
            // The file is closed after reading, so dfsFile is not read again by this instance.
            dfsFile.Close();
        }

        /// <summary>
        /// Uses the given arrays as they are, without copying. They must have equal length, and a
        /// series used as simulation must be in ascending time order for the search in Synchronize.
        /// The file is closed without reading its data.
        /// </summary>
        public void LoadData(DateTime[] timeArr, double[] valArr)
        {
            time = timeArr;
            data = valArr;
            dfsFile.Close();
        }

        public void Close()
        {
            dfsFile.Close();
        }

        #region DISPLAY

        private void WriteLine(string s)
        {
            Console.WriteLine(s);
            sb.AppendLine(s);
        }

        public void DisplayAllInfo(string SectionTitle, StringBuilder sb)
        {
            // Later WriteLine calls from this instance append to the caller's builder, which puts
            // this series' details into the comparator's log.
            this.sb = sb;
            
            WriteLine(SectionTitle);
            
            DisplayHeader();
            DisplayTimeAxis();
            DisplayItemInfo();

            WriteLine("");
        }

        public void DisplayHeader()
        {
            WriteLine("");
            WriteLine("   Header info");
            WriteLine("      FullName: " + header.FileName);
            WriteLine("         Title: " + header.FileTitle);
        }

        public void DisplayTimeAxis()
        {
            WriteLine(""); 
            WriteLine("   TimeAxis info");
            WriteLine("            nt: " + timeAxis.NumberOfTimeSteps);  // Not nt
            if (timeAxis is IDfsEqCalendarAxis)  // Not IDfsEqTimeAxis 
            {
                WriteLine("            dt: " + (timeAxis as IDfsEqCalendarAxis).TimeStep + " " + timeAxis.TimeUnit);  // Not dt
                WriteLine("    Start Time: " + (timeAxis as IDfsEqCalendarAxis).StartDateTime.ToString());  // Not Start 
                WriteLine("      End Time: " + (timeAxis as IDfsEqCalendarAxis).EndDateTime().ToString());  // Not End
            }
            else if (timeAxis is IDfsNonEqCalendarAxis)// Not IDfsNonEqTimeAxis2
            {
                WriteLine("    Start Time: " + (timeAxis as IDfsNonEqCalendarAxis).StartDateTime.ToString());  // Not Start  
                WriteLine("      End Time: " + (timeAxis as IDfsNonEqCalendarAxis).EndDateTime().ToString());  // Not End 
            }
        }

        public void DisplayItemInfo()
        {
            WriteLine("");
            WriteLine("   Item Info");
            WriteLine("            no: " + itemInfo.ItemNumber);
            WriteLine("          Name: " + itemInfo.Name);
            WriteLine("          Unit: " + itemInfo.Quantity.Unit);
            WriteLine("              : " + itemInfo.Quantity.UnitAbbreviation);
            WriteLine("              : " + itemInfo.Quantity.UnitDescription);
            WriteLine("              : " + itemInfo.Quantity.UnitInt);
        }
        #endregion DISPLAY

        #endregion METHODS

    }
}
