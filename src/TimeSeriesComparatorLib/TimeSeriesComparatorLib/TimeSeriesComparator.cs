using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;


namespace TimeSeriesComparatorLib
{
    /// <summary>
    /// Class for loading and comparing two time series.
    /// Two files with time series based on DFS0 files are needed for the computations.
    /// Providing more than 1 item is not relevant.
    /// </summary>
    public class TimeSeriesComparator
    {
        #region FIELDS for variables

        /// <summary>
        /// Fixed-point with four decimals, e.g. 1.23456 prints as 1.2346. Statistics that were
        /// never computed print as NaN.
        /// </summary>
        private const string format = "F4";
        
        private TimeSeries obs;       // Item 1 = Analysed, Item 2 = Analysed + Unccertainty
        private string obsItemName;
        private string obsItemUnit;
        private DateTime obsStartTime;
        private DateTime obsEndTime;

        private TimeSeries sim;
        private string simItemName;
        private string simItemUnit;
        private DateTime simStartTime;
        private DateTime simEndTime;
        
        /// <summary>
        /// Window of the comparison. The constructor sets it to the overlap of both series, and
        /// SetTimeInterval may reset it but keeps it inside the simulated period.
        /// </summary>
        private DateTime timeStart;
        private DateTime timeEnd;

        #region Performance Measures - Common time instants & variables & Indices
        // Common time instants
        /// <summary>
        /// Common indices for the interpolated values from the simulated time series
        /// </summary>
        private List<DateTime> t = new List<DateTime>();

        #region Performance Measures - Variables for Observation part
        /// <summary>
        /// Observed (Analysed) values
        /// </summary>
        private List<double> x = new List<double>();
        /// <summary>
        /// These statistics stay NaN until ComputePerformanceIndices runs on at least one
        /// synchronized point.
        /// </summary>
        private double _dXmean = double.NaN;
        private double _dXrms = double.NaN;
        private double _dXmax = double.NaN;
        private double _dXmin = double.NaN;
        #endregion

        #region Performance Measures - Variables for Simulation part
        /// <summary>
        /// Simulated values
        /// </summary>
        private List<double> y = new List<double>();
        private double _dYmean = double.NaN;
        private double _dYrms = double.NaN;
        private double _dYmax = double.NaN;
        private double _dYmin = double.NaN;
        #endregion

        #region Performance Measures - Variables for Residual part (obs - sim)
        // Residuals (observed - simulated)
        /// <summary>
        /// Difference between the observed values and the simulated values
        /// </summary>
        private List<double> d = new List<double>();
        private double _dDmax = double.NaN;
        private double _dDmin = double.NaN;
        /// <summary>
        /// mean of residuals (bias or mean error)
        /// </summary>
        private double _dME = double.NaN;
        private double _dMAE = double.NaN;
        private double _dRMSE = double.NaN;
        /// <summary>
        /// Standard Deviation of the residuals
        /// </summary>
        private double _dSDOR = double.NaN;
        /// <summary>
        /// Coefficient of determination
        /// </summary>
        private double _dCOD = double.NaN;
        /// <summary>
        /// Coefficient of Efficiency (Nash-Sutcliffe)
        /// </summary>
        private double _dCOE = double.NaN;
        /// <summary>
        /// Index of Agreement
        /// </summary>
        private double _dIOA = double.NaN;
        #endregion

        // Variabes for logging the steps in a string
        private StringBuilder sb = new StringBuilder();
        #endregion Performance Measures - Common time instants & variables & Indices


        #endregion FIELDS

        #region ACCESSOR METHODS

        /// <summary>
        /// Provide the full log with the steps of the actions performed.
        /// </summary>
        /// <returns></returns>
        public string LogInfo()
        {
            return sb.ToString();
        }

        #region Common time instants
        /// <summary>Returns common time instants for the two time series.</summary>
        /// <returns>List containing the common time instants for the two time series.</returns>
        public List<DateTime> GetSynchronizedTime() { return t; }
        #endregion Common time instants

