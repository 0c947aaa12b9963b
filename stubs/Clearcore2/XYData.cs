// Stand-in for the vendor's Clearcore2 SDK: a series of x and y values read from the plain-text
// batch file (see README.md).
namespace Clearcore2.Data
{
    public class XYData
    {
        internal readonly double[] XValues;
        internal readonly double[] YValues;

        internal XYData(double[] xValues, double[] yValues)
        {
            XValues = xValues;
            YValues = yValues;
        }

        public double[] GetCopyOfXValues()
        {
            return (double[])XValues.Clone();
        }

        public double[] GetCopyOfYValues()
        {
            return (double[])YValues.Clone();
        }
    }
}
