// Stand-in for the vendor's Clearcore2 SDK: the samples, experiments and detector data of the
// plain-text batch file (see README.md) that Batch reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Clearcore2.Data.DataAccess.SampleData
{
    public class Sample
    {
        internal Sample(string name, string instrumentName)
        {
            Name = name;
            MassSpectrometerSample = new MassSpectrometerSample(instrumentName);
            ADCSample = new ADCSample();
            DADSample = new DADSample();
        }

        internal string Name { get; }

        public MassSpectrometerSample MassSpectrometerSample { get; }

        public bool HasADCData
        {
            get { return ADCSample.ChannelCount > 0; }
        }

        public ADCSample ADCSample { get; }

        public bool HasDADData
        {
            get { return DADSample.NumberOfSpectra > 0; }
        }

        public DADSample DADSample { get; }
    }

    public class MassSpectrometerSample
    {
        internal readonly List<MSExperiment> Experiments = new List<MSExperiment>();
        internal readonly List<IDAPrecursorIonInfo> Precursors = new List<IDAPrecursorIonInfo>();

        internal MassSpectrometerSample(string instrumentName)
        {
            InstrumentName = instrumentName;
        }

        public string InstrumentName { get; }

        public int ExperimentCount
        {
            get { return Experiments.Count; }
        }

        public bool HasIDAData
        {
            get { return Precursors.Count > 0; }
        }

        /// <summary>
        /// Gives null for an index that is no experiment of the sample.
        /// </summary>
        public MSExperiment GetMSExperiment(int index)
        {
            return index >= 0 && index < Experiments.Count ? Experiments[index] : null;
        }

        public IDAPrecursorIonInfo[] GetAllPrecursorIons()
        {
            return Precursors.ToArray();
        }
    }

    /// <summary>
    /// Read from: precursor, experiment index, cycle index, m/z, charge, collision energy.
    /// </summary>
    public class IDAPrecursorIonInfo
    {
        internal IDAPrecursorIonInfo(string[] fields)
        {
            Experiment = int.Parse(fields[1], CultureInfo.InvariantCulture);
            ScanNumber = int.Parse(fields[2], CultureInfo.InvariantCulture);
            PrecursorMass = Batch.Number(fields[3]);
            Charge = int.Parse(fields[4], CultureInfo.InvariantCulture);
            CollisionEnergy = Batch.Number(fields[5]);
        }

        public int Experiment { get; }
        public int ScanNumber { get; }
        public double PrecursorMass { get; }
        public int Charge { get; }
        public double CollisionEnergy { get; }
    }

    public class MSExperiment
    {
        internal readonly ScanSeries Scans = new ScanSeries();

        internal MSExperiment(string[] fields)
        {
            Details = new MSExperimentInfo(fields, Scans);
        }

        public MSExperimentInfo Details { get; }

        /// <summary>
        /// Gives null for a cycle that doesn't exist.
        /// </summary>
        public MassSpectrum GetMassSpectrum(int cycle)
        {
            return cycle >= 0 && cycle < Scans.Count ? (MassSpectrum)Scans.Spectra[cycle] : null;
        }

        /// <summary>
        /// The average over the cycles fromCycle to toCycle, inclusive.
        /// </summary>
        public MassSpectrum GetMassSpectrum(int fromCycle, int toCycle)
        {
            var average = Scans.Average(fromCycle, toCycle);
            return average == null ? null : new MassSpectrum(average, GetMassSpectrum(fromCycle).Info);
        }

        public double GetRTFromExperimentScanIndex(int cycle)
        {
            return Scans.Times[cycle];
        }

        public XYData GetTotalIonChromatogram()
        {
            return Scans.Chromatogram(double.NegativeInfinity, double.PositiveInfinity);
        }
    }

    public enum ExperimentType
    {
        MS,
        Product,
        Precursor,
        NeutralGainOrLoss
    }

    /// <summary>
    /// Read from: experiment, type, polarity, start mass, end mass, IDA type, CE as start:stop:step
    /// or -, fixed masses comma-separated or -, isolation window or -.
    /// </summary>
    public class MSExperimentInfo
    {
        public enum PolarityEnum
        {
            Positive,
            Negative
        }

        public enum IDAExperimentType
        {
            None,
            Dependent
        }

        private readonly ScanSeries _scans;

        internal MSExperimentInfo(string[] fields, ScanSeries scans)
        {
            _scans = scans;
            ExperimentType = (ExperimentType)Enum.Parse(typeof(ExperimentType), fields[1]);
            Polarity = (PolarityEnum)Enum.Parse(typeof(PolarityEnum), fields[2]);
            StartMass = Batch.Number(fields[3]);
            EndMass = Batch.Number(fields[4]);
            IDAType = (IDAExperimentType)Enum.Parse(typeof(IDAExperimentType), fields[5]);

            Parameters = new Dictionary<string, ParameterRange>();
            if (fields[6] != "-")
            {
                var ce = fields[6].Split(':').Select(Batch.Number).ToArray();
                Parameters.Add("CE", new ParameterRange(ce[0], ce[1], ce[2]));
            }

            MassRangeInfo = new MassRange[0];
            if (fields[7] != "-")
            {
                var fixedMasses = fields[7].Split(',').Select(Batch.Number).ToArray();
                MassRangeInfo = new MassRange[] { new FragmentBasedScanMassRange(fixedMasses, fields[8] == "-" ? 0 : Batch.Number(fields[8])) };
            }
        }

        public ExperimentType ExperimentType { get; }
        public PolarityEnum Polarity { get; }
        public double StartMass { get; }
        public double EndMass { get; }
        public IDAExperimentType IDAType { get; }

        public int NumberOfScans
        {
            get { return _scans.Count; }
        }

        /// <summary>
        /// Looked up by name, so an absent name throws.
        /// </summary>
        public Dictionary<string, ParameterRange> Parameters { get; }

        public MassRange[] MassRangeInfo { get; }
    }

    public class ParameterRange
    {
        internal ParameterRange(double start, double stop, double step)
        {
            Start = start;
            Stop = stop;
            Step = step;
        }

        public double Start { get; }
        public double Stop { get; }
        public double Step { get; }
    }

    public class MassRange
    {
    }

    public class FragmentBasedScanMassRange : MassRange
    {
        internal FragmentBasedScanMassRange(double[] fixedMasses, double isolationWindow)
        {
            FixedMasses = fixedMasses;
            IsolationWindow = isolationWindow;
        }

        public double[] FixedMasses { get; }
        public double IsolationWindow { get; }
    }

    public class MassSpectrum : XYData
    {
        internal MassSpectrum(XYData points, MassSpectrumInfo info) : base(points.XValues, points.YValues)
        {
            Info = info;
        }

        public MassSpectrumInfo Info { get; }
    }

    public class MassSpectrumInfo
    {
        internal MassSpectrumInfo(int msLevel, bool isTOFData)
        {
            MSLevel = msLevel;
            IsTOFData = isTOFData;
        }

        public int MSLevel { get; }
        public bool IsTOFData { get; }
    }

    public class ADCSample
    {
        internal readonly List<string> ChannelNames = new List<string>();
        internal readonly List<XYData> Channels = new List<XYData>();

        public int ChannelCount
        {
            get { return Channels.Count; }
        }

        public string GetChannelNameAt(int index)
        {
            return ChannelNames[index];
        }

        public XYData GetADCData(int index)
        {
            return Channels[index];
        }
    }

    public class DADSample
    {
        internal readonly ScanSeries Scans = new ScanSeries();

        public int NumberOfSpectra
        {
            get { return Scans.Count; }
        }

        /// <summary>
        /// The smallest wavelength of the sample's spectra.
        /// </summary>
        public double StartWavelength
        {
            get { return Scans.Spectra.SelectMany(spectrum => spectrum.XValues).Min(); }
        }

        /// <summary>
        /// The largest wavelength of the sample's spectra.
        /// </summary>
        public double EndWavelength
        {
            get { return Scans.Spectra.SelectMany(spectrum => spectrum.XValues).Max(); }
        }

        public double FindRTBySpectrumIndex(int index)
        {
            return Scans.Times[index];
        }

        public XYData GetTotalWavelengthChromatogram()
        {
            return Scans.Chromatogram(double.NegativeInfinity, double.PositiveInfinity);
        }

        public XYData GetExtractedWavelengthChromatogram(double startWavelength, double endWavelength)
        {
            return Scans.Chromatogram(startWavelength, endWavelength);
        }

        /// <summary>
        /// The average over the spectra fromIndex to toIndex, inclusive; from == to gives that spectrum.
        /// </summary>
        public XYData GetWavelengthSpectrum(int fromIndex, int toIndex)
        {
            return Scans.Average(fromIndex, toIndex);
        }
    }
}