        #region Observation data
        /// <summary>Returns observed values for common time instants.</summary>
        /// <returns>List containing the observed values for common time instants.</returns>
        public List<double> GetSynchronizedObsData() { return x; }
        #endregion Observation data

        #region Simulation data
        /// <summary>Returns simulated values for common time instants.</summary>
        /// <returns>List containing the simulated values for common time instants.</returns>
        public List<double> GetSynchronizedSimData() { return y; }
        #endregion Simulation data

        #region Residual data
        /// <summary>Returns difference between the observed values and the simulated values for common time instants.</summary>
        /// <returns>List containing the difference between the observed values and the simulated values for common time instants.</returns>
        public List<double> GetSynchronizedDiffData() { return d; }
        #endregion Residual data

        #region Performance Indices

        /// <summary>
        /// These return NaN until ComputePerformanceIndices has run on a non-empty synchronized
        /// set.
        /// </summary>
        public double GetMeanError() { return _dME; }
        public double GetMeanAbsoluteError() { return _dMAE; }
        public double GetRootMeanSquareError() { return _dRMSE; }
        public double GetStandartDeviationOfResiduals() { return _dSDOR; }
        public double GetCoefficientOfDetermination() { return _dCOD; }
        public double GetCoefficientOfEfficiency() { return _dCOE; }
        public double GetIndexOfAgreement() { return _dIOA; }

        #endregion Performance Indices

        #region Statistics

        public string GetObsName() { return obsItemName; }
        public string GetObsUnit() { return obsItemUnit; }

        public double GetObsMin() { return _dXmin; }
        public double GetObsMax() { return _dXmax; }
        public double GetObsMean() { return _dXmean; }
        /// <summary>
        /// Population standard deviation of the observed values about their mean, with the sum
        /// divided by n.
        /// </summary>
        public double GetObsStd() { return _dXrms; }

        public double GetDiffMin() { return _dDmin; }
        public double GetDiffMax() { return _dDmax; }

        public string GetSimUnit() { return simItemUnit; }
        public string GetSimName() { return simItemName; }

        public double GetSimMin() { return _dYmin; }
        public double GetSimMax() { return _dYmax; }
        public double GetSimMean() { return _dYmean; }
        public double GetSimStd() { return _dYrms; }

        #endregion Statistics
        #endregion ACCESSOR METHODS

        #region CONSTRUCTOR

        /// <summary>
        /// LoadData must be called on both series before Synchronize, which reads their time and
        /// data arrays. Only the selected item of each file is used. If a time axis is neither an
        /// equidistant nor a non-equidistant calendar axis, its start and end stay at
        /// DateTime.MinValue.
        /// </summary>
        public TimeSeriesComparator(TimeSeries anObs, TimeSeries aSim) 
        {
            // No safeguard for the definition of time series. Assuming that they are defined on their dfs0 file.
            // Beware: only the first item is used.
            // Beware: the file is not closed but the garbage collector will do it "after" operations.

            obs = anObs;
            obsItemName = obs.itemInfo.Name;
            obsItemUnit = obs.itemInfo.Quantity.UnitAbbreviation;
            if (obs.timeAxis is IDfsEqCalendarAxis) // Not IDfsEqTimeAxis  
            {
                obsStartTime = (obs.timeAxis as IDfsEqCalendarAxis).StartDateTime;  // Not Start 
                obsEndTime = (obs.timeAxis as IDfsEqCalendarAxis).EndDateTime();    // Not End
            }
            else if (obs.timeAxis is IDfsNonEqCalendarAxis) // Not IDfsNonEqTimeAxis2
            {
                obsStartTime = (obs.timeAxis as IDfsNonEqCalendarAxis).StartDateTime;  // Not Start 
                obsEndTime = (obs.timeAxis as IDfsNonEqCalendarAxis).EndDateTime();    // Not End 
            }

            sim = aSim;
            simItemName = sim.itemInfo.Name;
            simItemUnit = sim.itemInfo.Quantity.UnitAbbreviation;
            if (sim.timeAxis is IDfsEqCalendarAxis) // Not IDfsEqTimeAxis 
            {
                simStartTime = (sim.timeAxis as IDfsEqCalendarAxis).StartDateTime;  // Not Start  
                simEndTime = (sim.timeAxis as IDfsEqCalendarAxis).EndDateTime();    // Not End
            }
            else if (sim.timeAxis is IDfsNonEqCalendarAxis) // Not IDfsNonEqTimeAxis2
            {
                simStartTime = (sim.timeAxis as IDfsNonEqCalendarAxis).StartDateTime;  // Not Start  
                simEndTime = (sim.timeAxis as IDfsNonEqCalendarAxis).EndDateTime();    // Not End 
            }

            // The default window is the overlap of the two series: the later start and the earlier
            // end. E.g. obs on days 1 to 31 and sim on days 10 to 50 give days 10 to 31. Without
            // overlap, start is after end and Synchronize finds nothing.
            timeStart = (obsStartTime >= simStartTime) ? obsStartTime : simStartTime;
            timeEnd = (obsEndTime >= simEndTime) ? simEndTime : obsEndTime;

            WriteLine("Time Series Comparator");
            WriteLine("");
            anObs.DisplayAllInfo("OBSERVATION:", sb);
            aSim.DisplayAllInfo("SIMULATION:", sb);
            
        }

