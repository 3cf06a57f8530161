// Stand-in for the error-report server, which can't be had here. ReportErrorWindow posts a
// multipart form with the parts details, settings and log to .../ErrorReport; each report is kept
// as a folder holding those three parts. A post that can't be read as such a form throws, which
// the server answers with 400.
using System.Net;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace MsReportAnalysisServer;

public static class ErrorReports
{
    private static readonly string[] Parts = ["details", "settings", "log"];

    /// <summary>
    /// Writes the three parts of the posted report into a new folder under folder.
    /// </summary>
    public static void Save(HttpListenerRequest request, string folder)
    {
        var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
        if (string.IsNullOrEmpty(boundary))
            throw new InvalidDataException("The post is not a multipart form.");

        var parts = new Dictionary<string, byte[]>();
        var reader = new MultipartReader(boundary, request.InputStream);
        while (reader.ReadNextSectionAsync().GetAwaiter().GetResult() is { } section)
        {
            var name = HeaderUtilities.RemoveQuotes(ContentDispositionHeaderValue.Parse(section.ContentDisposition).Name).Value;
            using var body = new MemoryStream();
            section.Body.CopyTo(body);
            parts[name ?? ""] = body.ToArray();
        }

        var missing = Parts.Where(p => !parts.ContainsKey(p)).ToList();
        if (missing.Count > 0)
            throw new InvalidDataException($"The report lacks the parts {string.Join(", ", missing)}.");

        var report = Directory.CreateDirectory(Path.Combine(folder, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}"));
        foreach (var part in Parts)
            File.WriteAllBytes(Path.Combine(report.FullName, part), parts[part]);
    }
}
