using System;
using System.Collections;
using System.Linq;
using Clearcore2.Data;
using Clearcore2.Data.AnalystDataProvider;
using Clearcore2.Data.DataAccess.SampleData;
using Clearcore2.Licensing;

namespace WiffReaderToCom
{
    /// <summary>
    /// Holds one open batch with a cached current sample and experiment. Indexes of -1 mean nothing
    /// is selected, and every method that takes a sample index reselects through SelectSample
    /// before it reads sample data.
    /// </summary>
    internal class Model
    {
        private readonly AnalystWiffDataProvider _dataProvider;
        private Batch _wiffFile;
        private string _wiffFilePath;
        /// <summary>
        /// Stays -1 until a sample is chosen, so the first SelectSample call always loads, index 0
        /// included.
        /// </summary>
        private int _sampleIndex = -1;
        private MassSpectrometerSample _msSample;
        /// <summary>
        /// Reset to -1 whenever the sample changes or the file is opened or closed, so
        /// SetExperimentIfNeeded never reuses an experiment from another sample.
        /// </summary>
        private int _experimentIndex = -1;
        private MSExperiment _experiment;
        private ADCSample _adcSample;
        private DADSample _dadSample;

        /// <summary>
        /// Hash of the IDA parameters acquired for individual samples. Key is a string defined by a sample, experiment and cycle number.
        /// </summary>
        private readonly Hashtable _sampleIDAInfo = new Hashtable();

        /// <summary>
        /// Constructor initializing Torsano license and establishing a data provider for .wiff files.
        /// </summary>
        /// <param name="aLicense">Clearcore2 license initializing text string.</param>
        internal Model(string aLicense)
        {
            //licensing is required first thig before any use, so we eliminate public API to do so because it may cause confusion in the use of the model.
            LicenseKeys.Keys = new[] {aLicense};
            // The provider is created only after the license keys are set, because it must not be
            // used before licensing.
            _dataProvider = new AnalystWiffDataProvider();
        }

        #region Batch methods

        /// <summary>
        /// Callers must call this before any sample or experiment method, since _wiffFile is null
        /// until a file is opened.
        /// </summary>
        internal void OpenWiffFile(string fileName)
        {
            //start working with a completely new batch
            _wiffFile = AnalystDataProviderFactory.CreateBatch(fileName, _dataProvider);
            // The path is stored so the wrapper can reject calls that name a different file.
            _wiffFilePath = fileName;
            _experimentIndex = -1;
            _sampleIndex = -1;
            // Clearing the cached experiment and sample indexes along with the IDA table keeps
            // data from the previous file from answering lookups on this one.
            _sampleIDAInfo.Clear();
        }

        /// <summary>
        /// Does nothing when no file is open. _wiffFilePath is kept, so GetWiffFileName still
        /// returns the last path after a close.
        /// </summary>
        internal void CloseWiffFile()
        {
            if (_wiffFile == null)
                return;

            _wiffFile = null;
            _experimentIndex = -1;
            _sampleIndex = -1;
            _sampleIDAInfo.Clear();
        }

        internal string GetWiffFileName()
        {
            return _wiffFilePath;
        }

        internal string SampleName(int sampleIndex)
        {
            // The name list is fetched again on every call. An index past the end gives an empty
            // string, while a negative index throws from the array.
            var names = _wiffFile.GetSampleNames();
            if (names.Length <= sampleIndex)
                return "";
            return names[sampleIndex];
        }

        #endregion

        internal int GetNumberofSamples(string wiffFilePath)

        {
            // The count is read from the path passed in, not from the open batch.
            return _dataProvider.GetNumberOfSamples(wiffFilePath);
        }

        /// <summary>
        /// Use the first sample for this information
        /// </summary>
        /// <param name="wiffFilePath">Specified path of the .wiff file.</param>
        /// <returns>String with instrument name used for this experiment.</returns>
        internal string InstrumentName(string wiffFilePath)
        {
            if (_dataProvider.GetNumberOfSamples(wiffFilePath) == 0)
                return string.Empty;

            // Sample 0 is read without selecting it, so the current sample and its IDA precursors
            // stay as they are.
            return _wiffFile.GetSample(0).MassSpectrometerSample.InstrumentName;
        }

        #region Metadata for .wiff file and its samples

