/*
 * Exposes a COM-visible reader for .wiff files that hands every call to a Model, created when a
 * license key is passed in. LicenseKey must come first, because every other member uses _model,
 * and OpenWiffFile must come before any sample call. The wrapper keeps its own copy of the
 * selected sample index. Experiment calls compare their sampleIndex against that copy and throw or
 * return an empty result on a mismatch. So a sample must first be selected through
 * SelectWiffSample, NumberOfExperimentsInSample, LoadIDAInfo or an ADC or DAD call. IDA precursor
 * values also need LoadIDAInfo for that sample.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WiffReaderToCom
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the members only through the implemented
    /// interface; the Guid and ProgId are the identities the class is registered under.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("388013E8-F46D-47E5-A3F1-03C9DB57232D")]
    [ComVisible(true)]
    [ProgId("WiffReaderToCom.WiffReaderWrapper.2")]
    public class WiffReaderWrapper2 : IWiffReader2
    {
        /// <summary>
        /// Null until LicenseKey runs, so any earlier call on the wrapper fails with a null
        /// reference.
        /// </summary>
        private Model _model;
        /// <summary>
        /// A wrapper-side copy of the selected sample, which the experiment calls check against. Every
        /// call that makes the model select a sample records it here.
        /// </summary>
        private int _selectedSample = -1;

        #region IWiffReader2 Members

        void IWiffReader2.LicenseKey(string aKey)
        {
            // Each call builds a new Model with its own data provider, so the previous model's
            // open file, selection and IDA cache are no longer reachable.
            _model = new Model(aKey);
        }

        bool IWiffReader2.OpenWiffFile(string fullPath)
        {
            // A missing path returns false without touching the model, so any file already open
            // stays open.
            if (File.Exists(fullPath) == false)
                return false;

            _model.OpenWiffFile(fullPath);
            // Matches the model, which has just cleared its own sample index; -1 never equals a
            // valid index, so experiment calls throw until a sample is selected again.
            _selectedSample = -1;
            return true;
        }

        void IWiffReader2.Close()
        {
            // Only the model's data provider is closed here; the batch reference is cleared by
            // CloseWiffFile.
            _model.Close();
        }

        void IWiffReader2.CloseWiffFile()
        {
            // The model does nothing if no file is open.
            _model.CloseWiffFile();
        }

        string IWiffReader2.WiffName()
        {
            return _model.GetWiffFileName();
        }

        int IWiffReader2.NumSamplesInWiffFile(string fullPath)
        {
            // The comparison is an exact, case-sensitive string match: after opening
            // C:\data\a.wiff, asking for c:\data\a.wiff returns 0.
            return _model.GetWiffFileName() == fullPath ? _model.GetNumberofSamples(_model.GetWiffFileName()) : 0;
        }

        string IWiffReader2.InstrumentName(string fullPath)
        {
            // The model reads sample 0 directly, so the selected sample and its IDA cache are
            // unchanged.
            return fullPath != _model.GetWiffFileName() ? "" : _model.InstrumentName(fullPath);
        }

        bool IWiffReader2.SelectWiffSample(int sampleIndex)
        {
            // The model reloads only when the index differs from its current one, and a change
            // clears its experiment index and IDA cache.
            _model.SelectSample(sampleIndex);
            _selectedSample = sampleIndex;
            return true;
        }

        string IWiffReader2.SampleName(int sampleIndex)
        {
            // The model returns an empty string for an index at or past the end of the name list;
            // no sample is selected.
            return _model.SampleName(sampleIndex);
        }

        bool IWiffReader2.SampleHasADCData(int sampleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // The model selects the same index again, which it skips because it is already
            // current.
            return _model.SampleHasADCData(sampleIndex);
        }

        bool IWiffReader2.SampleHasDADData(int sampleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            return _model.SampleHasDADData(sampleIndex);
        }

        int IWiffReader2.NumberOfExperimentsInSample(int sampleIndex)
        {
            // Throws for any index at or past the sample count: with 3 samples, index 3 gives 3 <
            // 4.
            if(_model.GetNumberofSamples(_model.GetWiffFileName()) < sampleIndex+1)
                throw new Exception("Select wiff sample could not be accessed.");

            if (sampleIndex != _selectedSample)
            {
                _model.SelectSample(sampleIndex);
                _selectedSample = sampleIndex;
            }

            // Returns 0 when the model holds no mass spectrometer sample.
            return _model.GetExperimentCount();
        }

        bool IWiffReader2.LoadIDAInfo(int sampleIndex)
        {
            // The model selects the sample itself, clearing the cache if the sample changed, then
            // adds one entry per precursor keyed experiment_cycle; it returns false when the
            // sample has no IDA data or no precursors.
            _selectedSample = sampleIndex;
            return _model.LoadIDAPrecursors(sampleIndex);
        }

        string IWiffReader2.ExperimentType(int sampleIndex, int experimentIndex)
        {
            // Unlike most experiment calls, a mismatch returns an empty string instead of
            // throwing.
            if (sampleIndex != _selectedSample)
                return "";

            return _model.GetExperimentType(experimentIndex);
        }


        bool IWiffReader2.ExperimentCE(int sampleIndex, int experimentIndex, out double startCE, out double stopCE, out double stepCE)
        {
            startCE = 0.0;
            stopCE = 0.0;
            stepCE = 0.0;

            if (sampleIndex != _selectedSample)
                return false;

            // The model takes start, step, stop in that order, so stepCE goes second here and each
            // value still reaches the out parameter with its name; a missing CE parameter yields
            // true with all zeros.
            return _model.GetExperimentCE(experimentIndex,out startCE, out stepCE, out stopCE);
        }


        bool IWiffReader2.GetTIC(int sampleIndex, int experimentIndex, out double[] time, out double[] intensity)
        {
            time = new double[0];
            intensity = new double[0];

            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");

            _model.GetTIC(sampleIndex, experimentIndex, out time, out intensity);
            // True only if the total ion chromatogram has at least one time point.
            return time.Length > 0;
        }

        int IWiffReader2.NumCyclesInExperiment(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Returns 0 when the experiment cannot be loaded.
            return _model.GetNumberofCycles(experimentIndex);
        }

        bool IWiffReader2.IsIDAExperiment(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            return _model.IsIDADependentExperiment(experimentIndex);
        }

        bool IWiffReader2.ExperimentPolarityPositive(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            return _model.IsPositivePolarity(experimentIndex);
        }

        double IWiffReader2.GetStartMass(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Returns 0 when the experiment cannot be loaded; the same holds for GetStopMass.
            return _model.GetStartMass(experimentIndex);
        }

        double IWiffReader2.GetStopMass(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            return _model.GetStopMass(experimentIndex);
        }

        double[] IWiffReader2.GetFixedMasses(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Empty for IDA-dependent experiments and for any type other than neutral gain or
            // loss, precursor or product scans.
            return _model.GetFixedMasses(experimentIndex);
        }

        double[] IWiffReader2.GetIsolationWindowRange(int sampleIndex, int experimentIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Built as the first fixed mass plus and minus half the isolation width: fixed mass
            // 500.0 and width 1.0 give [499.5, 500.5]; with no fixed masses the result is [0, 0].
            return _model.GetIsolationWindowRange(experimentIndex);
        }

        bool IWiffReader2.GetSingleSpectrum(int sampleIndex, int experimentIndex, int cycleIndex, out double[] massToCharge, out double[] intensity)
        {
            massToCharge = new double[0];
            intensity = new double[0];

            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Passes cycleIndex as both bounds, which makes the model read one cycle's spectrum
            // rather than an average.
            return _model.GetMassSpectrumData(experimentIndex, cycleIndex, out massToCharge, out intensity);
        }

        bool IWiffReader2.GetAverageSpectrum( int sampleIndex, int experimentIndex, int fromCycleIndex, int toCycleIndex, out double[] massToCharge, out double[] intensity)
        {
            massToCharge = new double[0];
            intensity = new double[0];

            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // When the bounds differ the model asks for the spectrum averaged over the cycle
            // range; equal bounds give a single cycle.
            return _model.GetMassSpectrumData(experimentIndex, fromCycleIndex,toCycleIndex,out massToCharge, out intensity);
        }

        double IWiffReader2.IDAPrecursorMZ(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample and load IDA information before accessing experiment information.");
            // Looks up the cached key such as 2_15 for experiment 2, cycle 15, and returns 0 when
            // it is absent; the model also throws if its own sample differs.
            return _model.GetIDAPrecursorMass(sampleIndex,experimentIndex,cycleIndex);
        }

        int IWiffReader2.IDAPrecursorCharge(int sampleIndex, int experimentIndex, int cycleIndex)
        {

            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample and load IDA information before accessing experiment information.");
            return _model.GetIDAPrecursorCharge(sampleIndex, experimentIndex, cycleIndex);
        }

        double IWiffReader2.IDAPrecursorCE(int sampleIndex, int experimentIndex, int cycleIndex)
        {

            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample and load IDA information before accessing experiment information.");
            return _model.GetIDAPrecursorCE(sampleIndex, experimentIndex, cycleIndex);
        }

        double IWiffReader2.MSExperimentCycleRetentionTime(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // Returns 0 when the experiment cannot be loaded.
            return _model.RetentionTimeForCycle(experimentIndex, cycleIndex);
        }

        int IWiffReader2.SpectrumMSLevel(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            // The level is read from the spectrum of that one cycle.
            return _model.GetSpectrumMSLevel(experimentIndex, cycleIndex);
        }

        bool IWiffReader2.SpectrumIsTOF(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _selectedSample)
                throw new Exception("Select wiff sample before accessing experiment information.");
            return _model.GetSpectrumIsTOF(experimentIndex, cycleIndex);
        }

        int IWiffReader2.NumADCChannels(int sampleIndex)
        {
            // The ADC and DAD calls skip the selected-sample check. They select the sample and
            // record it, so the experiment calls answer only for the sample the model now holds.
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // The model returns 0 when the sample has no ADC data.
            return _model.NumADCChannels(sampleIndex);
        }

        string IWiffReader2.ADCChannelName(int sampleIndex, int channelIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            return _model.ADCChannelName(sampleIndex, channelIndex);
        }

        bool IWiffReader2.GetADCChromatogram(int sampleIndex, int channelIndex, out double[] time, out double[] intensity)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // False when the sample has no ADC data or the channel index is at or past the channel
            // count: with 2 channels, index 2 returns false.
            return _model.GetADCData(sampleIndex, channelIndex, out time, out intensity);
        }

        #region new DAD api

        bool IWiffReader2.WavelengthTotalChromatogram(int sampleIndex, out double[] time, out double[] intensity)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // True only when the total wavelength chromatogram has at least one point.
            return _model.WavelengthTotalChromatogram(sampleIndex, out time, out intensity);
        }

        bool IWiffReader2.WavelengthExtractedChromatogram(int sampleIndex, double startWavelength, double endWavelength, out double[] time, out double[] intensity)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // False when the sample has no DAD data, the extraction returns null or the
            // chromatogram is empty.
            return _model.WavelengthExtractedChromatogram(sampleIndex, startWavelength, endWavelength, out time, out intensity);
        }

        bool IWiffReader2.WavelengthSingleSpectrum(int sampleIndex, int cycleIndex, out double[] wavelength, out double[] intensity)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // Uses the same model method as the average, with cycleIndex as both bounds.
            return _model.WavelengthSpectrum(sampleIndex, cycleIndex, cycleIndex,out wavelength, out intensity);
        }

        bool IWiffReader2.WavelengthAverageSpectrum(int sampleIndex, int fromCycle, int toCycle, out double[] wavelength, out double[] intensity)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            return _model.WavelengthSpectrum(sampleIndex, fromCycle,toCycle, out wavelength, out intensity);
        }

        double IWiffReader2.DADCycleRetentionTime(int sampleIndex, int cycleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // Returns 0 when the sample has no DAD data.
            return _model.DADCycleRetentionTime(sampleIndex, cycleIndex);
        }

        int IWiffReader2.NumberOfDADSpectra(int sampleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // Returns 0 when the sample has no DAD data.
            return _model.NumberDADSpectra(sampleIndex);
        }

        double IWiffReader2.GetStartWavelength(int sampleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            // Returns 0 when the sample has no DAD data; GetEndWavelength does the same.
            return _model.GetStartWavelength(sampleIndex);
        }

        double IWiffReader2.GetEndWavelength(int sampleIndex)
        {
            ((IWiffReader2)this).SelectWiffSample(sampleIndex);
            return _model.GetEndWavelength(sampleIndex);
        }

        #endregion
        #endregion
    }
}
