/*
 * Walks one batch file through IWiffReader2 the way a COM client would. It sets the licence key,
 * then opens the file, then prints the instrument and each sample's name. For every experiment it
 * prints the type, cycle count and number of TIC points, followed by the sample's ADC channel
 * names and DAD spectrum count. SelectWiffSample is called for each sample before that sample's
 * experiment queries.
 */
using System;
using WiffReaderToCom;

namespace WiffReaderExample
{
    /// <summary>
    /// Does what a COM client does, through IWiffReader2: arguments are a licence key and a batch path.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: WiffReaderExample <licence key> <batch file>");
                // Exit code 2 means wrong usage, 1 means the file could not be opened or the key
                // was refused, and 0 means success.
                return 2;
            }

            IWiffReader2 reader = new WiffReaderWrapper2();
            reader.LicenseKey(args[0]);
            try
            {
                // OpenWiffFile returns false for a missing file, but a refused licence key
                // surfaces as an UnauthorizedAccessException instead, so both cases need handling.
                if (!reader.OpenWiffFile(args[1]))
                {
                    Console.WriteLine("No such file: " + args[1]);
                    return 1;
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }

            var path = reader.WiffName();
            Console.WriteLine("File: " + path);
            Console.WriteLine("Instrument: " + reader.InstrumentName(path));
            var sampleCount = reader.NumSamplesInWiffFile(path);
            for (var sample = 0; sample < sampleCount; sample++)
            {
                Console.WriteLine("Sample " + sample + ": " + reader.SampleName(sample));
                reader.SelectWiffSample(sample);
                var experimentCount = reader.NumberOfExperimentsInSample(sample);
                for (var experiment = 0; experiment < experimentCount; experiment++)
                {
                    double[] time, intensity;
                    // Only the length of the time array is printed, but GetTIC has to fill both
                    // out arrays.
                    reader.GetTIC(sample, experiment, out time, out intensity);
                    Console.WriteLine("  Experiment " + experiment + ": " + reader.ExperimentType(sample, experiment) + ", " + reader.NumCyclesInExperiment(sample, experiment) + " cycles, " + time.Length + " TIC points");
                }
                var channelCount = reader.NumADCChannels(sample);
                for (var channel = 0; channel < channelCount; channel++)
                    Console.WriteLine("  ADC channel: " + reader.ADCChannelName(sample, channel));
                Console.WriteLine("  DAD spectra: " + reader.NumberOfDADSpectra(sample));
            }
            // After Close the reader can't open another file; the tests expect an
            // ObjectDisposedException.
            reader.Close();
            return 0;
        }
    }
}