        #endregion CONSTRUCTOR

        #region METHODS combining the obs and sim

        /// <summary>
        /// Set the starting and ending time used for the computation of the performance measures
        /// (kept inside the simulated period, where the simulation can be interpolated)
        /// </summary>
        /// <param name="atimeStart">Starting time</param>
        /// <param name="atimeEnd">Ending time</param>
        public void SetTimeInterval(DateTime atimeStart, DateTime atimeEnd)
        {
            // Only the simulated period bounds the window, because interpolation needs a simulated
            // value on each side. Observation bounds need no clipping, since Synchronize only
            // visits existing observation times.
            timeStart = (atimeStart >= simStartTime) ? atimeStart : simStartTime;
            timeEnd = (atimeEnd >= simEndTime) ? simEndTime : atimeEnd;
        }

        /// <summary>
        /// Write the string on the console and in the log string
        /// </summary>
        /// <param name="s"></param>
        private void WriteLine(string s)
        {
            Console.WriteLine(s);
            sb.AppendLine(s);
        }

        /// <summary>
        /// Combine the observations and the simulations by symchronizing the 2 time series.
        /// A simple linear interpolation scheme is used for the simulations.
        /// </summary>
        public void Synchronize()
        {
            // Matches are appended to t, x, y and d, which are not cleared here, so each call adds
            // to what earlier calls found. The four lists grow together, and index i refers to the
            // same instant in all of them.
            WriteLine("\nSynchronization of OBS and SIM TS");
            
            for (int i = 0; i < obs.time.Length; i++)
            {
                // Bounds are inclusive, so observations exactly at the window start or end are
                // kept.
                if (obs.time[i] >= timeStart && obs.time[i] <= timeEnd)
                {
                    int j = 0;
                    // Finds the first simulated time not earlier than the observation, scanning
                    // from the start for every observation. Capping j at the last index keeps
                    // sim.time[j] in range. Because the window lies inside the simulated period,
                    // sim.time[0] is never later than the observation, so j is at least 1 whenever
                    // the interpolation branch runs.
                    while (j < sim.timeAxis.NumberOfTimeSteps - 1 && sim.time[j] < obs.time[i])
                    {
                        j++;
                    }

                    // Exact hit: the simulated value is taken without interpolation.
                    if (sim.time[j] == obs.time[i])
                    {
                        t.Add(obs.time[i]);
                        x.Add(obs.data[i]);
                        y.Add(sim.data[j]);
                        d.Add(obs.data[i] - sim.data[j]);
                    }
                    else
                    {
                        double a, b, c;
                        double simTime0, simTime1, tObs;
                        double y0, y1;

                        // Times become OLE Automation dates (days as a double), so the line can be
                        // built with plain arithmetic.
                        simTime0 = sim.time[j - 1].ToOADate();
                        simTime1 = sim.time[j].ToOADate();
                        tObs = obs.time[i].ToOADate();

                        y0 = sim.data[j - 1];
                        y1 = sim.data[j];

                        // Line through the 2 simulated values surrounding the obs. time instant
                        b = (y1 - y0) / (simTime1 - simTime0);
                        // a is the intercept, averaged over both end points, so the line passes
                        // through (simTime0, y0) and (simTime1, y1). E.g. days 10 and 12 with
                        // values 2 and 6 give b = 2 and a = 0.5 * (8 - 44) = -18. At day 11 this
                        // gives c = 22 - 18 = 4.
                        a = 0.5 * (y0 + y1 - b * (simTime0 + simTime1));
                        c = b * tObs + a;

                        t.Add(obs.time[i]);
                        x.Add(obs.data[i]);
                        y.Add(c);
                        d.Add(obs.data[i] - c);
                    }

                }

            }

            WriteLine("   " + t.Count + " common data found");
        }

