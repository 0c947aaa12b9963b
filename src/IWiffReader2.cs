/*
 * Declares the contract a COM client uses to read a wiff data file through this library: it opens
 * a file, then queries samples, experiments within a sample and cycles within an experiment by
 * integer index. Series data comes back as a bool result with a pair of out double arrays, such as
 * time and intensity or mass-to-charge and intensity. ADC channel and DAD wavelength data are
 * queried per sample.
 */
using System;
using System.Runtime.InteropServices;


namespace WiffReaderToCom
{
    /// <summary>
    /// The fixed Guid and dual layout let COM clients bind to this interface through the vtable or
    /// by name through IDispatch, so changing the Guid, or adding, removing or reordering the
    /// members below, breaks clients already built against it.
    /// </summary>
    [Guid("83F6F4E9-C210-49BA-A635-7E81B6C6C393"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IWiffReader2
    {
        void LicenseKey(String licenseKey);
        bool OpenWiffFile(String fullPath);
        Int32 NumSamplesInWiffFile(String fullPath);
        String WiffName();
        String InstrumentName(String fullPath);
        void CloseWiffFile();
        void Close();
        bool SelectWiffSample(Int32 sampleIndex);
        String SampleName(Int32 sampleIndex);
        Int32 NumberOfExperimentsInSample(Int32 sampleIndex);
        bool SampleHasADCData(Int32 sampleIndex);
        bool SampleHasDADData(Int32 sampleIndex);
        bool LoadIDAInfo(Int32 sampleIndex);
        string ExperimentType(Int32 sampleIndex, Int32 experimentIndex);
        /// <summary>
        /// Like the other series getters here, it reports through its bool return and hands the
        /// series back in the two out arrays.
        /// </summary>
        bool GetTIC(Int32 sampleIndex, Int32 experimentindex, out Double[] time, out Double[] intensity);
        Int32 NumCyclesInExperiment(Int32 sampleIndex, Int32 experimentIndex);
        bool IsIDAExperiment(Int32 sampleIndex, Int32 experimentIndex);
        bool ExperimentPolarityPositive(Int32 sampleIndex, Int32 experimentIndex);
        bool ExperimentCE(Int32 sampleIndex, Int32 experimentIndex, out Double startCE, out Double stopCE, out Double stepCE);
        Double GetStartMass(Int32 sampleIndex, Int32 experimentIndex);
        Double GetStopMass(Int32 sampleIndex, Int32 experimentIndex);
        Double[] GetFixedMasses(Int32 sampleIndex, Int32 experimentIndex);
        Double[] GetIsolationWindowRange(Int32 sampleIndex, Int32 experimentIndex);
        bool GetSingleSpectrum(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex, out Double[] massToCharge, out Double[] intensity);
        /// <summary>
        /// Takes a from and to cycle index where GetSingleSpectrum takes one cycle index.
        /// </summary>
        bool GetAverageSpectrum(Int32 sampleIndex, Int32 experimentIndex, Int32 fromCycleIndex, Int32 toCycleIndex, out Double[] massToCharge, out Double[] intensity);
        /// <summary>
        /// These per-cycle members take the same sample, experiment and cycle indices as
        /// GetSingleSpectrum, so one index triple covers both a spectrum and its precursor details.
        /// </summary>
        Double IDAPrecursorMZ(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        Int32 IDAPrecursorCharge(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        Double IDAPrecursorCE(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        Double MSExperimentCycleRetentionTime(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        Int32 SpectrumMSLevel(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        bool SpectrumIsTOF(Int32 sampleIndex, Int32 experimentIndex, Int32 cycleIndex);
        Int32 NumADCChannels(Int32 sampleIndex);
        String ADCChannelName(Int32 sampleIndex, Int32 channelIndex);
        bool GetADCChromatogram(Int32 sampleIndex, Int32 channelIndex, out Double[] time, out Double[] intensity);
        /// <summary>
        /// DAD members take a sample and at most a cycle index, with no experiment index, unlike
        /// the mass spectrum members above.
        /// </summary>
        Int32 NumberOfDADSpectra(Int32 sampleIndex);
        bool WavelengthTotalChromatogram(Int32 sampleIndex, out Double[] time, out Double[] intensity);
        Double GetStartWavelength(Int32 sampleIndex);
        Double GetEndWavelength(Int32 sampleIndex);
        bool WavelengthExtractedChromatogram(Int32 sampleIndex, Double startWavelength, Double endWavelength, out Double[] time, out Double[] intensity);
        bool WavelengthSingleSpectrum(Int32 sampleIndex, Int32 cycleIndex, out Double[] wavelength, out Double[] intensity);
        bool WavelengthAverageSpectrum(Int32 sampleIndex, Int32 fromCycleIndex, Int32 toCycleIndex, out Double[] wavelength, out Double[] intensity);
        Double DADCycleRetentionTime(Int32 sampleIndex, Int32 cycleIndex);
        
    }
}
