// Stand-in for DHI's DHIfl library: it is not DHI's code.
namespace DHI.DHIfl
{
    /// <summary>
    /// Plain stand-in for the registry of a MIKE installation, which this machine does not have.
    /// </summary>
    public static class DHIRegistry
    {
        /// <summary>
        /// Registry key of the stand-in's MIKE installation; its last segment is the version number.
        /// </summary>
        public static string GetRootKey() { return @"SOFTWARE\DHI\MIKE Zero\1"; }
    }
}