        #endregion

        #region METHODS for statistics, performance & display

        /// <summary>
        /// Compute performance indices for the obs and sim values are on the same time scale
        /// </summary>
        public void ComputePerformanceIndices()
        {
            // Count/nt is the number of values on the synchronized list
            int nt = t.Count;

            // With no common points every statistic keeps its previous value (NaN on a fresh
            // instance), and nothing is divided by zero.
            if (nt == 0) return;

            // Min and max start from the first element, so no sentinel value is needed.
            _dXmin = x[0];
            _dXmax = x[0];
            _dYmin = y[0];
            _dYmax = y[0];
            _dDmin = d[0];
            _dDmax = d[0];

            double sumX = 0;
            double sumY = 0;
            double sumD = 0;
            double sumAD = 0;
            double sumD2 = 0;
                        
            for (int i = 0; i < nt; i++)
            {
                _dXmin = Math.Min(_dXmin, x[i]);
                _dYmin = Math.Min(_dYmin, y[i]);
                _dDmin = Math.Min(_dDmin, d[i]);

                _dXmax = Math.Max(_dXmax, x[i]);
                _dYmax = Math.Max(_dYmax, y[i]);
                _dDmax = Math.Max(_dDmax, d[i]);

                sumX = sumX + x[i];
                sumY = sumY + y[i];
                sumD = sumD + d[i];
                sumAD = sumAD + Math.Abs(d[i]);
                sumD2 = sumD2 + d[i] * d[i];
            }

            // All averages divide by n, not n - 1, so these are population figures.
            _dXmean = sumX / nt;
            _dYmean = sumY / nt;
            _dME = sumD / nt;
            _dMAE = sumAD / nt;
            _dRMSE = Math.Sqrt(sumD2 / nt);

            double sigXX = 0;
            double sigYY = 0;
            double sigDD = 0;
            double sigXY = 0;
            double sigAA = 0;

            for (int i = 0; i < nt; i++)
            {
                sigXX += (x[i] - _dXmean) * (x[i] - _dXmean);
                sigYY += (y[i] - _dYmean) * (y[i] - _dYmean);
                sigDD += (d[i] - _dME) * (d[i] - _dME);
                sigXY += (x[i] - _dXmean) * (y[i] - _dYmean);
                // Index of agreement term |y - mean(x)| + |x - mean(x)|, squared and summed below.
                double sumaa = Math.Abs(y[i] - _dXmean) + Math.Abs(x[i] - _dXmean);
                sigAA += sumaa * sumaa;
            }

            _dXrms = Math.Sqrt(sigXX / nt);
            _dYrms = Math.Sqrt(sigYY / nt);
            _dSDOR = Math.Sqrt(sigDD / nt);
            // Square of the correlation between x and y. If either series is constant, the result
            // is NaN.
            _dCOD = sigXY * sigXY / (sigXX * sigYY);
            // Nash-Sutcliffe efficiency. A value of 1 is a perfect fit, 0 is no better than the
            // observed mean, and a negative value is worse. E.g. a squared error sum of 2 against
            // a spread sum of 8 gives 0.75.
            _dCOE = 1 - sumD2 / sigXX;
            // Lies between 0 and 1 when defined, because each |x - y| is at most |x - mean| + |y -
            // mean|. A value of 1 is a perfect fit.
            _dIOA = 1 - sumD2 / sigAA;
        }

