using Clearcore2.Data;
using Clearcore2.Data.DataAccess.SampleData;

namespace WiffReaderToCom
{
    /// <summary>
    /// Collection of utility classes to get to Wiff data from Torsano ClearCore producto throug COM interop
    /// </summary>
    internal static class WiffObjectConvertor
    {
        /// <summary>
        /// Convert a 2D data set to two arrays corresponding to x and y values.
        /// </summary>
        /// <param name="clData">Input 2D data object.</param>
        /// <param name="xValue"> x-values, or spectral coordinates (m/z, sample coordinate, wavelength).</param>
        /// <param name="yValue"> y-values, or spectral intensity in selected x-coordinates.</param>
        internal static bool XYDataToArray(XYData clData, out double[] xValue, out double[] yValue)
        {
            xValue = new double[0];
            yValue = new double[0];

            if (clData == null)
                return false;

            xValue = clData.GetCopyOfXValues();
            yValue = clData.GetCopyOfYValues();
            return true;
        }

        /// <summary>
        /// Create key to store acquisition conditions from an IDA experiment. Key uses experiment index and cycle number in the form:
        /// experimentIndex_cycleNumber
        /// </summary>
        /// <param name="oneInfo">CLDS info object with data from IDA acquisition.</param>
        internal static string  CycleKeyFromPrecursorInfo(IDAPrecursorIonInfo oneInfo)
        {
            // Produces keys like "3_120" for experiment 3, scan 120. It must stay in step with the
            // key built in the Model lookups.
            return oneInfo.Experiment + "_" + oneInfo.ScanNumber;
        }

        /// <summary>
        /// Create a string storing precursor information for one IDA cycle. The string has the following form:
        /// PrecursorMass_PrecursorCharge_PrecursorCE
        /// </summary>
        /// <param name="oneInfo">CLDS info object with data from IDA acquisition.</param>
        internal static string CycleIDAInfofromPrecursorInfo(IDAPrecursorIonInfo oneInfo)
        {
            // Example: "412.7_2_35". The parts are joined in Mass, Charge, CE order, and the Parse
            // methods below rely on that order.
            return oneInfo.PrecursorMass + "_" + oneInfo.Charge + "_" + oneInfo.CollisionEnergy;
        }

        internal static int ChargeFromIDAInfoString(string IDAString)
        {
            // Anything other than exactly three parts gives 0. A value whose text itself contains
            // '_' would break this split.
            string [] values = IDAString.Split('_');
            if (values.Length != 3)
                return 0;
            
            // Parsing uses the current culture, as the string was built with default ToString, so
            // the two sides agree only within the same culture.
            return int.Parse (values[1]);
        }

        internal static double PrecursorFromIDAInfoString(string IDAString)
        {
            string[] values = IDAString.Split('_');
            if (values.Length != 3)
                return 0;

            return  double.Parse(values[0]);
        }

        internal static double CollisionEnergyFromIDAInfoString(string IDAString)
        {
            string[] values = IDAString.Split('_');
            if (values.Length != 3)
                return 0;

            return double.Parse(values[2]);
        }
    }
}
