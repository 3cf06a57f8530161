/*
 * Runs the whole processing pipeline from ProcessorFactory and opens the finished workbook with
 * EPPlus to check cells by row and column. Each test writes its input into a fresh temp folder and
 * points a ProcessingConfiguration at it and at a layout file under Resources. The assertions read
 * row 3 as column headers, row 4 as sub-headers such as sample or ratio names, and row 5 as the
 * first protein. Proteome Discoverer runs need the chosen subsets in the DataProvider before the
 * pipeline is created. The Spectronaut run needs a running analysis server.
 */
using DraveVo.Core.Configuration;
using DraveVo.Data.Providers;
using DraveVo.Core.Model;
using DraveVo.In.MsReport;
using DraveVo.In.ProteomeDiscoverer;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.Out.Excel;
using DraveVo.Processor;
using OfficeOpenXml;
using Xunit;

namespace DraveVo.Tests;

public class ExportTests
{
    /// <summary>
    /// Writes an MsReport design table of three samples in two experiments (A with two replicates,
    /// B with one), and a protein table that shares the "x" base name. It returns the design path,
    /// which acts as the result file name.
    /// </summary>
    private static string WriteMsReportResult()
    {
        var folder = Directory.CreateTempSubdirectory("dravevo-export").FullName;
        var design = Path.Combine(folder, "x.msreport.design.tsv");
        File.WriteAllText(design, "Sample\tExperiment\tReplicate\tFilename\nA_1\tA\t1\ta1.raw\nA_2\tA\t2\ta2.raw\nB_1\tB\t1\tb1.raw\n");
        File.WriteAllText(Path.Combine(folder, "x.msreport.protein.tsv"),
            "Representative protein\tGene name\tIntensity A_1\tIntensity A_2\tIntensity B_1\tExpression A_1\tExpression A_2\tExpression B_1\tAverage expression A\tAverage expression B\tRatio [log2] A vs B\n" +
            "P1\tG1\t100\t200\t50\t6.6\t7.6\t5.6\t7.1\t5.6\t1.5\n");
        return design;
    }

    private static ExcelWorksheet OpenSheet(string file, string name) => new ExcelPackage(new FileInfo(file)).Workbook.Worksheets[name];

    [Fact]
    public async Task MsReportResultIsExportedToAWorkbook()
    {
        var design = WriteMsReportResult();
        // Path.ChangeExtension replaces only the last extension, so "x.msreport.design.tsv"
        // becomes "x.msreport.design.xlsm" in the same temp folder.
        var output = Path.ChangeExtension(design, ".xlsm");
        var configuration = new ProcessingConfiguration
        {
            PrimaryDataSource = new MsReportDataSource("1"),
            ProteomicsResultFileName = design,
            OutputFileName = output,
            LayoutFileName = Path.Combine("Resources", "msreport.layout.xml"),
            MinColorValue = -1, MaxColorValue = 1,
        };

        Assert.True(await ProcessorFactory.CreateProcessPipeline(configuration, new DataProvider()).Execute());

        var sheet = OpenSheet(output, "Proteins");
        // Column 2 holds the accession. The Intensity block starts at column 6 with A_1, so A_2
        // and its input value 200 fall in column 7. The "Ratio [log2] A vs B" column ends up in
        // column 14 under "A vs B".
        Assert.Equal("Accession", sheet.Cells[3, 2].Text);
        Assert.Equal("P1", sheet.Cells[5, 2].Text);
        Assert.Equal("Intensity", sheet.Cells[3, 6].Text);
        Assert.Equal("A_2", sheet.Cells[4, 7].Text);
        Assert.Equal(200.0, sheet.Cells[5, 7].Value);
        Assert.Equal("A vs B", sheet.Cells[4, 14].Text);
        Assert.Equal(1.5, sheet.Cells[5, 14].Value);
    }

    /// <summary>
    /// Reads the samples from the result file itself, using the same data source version. ShowPSMs
    /// adds the PSM sheet to the workbook, as the sheet-name check in the next test expects.
    /// </summary>
    private static ProcessingConfiguration PdConfiguration(string result) => new()
    {
        PrimaryDataSource = new ProteomeDiscovererDataSource("2.5"),
        ProteomicsResultFileName = result,
        OutputFileName = Path.ChangeExtension(result, ".xlsm"),
        LayoutFileName = Path.Combine("Resources", "pd.layout.xml"),
        Samples = new ProteomeDiscovererDataSource("2.5").GetSampleItems(result).ToArray(),
        ShowPSMs = true,
    };

