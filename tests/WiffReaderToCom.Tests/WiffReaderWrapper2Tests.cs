/*
 * xUnit tests that drive WiffReaderWrapper2 through IWiffReader2 against batch.txt. They check
 * both the values read and what out-of-range indices give: an empty string, zero, false or a
 * thrown Exception. OpenBatch grants the stub's static licence before opening, while
 * LicenceAndOpen revokes it first. Some tests also depend on the order of calls, because queries
 * for one sample change what later queries on another sample return.
 */
using System;
using System.IO;
using Clearcore2.Licensing;
using WiffReaderToCom;
using Xunit;

namespace WiffReaderToCom.Tests
{
    /// <summary>
    /// One class, as the stand-in's licence grant is static. Each test goes through IWiffReader2 as a
    /// COM client calls it, on batch.txt beside the tests.
    /// </summary>
    public class WiffReaderWrapper2Tests
    {
        /// <summary>
        /// Resolved from the test assembly's base directory, so batch.txt must be copied to the
        /// build output.
        /// </summary>
        private static readonly string BatchPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "batch.txt");

        private static IWiffReader2 OpenBatch()
        {
            // Licensed is internal to the stub and is reachable here only through its
            // InternalsVisibleTo. It must be true before OpenWiffFile, because the stub checks it
            // when the file is opened.
            LicenseKeys.Licensed = true;
            IWiffReader2 reader = new WiffReaderWrapper2();
            reader.LicenseKey("test key");
            Assert.True(reader.OpenWiffFile(BatchPath));
            return reader;
        }

        [Fact]
        public void LicenceAndOpen()
        {
            LicenseKeys.Licensed = false;
            IWiffReader2 refused = new WiffReaderWrapper2();
            // LicenseKey itself accepts any key; a refusal only shows when the file is opened.
            refused.LicenseKey("any key");
            Assert.Throws<UnauthorizedAccessException>(() => refused.OpenWiffFile(BatchPath));

            var reader = OpenBatch();
            Assert.Equal(BatchPath, reader.WiffName());
            // A missing file gives false rather than throwing, and the next assert checks that the
            // previously opened path is kept.
            Assert.False(reader.OpenWiffFile(BatchPath + ".missing"));
            Assert.Equal(BatchPath, reader.WiffName());

            reader.Close();
            // Once closed, the reader throws on any further open instead of returning false.
            Assert.Throws<ObjectDisposedException>(() => reader.OpenWiffFile(BatchPath));
        }

        [Fact]
        public void BatchContents()
        {
            var reader = OpenBatch();
            Assert.Equal(2, reader.NumSamplesInWiffFile(BatchPath));
            // A path other than the open one gives 0 rather than an error; InstrumentName below
            // gives "" in the same case.
            Assert.Equal(0, reader.NumSamplesInWiffFile(BatchPath + ".other"));
            reader.SelectWiffSample(1);
            Assert.Equal("Instrument One", reader.InstrumentName(BatchPath));
            // Sample 1 has no experiments, so its cycle count for experiment 0 is 0.
            Assert.Equal(0, reader.NumCyclesInExperiment(1, 0));
            Assert.Equal("", reader.InstrumentName(BatchPath + ".other"));
            Assert.Equal("Sample B", reader.SampleName(1));
            // Index 2 is past the two samples and gives an empty name.
            Assert.Equal("", reader.SampleName(2));
        }

        [Fact]
        public void SampleSelection()
        {
            var reader = OpenBatch();
            Assert.True(reader.SelectWiffSample(0));
            Assert.Equal(3, reader.NumberOfExperimentsInSample(0));
            Assert.Equal(0, reader.NumberOfExperimentsInSample(1));
            // Assert.Throws requires exactly System.Exception, not a subclass, for a sample index
            // past the end.
            Assert.Throws<Exception>(() => reader.NumberOfExperimentsInSample(2));
            Assert.True(reader.SampleHasADCData(0));
            Assert.False(reader.SampleHasDADData(0));
            Assert.False(reader.SampleHasADCData(1));
            Assert.True(reader.SampleHasDADData(1));
        }

