// Stand-in for DHI's MIKE EUM library (DHI.Generic.MikeZero): it is not DHI's code.
// It holds only the items and units that this project's example and tests use.
using System.Collections.Generic;

namespace DHI.Generic.MikeZero
{
    /// <summary>
    /// EUM items (kinds of quantity) known to the stand-in.
    /// </summary>
    public enum eumItem
    {
        eumIWaterLevel
    }

    /// <summary>
    /// EUM units known to the stand-in.
    /// </summary>
    public enum eumUnit
    {
        eumUsec,
        eumUmeter
    }

    /// <summary>
    /// An EUM item with its unit.
    /// </summary>
    public class eumQuantity
    {
        // Abbreviation and description of each unit
        private static readonly Dictionary<eumUnit, string[]> unitNames = new Dictionary<eumUnit, string[]>
        {
            { eumUnit.eumUsec, new string[] { "sec", "second" } },
            { eumUnit.eumUmeter, new string[] { "m", "meter" } }
        };

        /// <summary>
        /// Create a quantity from an item and a unit.
        /// </summary>
        public static eumQuantity Create(eumItem item, eumUnit unit) { return new eumQuantity { Item = item, Unit = unit }; }

        public eumItem Item { get; private set; }
        public eumUnit Unit { get; private set; }
        public string UnitAbbreviation { get { return unitNames[Unit][0]; } }
        public string UnitDescription { get { return unitNames[Unit][1]; } }
        public int UnitInt { get { return (int)Unit; } }
    }
}
