/*
 * Manual helpers that post bytes to fixed local endpoints and return the raw HTTP response. One
 * variant sends four zero bytes. The other two send the leading bytes of a zip read from a fixed
 * path; the async variant labels it application/zip and targets a different port.
 */
using System.Net.Http.Headers;

namespace DraveVo.ExternalInterface.MsReportAnalysis
{
    public static class Test
    {
        private const string testAddress = "https://localhost:31000/proteomics/api/MockProcessSpectronautInput";

        public static HttpResponseMessage RunWithEmptyContent(int take)
        {
            using var client = new HttpClient();

            var content = new ByteArrayContent(new byte[4]);

            // .Result blocks the calling thread until the post completes.
            var response = client.PostAsync(testAddress, content).Result;

            return response;
        }

        private const string zipMimeType = "application/zip";

        private const string zipFile = @"C:\temp\xxxxtest.zip";

        public static HttpResponseMessage Run(int take)
        {
            using var client = new HttpClient();

            var allBytes = File.ReadAllBytes(zipFile);

            // Take truncates the file. For example, take 100 sends the first 100 bytes, a take at
            // or beyond the file length sends the whole file, and zero or a negative value sends
            // an empty body.
            var content = new ByteArrayContent(allBytes.Take(take).ToArray());

            var response = client.PostAsync(
                testAddress,
                content
            ).Result;

            return response;
        }

        public static async Task<HttpResponseMessage> RunAsync(int take)
        {
            using var client = new HttpClient();

            // Uses the same Take truncation as Run, but awaits the post instead of blocking.
            var bytes = File.ReadAllBytes(zipFile).Take(take).ToArray();

            // Zip files use:
            using var content = new ByteArrayContent(bytes)
            {
                Headers = { ContentType = new MediaTypeHeaderValue(zipMimeType) }
            };

            var response = await client.PostAsync(
                "http://localhost:5001/MsReport/api/MockProcessSpectronautInput",
                content
            );

            return response;
        }
    }
}