        [Fact]
        public void ExperimentDescription()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            Assert.Equal("MS", reader.ExperimentType(0, 0));
            Assert.Equal("Product", reader.ExperimentType(0, 1));
            double start, stop, step;
            // The CE range comes back as start, stop and step; an experiment without one returns
            // false.
            Assert.True(reader.ExperimentCE(0, 1, out start, out stop, out step));
            Assert.Equal(new[] { 30.0, 50.0, 5.0 }, new[] { start, stop, step });
            Assert.False(reader.ExperimentCE(0, 0, out start, out stop, out step));
            Assert.Equal(2, reader.NumCyclesInExperiment(0, 1));
            Assert.True(reader.IsIDAExperiment(0, 1));
            Assert.False(reader.IsIDAExperiment(0, 2));
            Assert.True(reader.ExperimentPolarityPositive(0, 1));
            Assert.False(reader.ExperimentPolarityPositive(0, 2));
            Assert.Equal(60, reader.GetStartMass(0, 2));
            Assert.Equal(900, reader.GetStopMass(0, 2));
            // Experiment 3 does not exist and gives 0 cycles. The repeated GetStartMass then
            // checks that this query left sample 0's answers unchanged.
            Assert.Equal(0, reader.NumCyclesInExperiment(0, 3));
            Assert.Equal(60, reader.GetStartMass(0, 2));

