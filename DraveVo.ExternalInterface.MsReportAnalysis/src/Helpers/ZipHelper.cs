using System.IO.Compression;

namespace DraveVo.ExternalInterface.MsReportAnalysis.Helpers
{
    /// <summary>
    /// The zips exchanged with the analysis server: the request holds the source files by their
    /// bare names and the inputs as JSON; the answer holds the output files by name.
    /// </summary>
    internal static class ZipHelper
    {
        public const string InputsEntryName = "inputs.json";

        public static byte[] CreateZipFile(List<string> sourceFiles, byte[] inputsJson)
        {
            using var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var file in sourceFiles)
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));

                using var entry = archive.CreateEntry(InputsEntryName).Open();
                entry.Write(inputsJson);
            }

            return stream.ToArray();
        }

        public static IEnumerable<(string FileName, byte[] Bytes)> ReadZipFile(byte[] zipBytes)
        {
            using var archive = new ZipArchive(new MemoryStream(zipBytes), ZipArchiveMode.Read);
            foreach (var entry in archive.Entries)
            {
                using var content = new MemoryStream();
                using (var entryStream = entry.Open())
                    entryStream.CopyTo(content);

                yield return (entry.FullName, content.ToArray());
            }
        }
    }
}