        public void DisplayStatistics()
        {
            WriteLine("\nTime Interval for Comparison");
            WriteLine("    Start Time: " + timeStart.ToString());
            WriteLine("      End Time: " + timeEnd.ToString());

            WriteLine("\nStatistics");
            WriteLine("          OBS.      SIM.");
            // Columns are aligned by padding spaces only, so they shift when values differ in
            // digit count or sign.
            WriteLine("    Min: " + string.Format("{0}   ", _dXmin.ToString(format)) + string.Format("{0}", _dYmin.ToString(format)));
            WriteLine("    Max:  " + string.Format("{0}    ", _dXmax.ToString(format)) + string.Format("{0}", _dYmax.ToString(format)));
            WriteLine("   Mean: " + string.Format("{0}   ", _dXmean.ToString(format)) + string.Format("{0}", _dYmean.ToString(format)));
            WriteLine("    RMS:  " + string.Format("{0}  ", _dXrms.ToString(format)) + string.Format("{0}", _dYrms.ToString(format)));
        }

        public void DisplayPerformanceV1()
        {
            WriteLine("\nPerformance Measures");
            WriteLine("   ME   = " + _dME.ToString(format));
            WriteLine("   MAE  = " + _dMAE.ToString(format));
            WriteLine("   RMSE = " + _dRMSE.ToString(format));
            WriteLine("   SDOR = " + _dSDOR.ToString(format));
            WriteLine("   COD  = " + _dCOD.ToString(format));
            WriteLine("   COE  = " + _dCOE.ToString(format));
            WriteLine("   IOA  = " + _dIOA.ToString(format));
        }