        /// <summary>
        /// Only initialize sample when it is a new one.
        /// </summary>
        internal void SelectSample(int sampleIndex)
        {
            // Repeat calls for the same sample return early, so cached experiments and IDA data
            // survive them.
            if (sampleIndex == _sampleIndex) //already set
                return;

            Sample	 sample = _wiffFile.GetSample(sampleIndex);
            _sampleIndex = sampleIndex;
            _msSample = sample.MassSpectrometerSample;
            // The experiment index is reset only here. _experiment itself keeps its old object
            // until SetExperimentIfNeeded loads a new one.
            _experimentIndex = -1;
            _adcSample = sample.HasADCData ? sample.ADCSample : null;		// Only if the sample contains ADC traces
            _dadSample = sample.HasDADData ? sample.DADSample : null;		// Only if the sample contains DAD signal
            // IDA keys hold no sample number, so they must be cleared whenever the sample changes.
            _sampleIDAInfo.Clear();
        }

        internal bool SampleHasADCData(int sampleIndex)
        {
            SelectSample(sampleIndex);
            return _adcSample != null;
        }

        internal bool SampleHasDADData(int sampleIndex)
        {
            SelectSample(sampleIndex);
            return _dadSample != null;
        }

        /// <summary>
        /// Load the information from current sample.
        /// </summary>
        /// <param name="sampleIndex">The 0-based index for the sample for which the information is acquired (sample is part of a batch).</param>
        internal bool LoadIDAPrecursors(int sampleIndex)
        {
            SelectSample(sampleIndex);

            // Returns false before touching the table, so a sample without IDA data keeps an empty
            // table.
            if (!_msSample.HasIDAData)
                return false;

            var precursors = _msSample.GetAllPrecursorIons();
        
            //addToHash
            string newKey;
            foreach (var oneInfo in precursors)
            {
                newKey = WiffObjectConvertor.CycleKeyFromPrecursorInfo(oneInfo);
                // If two precursors give the same experiment and scan key, only the first one is
                // kept.
                if (!_sampleIDAInfo.Contains(newKey))
                    _sampleIDAInfo.Add(newKey,WiffObjectConvertor.CycleIDAInfofromPrecursorInfo(oneInfo));
            }

            // Returns true only if at least one precursor was found, even when all of them were
            // already in the table.
            return precursors.Count() > 0;
        }

        /// <summary>
        /// Return total number of experiments in current sample.
        /// </summary>
        /// <returns>Returns 0 if no MS data are present in the sample.</returns>
        internal int GetExperimentCount()
        {
            // Before any sample is selected, this gives 0 and does not throw.
            if (_msSample == null)
                return 0;
            return _msSample.ExperimentCount;
        }

        /// <summary>
        /// This method really does not return actual scan description type. This comes from DE sample file. Determine the scan type instead.
        /// </summary>
        internal string GetExperimentType(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return string.Empty;

            var experimentInfo = _experiment.Details;
            return experimentInfo.ExperimentType.ToString();
        }

