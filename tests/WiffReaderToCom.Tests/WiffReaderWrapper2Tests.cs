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
        private static readonly string BatchPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "batch.txt");

        private static IWiffReader2 OpenBatch()
        {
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
            refused.LicenseKey("any key");
            Assert.Throws<UnauthorizedAccessException>(() => refused.OpenWiffFile(BatchPath));

            var reader = OpenBatch();
            Assert.Equal(BatchPath, reader.WiffName());
            Assert.False(reader.OpenWiffFile(BatchPath + ".missing"));
            Assert.Equal(BatchPath, reader.WiffName());

            reader.Close();
            Assert.Throws<ObjectDisposedException>(() => reader.OpenWiffFile(BatchPath));
        }
    }
}