    [Fact]
    public async Task ProteomeDiscovererResultIsExportedWithTheChosenSheets()
    {
        var result = ProteomeDiscovererTests.NewResult();
        var configuration = PdConfiguration(result);
        var provider = new DataProvider();
        // The chosen subsets must be in the provider before CreateProcessPipeline runs. The next
        // test shows that creating the pipeline without them throws.
        provider.Add(ProteomeDiscovererTests.ChosenSubsets(result));

        Assert.True(await ProcessorFactory.CreateProcessPipeline(configuration, provider).Execute());

        using var package = new ExcelPackage(new FileInfo(configuration.OutputFileName));
        var names = package.Workbook.Worksheets.Select(w => w.Name).ToArray();
        // Exactly these two sheets, in this order.
        Assert.Equal(new[] { "Proteins", "PSMs" }, names);
        var proteins = package.Workbook.Worksheets["Proteins"];
        Assert.Equal("Accession", proteins.Cells[3, 2].Text);
        Assert.Equal("P1", proteins.Cells[5, 2].Text);
        Assert.Equal(2, Convert.ToInt32(proteins.Cells[5, 5].Value));
        Assert.Equal("Ratio", proteins.Cells[3, 8].Text);
        // Both ratios from the analysis definition appear, F2 over F1 first and then F1 over F2.
        // The sample keys are replaced by their names, F2 by Treated and F1 by Control.
        Assert.Equal("(Treated) / (Control)", proteins.Cells[4, 8].Text);
        Assert.Equal(2.5, proteins.Cells[5, 8].Value);
        Assert.Equal("(Control) / (Treated)", proteins.Cells[4, 9].Text);
        Assert.Equal(0.4, proteins.Cells[5, 9].Value);
        Assert.Equal("Treated", package.Workbook.Worksheets["PSMs"].Cells[6, 3].Text);
    }

    [Fact]
    public async Task ProteomeDiscovererRunNeedsSubsetsAndACancelledRunWritesNothing()
    {
        var result = ProteomeDiscovererTests.NewResult();
        var configuration = PdConfiguration(result);
        // A missing subset fails when the pipeline is built, not during Execute, so ThrowsAny
        // wraps the factory call itself.
        Assert.ThrowsAny<Exception>(() => ProcessorFactory.CreateProcessPipeline(configuration, new DataProvider()));

        var provider = new DataProvider();
        provider.Add(ProteomeDiscovererTests.ChosenSubsets(result));
        // With a token that is already cancelled, Execute returns false instead of throwing, and
        // ExcelPackageBuilder.Build returns null. As a result no .xlsm file appears.
        configuration.Token = new CancellationToken(true);
        Assert.False(await ProcessorFactory.CreateProcessPipeline(configuration, provider).Execute());
        Assert.Null(new ExcelPackageBuilder(provider).Build(configuration.LayoutFileName, configuration.Token));
        Assert.False(File.Exists(configuration.OutputFileName));
    }

    [Fact]
    public async Task SpectronautResultIsExportedAfterTheAnalysisServer()
    {
        // The Spectronaut report is converted through a local analysis server on a free loopback
        // port. The using declaration disposes the server when the test ends.
        using var server = new MsReportAnalysisServer.AnalysisServer(MsReportTests.FreePort());
        server.Start();
        var (design, configuration) = MsReportTests.WriteSpectronautResult(server.Address);
        configuration.OutputFileName = Path.ChangeExtension(design, ".xlsm");
        configuration.LayoutFileName = Path.Combine("Resources", "msreport.layout.xml");

        Assert.True(await ProcessorFactory.CreateProcessPipeline(configuration, new DataProvider()).Execute());

        var sheet = OpenSheet(configuration.OutputFileName, "Proteins");
        Assert.Equal("P1", sheet.Cells[5, 2].Text);
        Assert.Equal("Ctrl_1", sheet.Cells[4, 7].Text);
        // Run r1 belongs to condition Ctrl, replicate 1, so its sample is named Ctrl_1. It carries
        // P1's raw quantity of 1024 from the pivot report.
        Assert.Equal(1024.0, sheet.Cells[5, 7].Value);
    }
}