        /// <summary>
        /// Writes x, y and d as three items of a new dfs0 file. At least one synchronized point is
        /// needed, since t[0] fixes the start of the time axis. E.g. "res.dfs0" with index 2 writes
        /// "res - Combination 2.dfs0" in the same folder.
        /// </summary>
        public void WriteOutputDfs0File(string outputFilename, string title, int index)
        {

            // add index at the end of the filename for the combination of obs and unc.
            string newFilename = Path.GetFileNameWithoutExtension(outputFilename);
            newFilename = newFilename + " - Combination " + index.ToString() + ".dfs0";
            string directory = Path.GetDirectoryName(outputFilename);
            string fullFilename = Path.Combine(directory, newFilename);

            DfsFactory dfsFactory = new DfsFactory();
            string rootKey = DHI.DHIfl.DHIRegistry.GetRootKey();
            string[] stringArray = rootKey.Split(new char[] { '\\' });
            // The application version is the last backslash-separated part of the registry root
            // key. int.Parse throws if that part is not a number.
            int appVersion = int.Parse(stringArray[stringArray.Length - 1]);
            DfsBuilder builder = DfsBuilder.Create(title, "MIKE", appVersion);

            builder.SetDataType(0);
            builder.SetGeographicalProjection(dfsFactory.CreateProjectionUndefined());

            IDfsTemporalAxis axis;
            // Equidistant observation files keep their time unit and time step, starting at the
            // first common instant. All others get a non-equidistant axis.
            if (obs.dfsFile.FileInfo.TimeAxis.TimeAxisType == TimeAxisType.CalendarEquidistant)
            {
                axis = dfsFactory.CreateTemporalEqCalendarAxis(obs.dfsFile.FileInfo.TimeAxis.TimeUnit, t[0], 0, obs.dfsFile.FileInfo.TimeAxis.TimeStepInSeconds());
            }
            else
            {
                axis = dfsFactory.CreateTemporalNonEqCalendarAxis(obs.dfsFile.FileInfo.TimeAxis.TimeUnit, t[0]);
            }

            builder.SetTemporalAxis(axis);
            builder.SetItemStatisticsType(StatType.RegularStat);

            // itemNumber is one-based, while ItemInfo is indexed from zero.
            IDfsDynamicItemInfo obsDynamicItemInfo = obs.dfsFile.ItemInfo[obs.itemNumber - 1];
            DfsDynamicItemBuilder dynamicItemBuilder = builder.CreateDynamicItemBuilder();
            dynamicItemBuilder.Set(obsDynamicItemInfo.Name, DHI.Generic.MikeZero.eumQuantity.Create(obsDynamicItemInfo.Quantity.Item, obsDynamicItemInfo.Quantity.Unit), DfsSimpleType.Float);
            dynamicItemBuilder.SetValueType(obsDynamicItemInfo.ValueType);
            dynamicItemBuilder.SetAxis(dfsFactory.CreateAxisEqD0());
            dynamicItemBuilder.SetReferenceCoordinates(1, 2, 3);
            builder.AddDynamicItem(dynamicItemBuilder.GetDynamicItemInfo());

            IDfsDynamicItemInfo simDynamicItemInfo = sim.dfsFile.ItemInfo[sim.itemNumber - 1];
            dynamicItemBuilder = builder.CreateDynamicItemBuilder();
            // The simulated and difference items take the observation's quantity, unit and value
            // type, so all three items are written in the same unit.
            dynamicItemBuilder.Set(simDynamicItemInfo.Name, DHI.Generic.MikeZero.eumQuantity.Create(obsDynamicItemInfo.Quantity.Item, obsDynamicItemInfo.Quantity.Unit), DfsSimpleType.Float);
            dynamicItemBuilder.SetValueType(obsDynamicItemInfo.ValueType);
            dynamicItemBuilder.SetAxis(dfsFactory.CreateAxisEqD0());
            dynamicItemBuilder.SetReferenceCoordinates(1, 2, 3);
            builder.AddDynamicItem(dynamicItemBuilder.GetDynamicItemInfo());

            dynamicItemBuilder = builder.CreateDynamicItemBuilder();
            dynamicItemBuilder.Set("Difference", DHI.Generic.MikeZero.eumQuantity.Create(obsDynamicItemInfo.Quantity.Item, obsDynamicItemInfo.Quantity.Unit), DfsSimpleType.Float);
            dynamicItemBuilder.SetValueType(obsDynamicItemInfo.ValueType);
            dynamicItemBuilder.SetAxis(dfsFactory.CreateAxisEqD0());
            dynamicItemBuilder.SetReferenceCoordinates(1, 2, 3);
            builder.AddDynamicItem(dynamicItemBuilder.GetDynamicItemInfo());

            builder.CreateFile(fullFilename);
            IDfsFile dfsFile = builder.GetFile();

            // write values to file
            for (int i = 0; i < x.Count; i++)
            {
                // Times are seconds relative to t[0], which is also the axis start.
                double currentTimeInSeconds = (t[i] - t[0]).TotalSeconds;

                // Each call writes the next item of the current timestep, cycling through the
                // items in the order they were added. These three calls must stay in x, y, d
                // order. Values are narrowed to float as the items are defined.
                dfsFile.WriteItemTimeStepNext(currentTimeInSeconds, new float[] { (float)x[i] });
                dfsFile.WriteItemTimeStepNext(currentTimeInSeconds, new float[] { (float)y[i] });
                dfsFile.WriteItemTimeStepNext(currentTimeInSeconds, new float[] { (float)d[i] });

            }

            dfsFile.Close();
        }

        #endregion METHODS
    }

}
