// Stand-in for the vendor's Clearcore2 SDK, which no registry serves: it reads a plain-text batch
// file (see README.md) in place of a .wiff file. The vendor's check of a licence key can't be made
// here, so every key is refused.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WiffReaderToCom.Tests")]

namespace Clearcore2.Licensing
{
    public static class LicenseKeys
    {
        public static string[] Keys { get; set; }

        /// <summary>
        /// Stays false, so every key is refused; only a test's own call sets it.
        /// </summary>
        internal static bool Licensed { get; set; }
    }
}
