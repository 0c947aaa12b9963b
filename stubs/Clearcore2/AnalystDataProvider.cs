// Stand-in for the vendor's Clearcore2 SDK: opens a plain-text batch file (see README.md) in place
// of a .wiff file, and refuses every licence key.
using System;
using Clearcore2.Data.DataAccess.SampleData;
using Clearcore2.Licensing;

namespace Clearcore2.Data.AnalystDataProvider
{
    public class AnalystWiffDataProvider
    {
        private bool _closed;

        public int GetNumberOfSamples(string path)
        {
            return Open(path).GetSampleNames().Length;
        }

        public void Close()
        {
            _closed = true;
        }

        internal Batch Open(string path)
        {
            if (_closed)
                throw new ObjectDisposedException(nameof(AnalystWiffDataProvider));
            if (!LicenseKeys.Licensed)
                throw new UnauthorizedAccessException("The license key was refused.");
            return new Batch(path);
        }
    }

    public static class AnalystDataProviderFactory
    {
        public static Batch CreateBatch(string path, AnalystWiffDataProvider provider)
        {
            return provider.Open(path);
        }
    }
}