            // For sample 1, which has no experiments, ExperimentType gives "" while GetStartMass
            // throws.
            Assert.Equal("", reader.ExperimentType(1, 0));
            Assert.Throws<Exception>(() => reader.GetStartMass(1, 0));
        }

        [Fact]
        public void FixedMassesAndIsolationWindow()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            Assert.Equal(new[] { 500.5 }, reader.GetFixedMasses(0, 2));
            // The range spans 1.5 centred on the fixed mass 500.5, giving 499.75 to 501.25.
            Assert.Equal(new[] { 499.75, 501.25 }, reader.GetIsolationWindowRange(0, 2));
            Assert.Empty(reader.GetFixedMasses(0, 0));
            // Experiments without fixed masses give an empty array and a range of 0 to 0.
            Assert.Equal(new[] { 0.0, 0.0 }, reader.GetIsolationWindowRange(0, 0));
            Assert.Empty(reader.GetFixedMasses(0, 1));
            Assert.Equal(new[] { 0.0, 0.0 }, reader.GetIsolationWindowRange(0, 1));
        }

        [Fact]
        public void TotalIonChromatogram()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            double[] time, intensity;
            Assert.True(reader.GetTIC(0, 0, out time, out intensity));
            // x holds each cycle's retention time and y the sum of that cycle's intensities: 10 +
            // 20 = 30 for cycle 0 and 30 + 40 = 70 for cycle 1.
            Assert.Equal(new[] { 0.5, 1.0 }, time);
            Assert.Equal(new[] { 30.0, 70.0 }, intensity);
            Assert.False(reader.GetTIC(0, 3, out time, out intensity));
            // A failed call must not prevent a later valid call from succeeding.
            Assert.True(reader.GetTIC(0, 0, out time, out intensity));
        }

        [Fact]
        public void MassSpectra()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            double[] massToCharge, intensity;
            Assert.True(reader.GetSingleSpectrum(0, 0, 1, out massToCharge, out intensity));
            Assert.Equal(new[] { 100.0, 300.0 }, massToCharge);
            Assert.Equal(new[] { 30.0, 40.0 }, intensity);
            // Cycle 0 holds 100:10 and 200:20, and cycle 1 holds 100:30 and 300:40. Each m/z's sum
            // is divided by the two cycles, and a mass missing from a cycle counts as 0. So 200
            // gives 20 / 2 = 10, 100 gives 40 / 2 = 20, and 300 gives 40 / 2 = 20.
            Assert.True(reader.GetAverageSpectrum(0, 0, 0, 1, out massToCharge, out intensity));
            Assert.Equal(new[] { 100.0, 200.0, 300.0 }, massToCharge);
            Assert.Equal(new[] { 20.0, 10.0, 20.0 }, intensity);
            // Cycle 2 is past the experiment's two cycles, so it returns false.
            Assert.False(reader.GetSingleSpectrum(0, 0, 2, out massToCharge, out intensity));
        }

        [Fact]
        public void ScanDetails()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            // The arguments are sample, experiment and cycle, in that order.
            Assert.Equal(1.1, reader.MSExperimentCycleRetentionTime(0, 1, 1));
            Assert.Equal(1, reader.SpectrumMSLevel(0, 0, 0));
            Assert.Equal(2, reader.SpectrumMSLevel(0, 1, 0));
            Assert.True(reader.SpectrumIsTOF(0, 1, 1));
            Assert.False(reader.SpectrumIsTOF(0, 2, 0));
        }

        [Fact]
        public void IDAPrecursors()
        {
            var reader = OpenBatch();
            // LoadIDAInfo is true only for a sample that has precursor records; sample 1 below has
            // none.
            Assert.True(reader.LoadIDAInfo(0));
            Assert.Equal(520.25, reader.IDAPrecursorMZ(0, 1, 1));
            Assert.Equal(3, reader.IDAPrecursorCharge(0, 1, 1));
            Assert.Equal(40, reader.IDAPrecursorCE(0, 1, 1));
            Assert.Equal(412.5, reader.IDAPrecursorMZ(0, 1, 0));
            // Experiment 2 has no precursor for cycle 0, so the m/z and charge fall back to 0.
            Assert.Equal(0, reader.IDAPrecursorMZ(0, 2, 0));
            Assert.Equal(0, reader.IDAPrecursorCharge(0, 2, 0));
            Assert.False(reader.LoadIDAInfo(1));
        }

        [Fact]
        public void ADCChannels()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            Assert.Equal(0, reader.NumADCChannels(1));
            // After NumADCChannels(1), the experiment queries on sample 0 are expected to throw
            // even though sample 0 was selected, so the order of these asserts matters.
            Assert.Throws<Exception>(() => reader.NumCyclesInExperiment(0, 0));
            Assert.Equal(2, reader.NumADCChannels(0));
            Assert.Equal("Column temperature", reader.ADCChannelName(0, 1));
            double[] time, intensity;
            Assert.True(reader.GetADCChromatogram(0, 0, out time, out intensity));
            // The ADC chromatogram returns the channel's stored points as they are.
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, time);
            Assert.Equal(new[] { 10.0, 12.0, 11.0 }, intensity);
            // Channel 2 is past the sample's two channels, so it returns false.
            Assert.False(reader.GetADCChromatogram(0, 2, out time, out intensity));
        }

        [Fact]
        public void DADChromatograms()
        {
            var reader = OpenBatch();
            reader.SelectWiffSample(0);
            Assert.Equal(2, reader.NumberOfDADSpectra(1));
            Assert.Throws<Exception>(() => reader.NumCyclesInExperiment(0, 0));
            // These are the smallest and largest wavelengths over both spectra, not over just one
            // of them.
            Assert.Equal(200, reader.GetStartWavelength(1));
            Assert.Equal(230, reader.GetEndWavelength(1));
            double[] time, intensity;
            Assert.True(reader.WavelengthTotalChromatogram(1, out time, out intensity));
            Assert.Equal(new[] { 0.1, 0.2 }, time);
            // Spectrum 0 holds 200:1, 210:2 and 220:3, summing to 6; spectrum 1 holds 200:4 and
            // 230:5, summing to 9.
            Assert.Equal(new[] { 6.0, 9.0 }, intensity);
            Assert.True(reader.WavelengthExtractedChromatogram(1, 205, 225, out time, out intensity));
            Assert.Equal(new[] { 0.1, 0.2 }, time);
            // Only wavelengths from 205 to 225 count: 2 + 3 = 5 for spectrum 0, and spectrum 1 has
            // no wavelength in that range, giving 0.
            Assert.Equal(new[] { 5.0, 0.0 }, intensity);
        }

        [Fact]
        public void DADSpectra()
        {
            var reader = OpenBatch();
            double[] wavelength, intensity;
            Assert.True(reader.WavelengthSingleSpectrum(1, 1, out wavelength, out intensity));
            Assert.Equal(new[] { 200.0, 230.0 }, wavelength);
            Assert.Equal(new[] { 4.0, 5.0 }, intensity);
            Assert.True(reader.WavelengthAverageSpectrum(1, 0, 1, out wavelength, out intensity));
            Assert.Equal(new[] { 200.0, 210.0, 220.0, 230.0 }, wavelength);
            // Each wavelength's sum is divided by 2: 200 gives (1 + 4) / 2 = 2.5, 210 gives 2 / 2
            // = 1, 220 gives 3 / 2 = 1.5, and 230 gives 5 / 2 = 2.5.
            Assert.Equal(new[] { 2.5, 1.0, 1.5, 2.5 }, intensity);
            Assert.Equal(0.2, reader.DADCycleRetentionTime(1, 1));
            // Sample 0 has no DAD spectra, so it returns false.
            Assert.False(reader.WavelengthSingleSpectrum(0, 0, out wavelength, out intensity));
        }
    }
}
