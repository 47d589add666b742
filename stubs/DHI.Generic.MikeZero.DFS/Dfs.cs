// Stand-in for DHI's MIKE DFS library (DHI.Generic.MikeZero.DFS): it is not DHI's code.
// It holds only the members that TimeSeriesComparatorLib calls; its dfs0 files are plain text (see DfsFile.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DHI.Generic.MikeZero.DFS
{
    #region ENUMS

    public enum TimeAxisType { CalendarEquidistant, CalendarNonEquidistant }

    public enum DataValueType { Instantaneous }

    public enum DfsSimpleType { Float }

    public enum StatType { RegularStat }

    #endregion ENUMS

    #region INTERFACES

    /// <summary>
    /// Parameters for opening a dfs file.
    /// </summary>
    public interface IDfsParameters
    {
        List<object> Converters { get; }
    }

    /// <summary>
    /// A dfs file, opened for reading or created for writing.
    /// </summary>
    public interface IDfsFile
    {
        IDfsFileInfo FileInfo { get; }
        IList<IDfsDynamicItemInfo> ItemInfo { get; }

        /// <summary>
        /// Read the value of one item (from 1) at one time step (from 0).
        /// </summary>
        IDfsItemData ReadItemTimeStep(int itemNumber, int timestepIndex);

        /// <summary>
        /// Write the value of the next item; after the last item comes the first item of the next time step.
        /// The time, in seconds from the start of the axis, is used on a non-equidistant axis.
        /// </summary>
        void WriteItemTimeStepNext(double time, float[] data);

        void Close();
    }

    public interface IDfsFileInfo
    {
        string FileName { get; }
        string FileTitle { get; }
        IDfsTemporalAxis TimeAxis { get; }
    }

    public interface IDfsTemporalAxis
    {
        TimeAxisType TimeAxisType { get; }
        eumUnit TimeUnit { get; }
        int NumberOfTimeSteps { get; }
    }

    public interface IDfsEqCalendarAxis : IDfsTemporalAxis
    {
        DateTime StartDateTime { get; }
        double TimeStep { get; }
    }

    public interface IDfsNonEqCalendarAxis : IDfsTemporalAxis
    {
        DateTime StartDateTime { get; }
    }

    public interface IDfsSimpleDynamicItemInfo
    {
        int ItemNumber { get; }
        string Name { get; }
        eumQuantity Quantity { get; }
        DataValueType ValueType { get; }
    }

    public interface IDfsDynamicItemInfo : IDfsSimpleDynamicItemInfo
    {
    }

    public interface IDfsItemData
    {
        Array Data { get; }
    }

    #endregion INTERFACES

    #region FACTORIES AND BUILDERS

    /// <summary>
    /// Opens dfs files.
    /// </summary>
    public static class DfsFileFactory
    {
        public static IDfsParameters CreateDefaultParameters() { return new DfsParameters(); }

        /// <summary>
        /// Open a dfs0 file of the stand-in's text format for reading.
        /// </summary>
        public static IDfsFile DfsGenericOpen(string fileName, IDfsParameters parameters) { return DfsFile.Open(fileName); }
    }

    /// <summary>
    /// Creates the axes and the projection of a new dfs file.
    /// </summary>
    public class DfsFactory
    {
        // Projection and spatial axis are not kept by the stand-in
        public object CreateProjectionUndefined() { return null; }
        public object CreateAxisEqD0() { return null; }

        public IDfsEqCalendarAxis CreateTemporalEqCalendarAxis(eumUnit timeUnit, DateTime startDateTime, double startTimeOffset, double timeStep)
        {
            // The start time offset is folded into the start time here; DHI's axis keeps it apart
            // as its StartTimeOffset.
            return new DfsEqCalendarAxis { TimeUnit = timeUnit, StartDateTime = startDateTime.AddSeconds(startTimeOffset), TimeStep = timeStep };
        }

        public IDfsNonEqCalendarAxis CreateTemporalNonEqCalendarAxis(eumUnit timeUnit, DateTime startDateTime)
        {
            return new DfsNonEqCalendarAxis { TimeUnit = timeUnit, StartDateTime = startDateTime };
        }
    }

    /// <summary>
    /// Builds a new dfs file: its title, time axis and items.
    /// </summary>
    public class DfsBuilder
    {
        private DfsFileInfo fileInfo = new DfsFileInfo();
        private List<IDfsDynamicItemInfo> items = new List<IDfsDynamicItemInfo>();
        private IDfsFile file;

        /// <summary>
        /// The application title and version are dropped in this stub; DHI's builder keeps them in
        /// the file info.
        /// </summary>
        public static DfsBuilder Create(string fileTitle, string appTitle, int appVersion)
        {
            DfsBuilder builder = new DfsBuilder();
            builder.fileInfo.FileTitle = fileTitle;
            return builder;
        }

        // Data type, projection and statistics type are not kept by the stand-in
        public void SetDataType(int dataType) { }
        public void SetGeographicalProjection(object projection) { }
        public void SetItemStatisticsType(StatType statType) { }

        public void SetTemporalAxis(IDfsTemporalAxis temporalAxis) { fileInfo.TimeAxis = temporalAxis; }

        public DfsDynamicItemBuilder CreateDynamicItemBuilder() { return new DfsDynamicItemBuilder(); }

        public void AddDynamicItem(IDfsDynamicItemInfo itemInfo)
        {
            ((DfsDynamicItemInfo)itemInfo).ItemNumber = items.Count + 1;
            items.Add(itemInfo);
        }

        /// <summary>
        /// Create the file for writing; it is written to disk on Close().
        /// </summary>
        public void CreateFile(string fileName)
        {
            fileInfo.FileName = fileName;
            file = new DfsFile(fileInfo, items, true);
        }

        public IDfsFile GetFile() { return file; }
    }

    /// <summary>
    /// Builds one dynamic item of a new dfs file.
    /// </summary>
    public class DfsDynamicItemBuilder
    {
        private DfsDynamicItemInfo itemInfo = new DfsDynamicItemInfo();

        /// <summary>
        /// The data type is ignored, and every value is held as a float; DHI's builder keeps the
        /// given type.
        /// </summary>
        public void Set(string name, eumQuantity quantity, DfsSimpleType dataType)
        {
            itemInfo.Name = name;
            itemInfo.Quantity = quantity;
        }

        public void SetValueType(DataValueType valueType) { itemInfo.ValueType = valueType; }

        // Spatial axis and reference coordinates are not kept by the stand-in
        public void SetAxis(object spatialAxis) { }
        public void SetReferenceCoordinates(float x, float y, float z) { }

        public IDfsDynamicItemInfo GetDynamicItemInfo() { return itemInfo; }
    }

    #endregion FACTORIES AND BUILDERS

    #region EXTENSIONS

    /// <summary>
    /// Time instants of a calendar axis.
    /// </summary>
    public static class DfsExtensions
    {
        public static DateTime[] GetDateTimes(this IDfsTemporalAxis axis)
        {
            DfsCalendarAxis calendarAxis = (DfsCalendarAxis)axis;
            return calendarAxis.Times.Select(seconds => calendarAxis.StartDateTime.AddSeconds(seconds)).ToArray();
        }

        public static DateTime EndDateTime(this IDfsTemporalAxis axis)
        {
            DfsCalendarAxis calendarAxis = (DfsCalendarAxis)axis;
            return calendarAxis.StartDateTime.AddSeconds(calendarAxis.Times.LastOrDefault());
        }

        /// <summary>
        /// Time step of an equidistant axis; the stand-in's time unit is the second.
        /// </summary>
        public static double TimeStepInSeconds(this IDfsTemporalAxis axis) { return ((IDfsEqCalendarAxis)axis).TimeStep; }
    }

    #endregion EXTENSIONS

    #region IMPLEMENTATIONS

    internal class DfsParameters : IDfsParameters
    {
        public List<object> Converters { get; } = new List<object>();
    }

    internal class DfsFileInfo : IDfsFileInfo
    {
        public string FileName { get; set; }
        public string FileTitle { get; set; }
        public IDfsTemporalAxis TimeAxis { get; set; }
    }

    internal class DfsDynamicItemInfo : IDfsDynamicItemInfo
    {
        public int ItemNumber { get; set; }
        public string Name { get; set; }
        public eumQuantity Quantity { get; set; }
        public DataValueType ValueType { get; set; }
    }

    internal class DfsItemData : IDfsItemData
    {
        public Array Data { get; set; }
    }

    /// <summary>
    /// A calendar axis that keeps the time of each step, in seconds from its start.
    /// </summary>
    internal abstract class DfsCalendarAxis : IDfsTemporalAxis
    {
        public List<double> Times { get; } = new List<double>();
        public DateTime StartDateTime { get; set; }
        public eumUnit TimeUnit { get; set; }
        public int NumberOfTimeSteps { get { return Times.Count; } }
        public abstract TimeAxisType TimeAxisType { get; }

        public virtual void AddTimeStep(double seconds) { Times.Add(seconds); }
    }

    internal class DfsEqCalendarAxis : DfsCalendarAxis, IDfsEqCalendarAxis
    {
        public double TimeStep { get; set; }
        public override TimeAxisType TimeAxisType { get { return TimeAxisType.CalendarEquidistant; } }

        // The time of a step follows from the time step
        public override void AddTimeStep(double seconds) { Times.Add(Times.Count * TimeStep); }
    }

    internal class DfsNonEqCalendarAxis : DfsCalendarAxis, IDfsNonEqCalendarAxis
    {
        public override TimeAxisType TimeAxisType { get { return TimeAxisType.CalendarNonEquidistant; } }
    }

    #endregion IMPLEMENTATIONS
}

namespace DHI.Generic.MikeZero.DFS.Converters
{
    /// <summary>
    /// Converter handed to DfsGenericOpen; the stand-in's files have calendar axes only, so it has nothing to convert.
    /// </summary>
    public class DfsConvertToUbg
    {
    }
}