        internal bool GetExperimentCE(int experimentIndex, out double startCE, out double stepCE, out double stopCE)
        {
            startCE = 0.0;
            stopCE = 0.0;
            stepCE = 0.0;

            if (!SetExperimentIfNeeded(experimentIndex))
                return false;

            var parameters = _experiment.Details.Parameters;
            // A missing or unreadable CE parameter gives false. A null parameter still returns
            // true with all three values at 0.
            try
            {
                var parameter = parameters["CE"];
                if (parameter != null)
                {
                    startCE = parameter.Start;
                    stopCE = parameter.Stop;
                    stepCE = parameter.Step;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal int GetNumberofCycles(int experimentIndex)
        {

            if (!SetExperimentIfNeeded(experimentIndex))
                return 0;

            return _experiment.Details.NumberOfScans;
        }

        internal bool IsIDADependentExperiment(int experimentIndex)
        {
            // The && stops the Details read when the experiment cannot be loaded, and false is
            // returned instead.
            return SetExperimentIfNeeded(experimentIndex) && _experiment.Details.IDAType == MSExperimentInfo.IDAExperimentType.Dependent;
        }

        internal bool IsPositivePolarity(int experimentIndex)
        {
            return SetExperimentIfNeeded(experimentIndex) &&
                   _experiment.Details.Polarity == MSExperimentInfo.PolarityEnum.Positive;
        }

        internal double GetStartMass(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return 0;
            return _experiment.Details.StartMass;
        }

        internal double GetStopMass(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return 0;
            return _experiment.Details.EndMass;
        }

        internal MassRange[] GetExperimentMassRanges(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return new MassRange[0];

            //IDA aquisitions
            if (IsIDADependentExperiment(experimentIndex))
            {
                return new MassRange[0];
            }

            var expType = _experiment.Details.ExperimentType;
            // Only these fragment-based scan types carry mass ranges. Other types return an empty
            // array.
            if (expType == ExperimentType.NeutralGainOrLoss || expType == ExperimentType.Precursor || expType == ExperimentType.Product)
            {
                return _experiment.Details.MassRangeInfo;
            }
            return new MassRange[0];
        }

        internal double GetIsolationWindowWidth(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return -1;

            var massRange = GetExperimentMassRanges(experimentIndex);
            // Gives -1 when the first range is not fragment based or there are no ranges.
            if (massRange.Length > 0 && massRange[0] is FragmentBasedScanMassRange)
                return ((FragmentBasedScanMassRange)massRange[0]).IsolationWindow;

         return -1;
        }

        internal double[] GetFixedMasses(int experimentIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return new double[0];

            //IDA aquisitions
            if (IsIDADependentExperiment(experimentIndex))
                return new double[0];

            var expType = _experiment.Details.ExperimentType;
            if (expType == ExperimentType.NeutralGainOrLoss || expType == ExperimentType.Precursor || expType == ExperimentType.Product)
            {
                var massRange = _experiment.Details.MassRangeInfo;
                if (massRange.Length == 0)
                    return new double[0];

                // This cast is guarded only by the experiment type check above, not by an is test.
                var scanMassRange = (FragmentBasedScanMassRange)massRange[0];
                return scanMassRange.FixedMasses;
            }
            return new double[0];
        }

        /// <summary>
        /// For an experiment, provide range of the isolation window.
        /// This represents the midpoint computed with the isolation window width.
        /// </summary>
        /// <param name="experimentIndex">Experiment index from the opened .wiff file.</param>
        internal double[] GetIsolationWindowRange(int experimentIndex)
        {
            // Every failure gives [0, 0], not an empty array.
            if (!SetExperimentIfNeeded(experimentIndex))
                return new double[2];

            var isolationWidth = GetIsolationWindowWidth(experimentIndex);
            var fixedMasses = GetFixedMasses(experimentIndex);

            if (fixedMasses.Length > 0)
            {
                //assume a single fixed mass as an experiment condition
                var fixedIso = fixedMasses[0];
                // Example: fixed mass 500 with width 1 gives [499.5, 500.5]. With width -1 the
                // result is reversed, [500.5, 499.5].
                double leftMass = fixedIso - (isolationWidth / 2.0);
                double rightMass = fixedIso + (isolationWidth / 2.0);
                return new[] { leftMass, rightMass };
            }
            return new double[2];
        }

        #endregion

        #region Acquired spectral and chromatographic data

        /// <summary>
        /// Acquire data for one experiment.
        /// </summary>
        /// <param name="experimentIndex">Index of a MS experiment in the sample.</param>
        /// <param name="cycleIndex">Index of a scan cycle in the experiment.</param>
        /// <param name="massToCharge">Outgoing array of m/z positions.</param>
        /// <param name="intensity">Outgoing array of spectral intensities at appropriate m/z positions.</param>
        /// <returns>True if the required data could be loaded.</returns>
        internal bool GetMassSpectrumData(int experimentIndex, int cycleIndex, out double[] massToCharge, out double[] intensity)
        {
            return GetMassSpectrumData(experimentIndex, cycleIndex, cycleIndex, out massToCharge, out intensity);
        }

        internal bool GetMassSpectrumData(int experimentIndex, int fromCycleIndex, int toCycleIndex, out double[] massToCharge, out double[] intensity)
        {
            massToCharge = new double[0];
            intensity = new double[0];

            if (!SetExperimentIfNeeded(experimentIndex))
                return false;

            XYData xyData;
            // One cycle uses the single-scan call. A range of cycles returns an averaged spectrum.
            if (fromCycleIndex == toCycleIndex) //use existing interface to pull out the spectrum for a cycle
            {
                xyData = _experiment.GetMassSpectrum(fromCycleIndex);
            }
            else
            {
                xyData = _experiment.GetMassSpectrum(fromCycleIndex,toCycleIndex); //use average spectrum
            }
            return xyData != null && WiffObjectConvertor.XYDataToArray(xyData, out massToCharge, out intensity);
        }

        internal int GetSpectrumMSLevel(int experimentIndex, int cycleIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return 0;

            // A null spectrum here throws instead of returning 0.
            var spectrum =  _experiment.GetMassSpectrum(cycleIndex);
            return spectrum.Info.MSLevel;
        }

        internal bool GetSpectrumIsTOF(int experimentIndex, int cycleIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return false;

            var spectrum = _experiment.GetMassSpectrum(cycleIndex);
            return spectrum.Info.IsTOFData;
        }

        internal double RetentionTimeForCycle(int experimentIndex, int cycleIndex)
        {
            if (!SetExperimentIfNeeded(experimentIndex))
                return 0;
            return _experiment.GetRTFromExperimentScanIndex(cycleIndex);
        }

        /// <summary>
        /// Returns mass of an IDA precursor ion for a specific experiment cycle. LoadIDAPrecursors() needs to be called to have access to data for a specified experiment.
        /// </summary>
        internal double GetIDAPrecursorMass(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            // The cached IDA table belongs to the current sample only, so a request for another
            // sample is rejected.
            if (sampleIndex != _sampleIndex)
                throw new Exception("Select sample before this operation.");
            
            // This must match the key format of CycleKeyFromPrecursorInfo, for example "2_15". If
            // LoadIDAPrecursors was not called, the result is 0.
            var keyVal = experimentIndex + "_" + cycleIndex;
            if (_sampleIDAInfo.ContainsKey(keyVal))
            {
                var keyInfo = _sampleIDAInfo[keyVal].ToString();
                return WiffObjectConvertor.PrecursorFromIDAInfoString(keyInfo);
            }
            return 0;
        }

        /// <summary>
        /// Returns collision energy used for an IDA acquisition. LoadIDAPrecursors() needs to be called to have access to data for a specified experiment.
        /// </summary>
        internal double GetIDAPrecursorCE(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _sampleIndex)
                throw new Exception("Select sample before this operation.");

            var keyVal = experimentIndex + "_" + cycleIndex;
            if (_sampleIDAInfo.ContainsKey(keyVal))
            {
                var keyInfo = _sampleIDAInfo[keyVal].ToString();
                return WiffObjectConvertor.CollisionEnergyFromIDAInfoString(keyInfo);
            }
            return 0;
        }

        internal int GetIDAPrecursorCharge(int sampleIndex, int experimentIndex, int cycleIndex)
        {
            if (sampleIndex != _sampleIndex)
                throw new Exception("Select sample before this operation.");

            var keyVal = experimentIndex + "_" + cycleIndex;
            if (_sampleIDAInfo.ContainsKey(keyVal))
            {
                var keyInfo = _sampleIDAInfo[keyVal].ToString();
                return WiffObjectConvertor.ChargeFromIDAInfoString(keyInfo);
            }
            return 0;
        }

        internal void GetTIC(int sampleIndex, int experimentIndex, out double[] time, out double[] intensity)
        {
            time = new double[0];
            intensity = new double[0];

            if (sampleIndex != _sampleIndex)
                return;

            // This is the same as SetExperimentIfNeeded, except that the index is stored only
            // after the null check.
            if (experimentIndex != _experimentIndex)
            {
                _experimentIndex = -1;
                _experiment = _msSample.GetMSExperiment(experimentIndex);
            }
            // A failed load for a new index leaves _experiment null and the index cleared, so no
            // index names the null experiment; the index is set only on success.
            if (_experiment == null)
                return;

            _experimentIndex = experimentIndex;

            XYData tic = _experiment.GetTotalIonChromatogram();

           WiffObjectConvertor.XYDataToArray(tic,out time,out intensity);
        }

        #endregion

        internal void Close()
        {
            _dataProvider.Close();
        }

        #region DAD API

        internal double GetStartWavelength(int sampleIndex)
        {
            if (!SampleHasDADData(sampleIndex))
                return 0;
            return _dadSample.StartWavelength;
        }

        internal double GetEndWavelength(int sampleIndex)
        {
            if (!SampleHasDADData(sampleIndex))
                return 0;
            return _dadSample.EndWavelength;
        }


        internal bool WavelengthTotalChromatogram(int sampleIndex, out double[] time, out double[] intensity)
        {
            time = new double[0];
            intensity = new double[0];

            //no data
            if (!SampleHasDADData(sampleIndex))
                return false;

            XYData totalChrom = _dadSample.GetTotalWavelengthChromatogram();
            WiffObjectConvertor.XYDataToArray(totalChrom, out time, out intensity);
            return time.Length > 0;
        }

        internal bool WavelengthExtractedChromatogram(int sampleIndex, double startWavelength, double endWavelength, out double[] time, out double[] intensity)
        {
            time = new double[0];
            intensity = new double[0];

            //no data
            if (!SampleHasDADData(sampleIndex))
                return false;

            XYData  extractedChromatogram = _dadSample.GetExtractedWavelengthChromatogram(startWavelength, endWavelength);
            if (extractedChromatogram == null)
                return false;

            WiffObjectConvertor.XYDataToArray(extractedChromatogram, out time, out intensity);
            return time.Length > 0;
        }

        internal bool WavelengthSpectrum(int sampleIndex,int fromCycleIndex, int toCycleIndex, out double[] wavelength, out double[] intensity)
        {
            wavelength = new double[0];
            intensity = new double[0];

            //no data
            if (!SampleHasDADData(sampleIndex))
                return false;

            XYData spectrum = _dadSample.GetWavelengthSpectrum(fromCycleIndex,toCycleIndex);
            if (spectrum == null)
                return false;

            WiffObjectConvertor.XYDataToArray(spectrum, out wavelength, out intensity);
            return wavelength.Length > 0;
        }

        internal double DADCycleRetentionTime(int sampleIndex, int cycleIndex)
        {
            if (!SampleHasDADData(sampleIndex))
                return 0;
            return _dadSample.FindRTBySpectrumIndex(cycleIndex);
        }

        internal int NumberDADSpectra(int sampleIndex)
        {
            if (!SampleHasDADData(sampleIndex))
                return 0;
            return _dadSample.NumberOfSpectra;
        }

        #endregion

        #region ADC API

        internal int NumADCChannels(int sampleIndex)
        {
            SelectSample(sampleIndex);
           
            //no data
            if (!SampleHasADCData(sampleIndex))
                return 0;
            // SampleHasADCData selects the sample again anyway, so the earlier SelectSample is
            // redundant but harmless.
            return _adcSample.ChannelCount;
        }

        internal string ADCChannelName(int sampleIndex, int channelIndex)
        {
            SelectSample(sampleIndex);

            //no data
            if (!SampleHasADCData(sampleIndex))
                return "";
            return _adcSample.GetChannelNameAt(channelIndex);
        }

        internal bool GetADCData(int sampleIndex, int channelIndex, out double [] time, out double [] intensity)
        {
            time = new double[0];
            intensity = new double[0];

            SelectSample(sampleIndex);

            //no data
            if (!SampleHasADCData(sampleIndex) || NumADCChannels(sampleIndex)<=channelIndex)
                return false;

            var adcData = _adcSample.GetADCData(channelIndex);
            WiffObjectConvertor.XYDataToArray(adcData,out time, out intensity);
            return time.Length > 0;
        }

        #endregion

        #region Private methods

        private bool SetExperimentIfNeeded(int experimentIndex)
        {
            // A cache hit returns true without checking that _msSample is the sample this index
            // was loaded for. SelectSample resets the index to guarantee that.
            if (_experimentIndex == experimentIndex)
                return true;

            // This needs a selected sample, because _msSample is null before the first
            // SelectSample call. The index is cleared first, so a failed load leaves no index
            // naming the null experiment.
            _experimentIndex = -1;
            _experiment = _msSample.GetMSExperiment(experimentIndex);

            //no data
            if (_experiment == null)
                return false;

            _experimentIndex = experimentIndex;
            return true;
        }

        #endregion
    }
}
