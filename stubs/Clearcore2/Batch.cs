// Stand-in for the vendor's Clearcore2 SDK: reads the plain-text batch file described in README.md
// in place of a .wiff file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Clearcore2.Data.DataAccess.SampleData
{
    /// <summary>
    /// One record a line, fields separated by tabs. Records after a sample belong to it, and a scan
    /// belongs to the latest experiment.
    /// </summary>
    public class Batch
    {
        private readonly List<Sample> _samples = new List<Sample>();

        internal Batch(string path)
        {
            MSExperiment experiment = null;
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;

                var fields = line.Split('\t');
                var sample = _samples.LastOrDefault();
                switch (fields[0])
                {
                    case "sample":
                        _samples.Add(new Sample(fields[1], fields[2]));
                        break;
                    case "experiment":
                        experiment = new MSExperiment(fields);
                        sample.MassSpectrometerSample.Experiments.Add(experiment);
                        break;
                    case "scan":
                        var info = new MassSpectrumInfo(int.Parse(fields[2], CultureInfo.InvariantCulture), bool.Parse(fields[3]));
                        experiment.Scans.Add(Number(fields[1]), new MassSpectrum(Points(fields[4]), info));
                        break;
                    case "precursor":
                        sample.MassSpectrometerSample.Precursors.Add(new IDAPrecursorIonInfo(fields));
                        break;
                    case "adc":
                        sample.ADCSample.ChannelNames.Add(fields[1]);
                        sample.ADCSample.Channels.Add(Points(fields[2]));
                        break;
                    case "dad":
                        sample.DADSample.Scans.Add(Number(fields[1]), Points(fields[2]));
                        break;
                    default:
                        throw new FormatException("Unknown record '" + fields[0] + "' in " + path);
                }
            }
        }

        public string[] GetSampleNames()
        {
            return _samples.Select(sample => sample.Name).ToArray();
        }

        public Sample GetSample(int index)
        {
            return _samples[index];
        }

        internal static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads points written as x:y, separated by spaces.
        /// </summary>
        private static XYData Points(string text)
        {
            var points = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(point => point.Split(':')).ToArray();
            return new XYData(points.Select(point => Number(point[0])).ToArray(), points.Select(point => Number(point[1])).ToArray());
        }
    }

    /// <summary>
    /// Retention times and spectra in acquisition order, of an MS experiment or of a DAD detector.
    /// </summary>
    internal class ScanSeries
    {
        internal readonly List<double> Times = new List<double>();
        internal readonly List<XYData> Spectra = new List<XYData>();

        internal int Count
        {
            get { return Spectra.Count; }
        }

        internal void Add(double time, XYData spectrum)
        {
            Times.Add(time);
            Spectra.Add(spectrum);
        }

        /// <summary>
        /// x is each scan's retention time, y the sum of its intensities with low &lt;= x &lt;= high.
        /// </summary>
        internal XYData Chromatogram(double low, double high)
        {
            var sums = Spectra.Select(spectrum => spectrum.XValues.Zip(spectrum.YValues, (x, y) => x >= low && x <= high ? y : 0).Sum());
            return new XYData(Times.ToArray(), sums.ToArray());
        }

        /// <summary>
        /// Each x's summed intensity over the scans fromIndex to toIndex, inclusive, divided by the
        /// number of scans, x ascending; null when the range is empty or out of bounds.
        /// </summary>
        internal XYData Average(int fromIndex, int toIndex)
        {
            if (fromIndex < 0 || toIndex >= Count || fromIndex > toIndex)
                return null;

            var sums = new SortedDictionary<double, double>();
            for (var i = fromIndex; i <= toIndex; i++)
            {
                for (var j = 0; j < Spectra[i].XValues.Length; j++)
                {
                    double sum;
                    sums.TryGetValue(Spectra[i].XValues[j], out sum);
                    sums[Spectra[i].XValues[j]] = sum + Spectra[i].YValues[j];
                }
            }
            var count = toIndex - fromIndex + 1;
            return new XYData(sums.Keys.ToArray(), sums.Values.Select(sum => sum / count).ToArray());
        }
    }
}
