// Stand-in for the MsReport analysis server, which can't be had here. It answers HEAD with 200 and,
// to a POST of the zip DraveVo sends (the Spectronaut condition setup and protein report, and
// inputs.json), computes the MsReport design and protein tables named by OutputFiles and answers
// them zipped. It does not run limma: DoLimma is read and ignored. A POST to .../ErrorReport is an
// error report (see ErrorReports).
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace MsReportAnalysisServer;

public sealed class AnalysisServer : IDisposable
{
    private static readonly Regex QuantityColumn = new(@"^\[\d+\] (.+)\.PG\.Quantity$");
    private readonly HttpListener listener = new();

    public AnalysisServer(int port)
    {
        Address = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Address);
    }

    public string Address { get; }

    /// <summary>
    /// Where the error reports are kept.
    /// </summary>
    public string ErrorReportFolder { get; set; } = Path.GetFullPath("error-reports");

    public void Start()
    {
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        });
    }

    private void Answer(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            if (context.Request.HttpMethod == "POST" && context.Request.Url!.AbsolutePath.EndsWith("/ErrorReport"))
            {
                ErrorReports.Save(context.Request, ErrorReportFolder);
                Write(response, 200, Array.Empty<byte>());
            }
            else if (context.Request.HttpMethod == "POST")
            {
                using var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                Write(response, 200, Analyze(body.ToArray()));
            }
            else
            {
                Write(response, 200, Array.Empty<byte>());
            }
        }
        catch (Exception e)
        {
            Write(response, 400, Encoding.UTF8.GetBytes(e.Message));
        }
    }

    private static void Write(HttpListenerResponse response, int status, byte[] body)
    {
        response.StatusCode = status;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body);
        response.Close();
    }

    /// <summary>
    /// Reads the request zip and returns the answer zip with the design and protein tables.
    /// </summary>
    public static byte[] Analyze(byte[] requestZip)
    {
        var files = new Dictionary<string, string>();
        using (var archive = new ZipArchive(new MemoryStream(requestZip)))
            foreach (var entry in archive.Entries)
                using (var reader = new StreamReader(entry.Open()))
                    files[entry.FullName] = reader.ReadToEnd();

        using var inputs = JsonDocument.Parse(files["inputs.json"]);
        var root = inputs.RootElement;
        var metadata = root.GetProperty("Metadata");
        var proteinReport = files[Path.GetFileName(root.GetProperty("InputFiles").GetProperty("Protein").GetString()!)];
        var outputFiles = root.GetProperty("OutputFiles");

        var names = metadata.GetProperty("SampleNameMappingEntries").EnumerateArray()
            .ToDictionary(e => e.GetProperty("Id").GetString()!, e => e.GetProperty("DisplayName").GetString()!);
        var groups = metadata.GetProperty("SampleGroupMappingEntries").EnumerateArray()
            .ToDictionary(e => e.GetProperty("Id").GetString()!, e => e.GetProperty("Group").GetString()!);
        var comparisons = metadata.GetProperty("TargetComparisonGroups").EnumerateArray()
            .Select(e => (First: e.GetProperty("FirstItem").GetString()!, Second: e.GetProperty("SecondItem").GetString()!))
            .ToList();

        var table = new ProteinTable(proteinReport, names.Keys.ToList());
        table.Analyze(metadata, groups);

        var answer = new MemoryStream();
        using (var archive = new ZipArchive(answer, ZipArchiveMode.Create, leaveOpen: true))
        {
            AddEntry(archive, outputFiles.GetProperty("Design").GetString()!, DesignTable(table, names, groups));
            AddEntry(archive, outputFiles.GetProperty("Protein").GetString()!,
                table.ToMsReportTable(names, groups, comparisons, metadata.GetProperty("ContaminantAccessionPrefix").GetString() ?? ""));
        }

        return answer.ToArray();
    }

    private static string DesignTable(ProteinTable table, Dictionary<string, string> names, Dictionary<string, string> groups)
    {
        var design = new StringBuilder("Sample\tExperiment\tReplicate\tFilename\n");
        foreach (var id in table.SampleIds)
        {
            var replicate = table.SampleIds.Where(s => groups[s] == groups[id]).ToList().IndexOf(id) + 1;
            design.Append($"{names[id]}\t{groups[id]}\t{replicate}\t{id}\n");
        }

        return design.ToString();
    }

    private static void AddEntry(ZipArchive archive, string name, string content)
    {
        using var writer = new StreamWriter(archive.CreateEntry(name).Open());
        writer.Write(content);
    }

    public void Dispose() => listener.Close();

    /// <summary>
    /// The proteins of a Spectronaut pivot report and their quantities per sample.
    /// </summary>
    private sealed class ProteinTable
    {
        private readonly List<string[]> rows = new();
        private readonly Dictionary<string, int> columns;
        private readonly Dictionary<string, int> quantityColumns = new();
        private double[][] expression = Array.Empty<double[]>();

        public ProteinTable(string report, List<string> sampleIds)
        {
            var lines = report.Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var header = lines[0].Split('\t');
            columns = header.Select((name, index) => (name, index)).ToDictionary(c => c.name, c => c.index);
            for (var i = 0; i < header.Length; i++)
            {
                var match = QuantityColumn.Match(header[i]);
                if (match.Success && sampleIds.Contains(match.Groups[1].Value))
                    quantityColumns[match.Groups[1].Value] = i;
            }

            var missing = sampleIds.Where(id => !quantityColumns.ContainsKey(id)).ToList();
            if (missing.Any())
                throw new InvalidDataException("No quantity column for " + string.Join(", ", missing));

            SampleIds = sampleIds;
            rows.AddRange(lines.Skip(1).Select(l => l.Split('\t')));
        }

        public List<string> SampleIds { get; }

        private double Quantity(string[] row, string id) =>
            double.TryParse(row[quantityColumns[id]], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && value > 0
                ? value
                : double.NaN;

        /// <summary>
        /// Log2 expressions: values under the raw threshold are missing, then imputed if asked.
        /// </summary>
        public void Analyze(JsonElement metadata, Dictionary<string, string> groups)
        {
            var threshold = metadata.GetProperty("RawIntensityThreshold").GetDouble();
            expression = rows.Select(row => SampleIds
                    .Select(id => Quantity(row, id))
                    .Select(q => q >= threshold ? Math.Log2(q) : double.NaN)
                    .ToArray())
                .ToArray();

            var imputation = metadata.GetProperty("Imputation");
            var method = imputation.GetProperty("ImputationTypeName").GetString();
            if (method == null)
                return;

            var parameters = imputation.GetProperty("Parameters").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetDouble());
            var random = new Random((int)parameters.GetValueOrDefault("seed"));
            for (var s = 0; s < SampleIds.Count; s++)
            {
                var observed = expression.Select(e => e[s]).Where(v => !double.IsNaN(v)).OrderBy(v => v).ToList();
                if (!observed.Any())
                    continue;

                // "percentile": the sample's given percentile; "gaussian": around the sample's
                // lowest value, shifted by mu and spread by sigma.
                var center = method == "percentile"
                    ? observed[(int)Math.Floor((observed.Count - 1) * parameters["percentile"] / 100)]
                    : observed[0] + parameters.GetValueOrDefault("mu");
                foreach (var values in expression.Where(e => double.IsNaN(e[s])))
                    values[s] = center + parameters.GetValueOrDefault("sigma") * Gaussian(random);
            }
        }

        private static double Gaussian(Random random) =>
            Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());

        public string ToMsReportTable(Dictionary<string, string> names, Dictionary<string, string> groups,
            List<(string First, string Second)> comparisons, string contaminantPrefix)
        {
            var groupNames = SampleIds.Select(id => groups[id]).Distinct().ToList();
            var header = new List<string> { "Representative protein", "Leading proteins", "Gene name", "Protein description", "Potential contaminant" };
            header.AddRange(SampleIds.Select(id => "Intensity " + names[id]));
            header.AddRange(SampleIds.Select(id => "Expression " + names[id]));
            header.AddRange(groupNames.Select(g => "Average expression " + g));
            header.AddRange(comparisons.Select(c => $"Ratio [log2] {c.First} vs {c.Second}"));

            var table = new StringBuilder(string.Join("\t", header) + "\n");
            for (var r = 0; r < rows.Count; r++)
            {
                var row = rows[r];
                var accessions = Field(row, "PG.ProteinGroups");
                var representative = accessions.Split(';')[0];
                var averages = groupNames.ToDictionary(g => g, g => Average(r, id => groups[id] == g));
                var cells = new List<string>
                {
                    representative, accessions, Field(row, "PG.Genes"), Field(row, "PG.ProteinDescriptions"),
                    representative.StartsWith(contaminantPrefix) && contaminantPrefix.Length > 0 ? "True" : "False"
                };
                cells.AddRange(SampleIds.Select(id => Format(Quantity(row, id))));
                cells.AddRange(SampleIds.Select((_, s) => Format(expression[r][s])));
                cells.AddRange(groupNames.Select(g => Format(averages[g])));
                cells.AddRange(comparisons.Select(c => Format(averages.GetValueOrDefault(c.First, double.NaN) - averages.GetValueOrDefault(c.Second, double.NaN))));
                table.Append(string.Join("\t", cells)).Append('\n');
            }

            return table.ToString();
        }

        private double Average(int row, Func<string, bool> inGroup)
        {
            var values = SampleIds.Select((id, s) => (id, value: expression[row][s]))
                .Where(v => inGroup(v.id) && !double.IsNaN(v.value))
                .Select(v => v.value)
                .ToList();
            return values.Any() ? values.Average() : double.NaN;
        }

        private string Field(string[] row, string column) => columns.TryGetValue(column, out var index) ? row[index] : "";

        private static string Format(double value) => double.IsNaN(value) ? "" : value.ToString("R", CultureInfo.InvariantCulture);
    }
}
