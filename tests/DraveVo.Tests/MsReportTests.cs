/*
 * Tests reading MsReport result tables into a Protein container, and the Spectronaut route that
 * turns a Spectronaut report into MsReport input through a local AnalysisServer before the same
 * read task. Run places the configuration in the provider and awaits the tasks in order, so each
 * task sees the provider as the earlier ones left it. The last test covers the TSV mapping
 * definitions. These bind columns to entity properties per sample or per sample group, transform
 * the values, and are loaded from a mapping table.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using DraveVo.Core.Configuration;
using DraveVo.Core.Model;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Processing.Imputation;
using DraveVo.Core.Tasks;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.ExternalInterface.MsReportAnalysis.Tasks;
using DraveVo.In.MsReport;
using DraveVo.In.MsReport.Tasks;
using DraveVo.In.MsReport.Transformers;
using DraveVo.In.Spectronaut;
using DraveVo.In.Spectronaut.Tasks;
using MsReportAnalysisServer;
using Xunit;

namespace DraveVo.Tests;

public class MsReportTests
{
    private static async Task Run(DataProvider provider, ProcessingConfiguration configuration, params DraveVoTask[] tasks)
    {
        // The tasks find the configuration under the key "configuration". DataProvider.Add throws
        // on a key already in use, so Run can be used only once per provider.
        provider.Add(configuration, null, "configuration");
        foreach (var task in tasks)
            await task.Process(provider, CancellationToken.None);
    }

    [Fact]
    public async Task MsReportResultIsCheckedAndReadWithValuesPerSample()
    {
        var folder = Directory.CreateTempSubdirectory("dravevo").FullName;
        var design = Path.Combine(folder, "x.msreport.design.tsv");
        File.WriteAllText(design, "Sample\tExperiment\tReplicate\tFilename\nA_1\tA\t1\ta1.raw\nA_2\tA\t2\ta2.raw\nB_1\tB\t1\tb1.raw\n");
        // P1's A_2 intensity uses a comma ("200,5") and its B_1 cell is empty. These two cells
        // exercise the number parsing and the empty-cell case asserted below.
        File.WriteAllText(Path.Combine(folder, "x.msreport.protein.tsv"),
            "Representative protein\tGene name\tIntensity A_1\tIntensity A_2\tIntensity B_1\tAverage expression A\tRatio [log2] A vs B\n" +
            "P1\tG1\t100\t200,5\t\t7.5\t1.5\n" +
            "P2\tG2\t10\t20\t30\t4\t-1\n");
        var source = new MsReportDataSource("1");

        // CheckIfCanImport returns a pair: whether the file can be imported, and the reasons when
        // it cannot.
        Assert.True(source.CheckIfCanImport(design).Item1);
        // A design file named only ".msreport.design.tsv" has an empty base name, and the check
        // names that as a reason.
        var empty = Path.Combine(folder, ".msreport.design.tsv");
        File.WriteAllText(empty, "");
        var (ok, reasons) = source.CheckIfCanImport(empty);
        Assert.False(ok);
        Assert.Contains(reasons, r => r.Contains("base of the name is empty"));
        Assert.Equal(new[] { "A_1", "A_2", "B_1" }, source.GetSampleItems(design).Select(s => s.Key));

        var provider = new DataProvider();
        // The configuration sets no samples, so the read task takes everything it needs from the
        // design and protein files.
        await Run(provider, new ProcessingConfiguration { PrimaryDataSource = source, ProteomicsResultFileName = design }, new MsReportReadResultTask());

        var proteins = provider.GetContainer<Protein>();
        var p1 = proteins.Items.Single(p => p.Accession == "P1");
        var intensity = (Dictionary<string, object>)proteins.GetAccessor("Intensity").GetValue(p1);
        // "200,5" is read as 200.5, and the empty B_1 cell becomes 0.0 rather than being left out.
        Assert.Equal(200.5, intensity["A_2"]);
        Assert.Equal(0.0, intensity["B_1"]);
        Assert.Equal("G1", p1.GeneSymbol);
        Assert.Equal(1, proteins.GetAccessor("Index").GetValue(p1));
        Assert.Equal(7.5, ((Dictionary<string, object>)proteins.GetAccessor("AverageExpression").GetValue(p1))["A"]);
        // The column "Ratio [log2] A vs B" is stored under the two group names joined by a tab,
        // "A\tB".
        Assert.Equal(1.5, ((Dictionary<string, object>)proteins.GetAccessor("RatioLog2").GetValue(p1))["A\tB"]);
        // The Experiment column gives two sample groups, A and B. The single ratio column gives
        // one sample group ratio.
        Assert.Equal(2, provider.GetContainer<IDisplayableSampleGroupItem>().Items.Count);
        Assert.Single((DataContainer<IDisplayableItemBase>)provider["SampleGroupRatio"]);
    }

    /// <summary>
    /// Builds a condition setup with Ctrl (runs r1 and r2) and Drug (run r3). The pivot report
    /// gives P1 the quantities 1024, 4096 and 512 and gives cont_P2 a NaN for r2. The target ratio
    /// puts groups[1] over groups[0], which displays as "(Drug) / (Ctrl)", so groups come back in
    /// the order Ctrl, Drug. Imputation at percentile 0 is switched on, and the caller supplies the
    /// server URI.
    /// </summary>
    internal static (string Design, ProcessingConfiguration Configuration) WriteSpectronautResult(string serverUri)
    {
        var folder = Directory.CreateTempSubdirectory("dravevo").FullName;
        var design = Path.Combine(folder, "x_ConditionSetup.tsv");
        File.WriteAllText(design,
            "#\tRun Label\tCondition\tReplicate\tFile Name\tIs Reference\n" +
            "1\tr1\tCtrl\t1\tr1.raw\tTrue\n2\tr2\tCtrl\t2\tr2.raw\tFalse\n3\tr3\tDrug\t1\tr3.raw\tFalse\n");
        File.WriteAllText(Path.Combine(folder, "x_Report_MPL_Protein_LFQ_Report (Pivot).tsv"),
            "PG.ProteinGroups\tPG.Genes\tPG.ProteinDescriptions\t[1] r1.PG.Quantity\t[2] r2.PG.Quantity\t[3] r3.PG.Quantity\n" +
            "P1;P9\tG1\tFirst\t1024\t4096\t512\n" +
            "cont_P2\tG2\tSecond\t256\tNaN\t64\n");

        var source = new SpectronautDataSource("1");
        var (samples, groups) = source.GetSamplesAndGroups(design);
        var configuration = new ProcessingConfiguration
        {
            PrimaryDataSource = source,
            ProteomicsResultFileName = design,
            Samples = samples!.ToArray(),
            TargetRatios = new IDisplayableRatioItem<IDisplayableSampleGroupItem>[] { new DisplayableSampleGroupRatioDefinitionItem(groups![1], groups[0]) },
            UseImputation = true,
            AdditionalProcessing = new AdditionalProcessingConfig { ServerUri = serverUri, ImputationStrategy = new ImputeFromPercentileOfSingleSample(0) },
        };
        return (design, configuration);
    }

    internal static int FreePort()
    {
        // Binding to port 0 makes the operating system pick a free loopback port. The listener is
        // stopped right away so the AnalysisServer can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task SpectronautResultGoesThroughTheAnalysisServerIntoTheMsReportRead()
    {
        using var server = new AnalysisServer(FreePort());
        server.Start();
        var (design, configuration) = WriteSpectronautResult(server.Address);
        var source = (SpectronautDataSource)configuration.PrimaryDataSource;
        Assert.True(source.CheckIfCanImport(design).Item1);
        Assert.Equal(new[] { "r1", "r2", "r3" }, source.GetSampleItems(design).Select(s => s.Key));
        Assert.Equal("(Drug) / (Ctrl)", configuration.TargetRatios[0].DisplayName);

        var provider = new DataProvider();
        // The first task converts the Spectronaut files into MsReport input through the server,
        // the post-processor runs next, and the MsReport read comes last. After this, the
        // configuration's result file name points at the written MsReport design.
        await Run(provider, configuration,
            new SpectronautReadResultIntoMsReportInputTask(), new MsReportSpectronautPostProcessorTask(), new MsReportReadResultTask());

        Assert.EndsWith("x.msreport.design.tsv", configuration.ProteomicsResultFileName);
        var proteins = provider.GetContainer<Protein>();
        // The protein group "P1;P9" is read under the accession P1.
        var p1 = proteins.Items.Single(p => p.Accession == "P1");
        var expression = (Dictionary<string, object>)proteins.GetAccessor("Expression").GetValue(p1);
        // Run r2 is named Ctrl_2, and its expression is log2 of 4096, which is 12.
        Assert.Equal(12.0, expression["Ctrl_2"]);
        // Ctrl averages log2 1024 and 4096 (11), Drug is log2 512 (9).
        Assert.Equal(-2.0, ((Dictionary<string, object>)proteins.GetAccessor("RatioLog2").GetValue(p1))["Drug\tCtrl"]);
        var contaminant = proteins.Items.Single(p => p.Accession == "cont_P2");
        // The entry with the cont_ accession comes out flagged as a contaminant.
        Assert.True((bool)proteins.GetAccessor("Contaminant").GetValue(contaminant));
        // The missing value is imputed from the sample's lowest expression (percentile 0).
        Assert.Equal(12.0, ((Dictionary<string, object>)proteins.GetAccessor("Expression").GetValue(contaminant))["Ctrl_2"]);
    }

    [Fact]
    public async Task AnErrorFromTheAnalysisServerFailsTheTask()
    {
        using var server = new AnalysisServer(FreePort());
        server.Start();
        var (design, configuration) = WriteSpectronautResult(server.Address);
        // Replacing the report with a header-only file makes the analysis fail.
        // Assert.ThrowsAsync<Exception> needs the exact type Exception, not a subclass, with this
        // message.
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(design)!, "x_Report_MPL_Protein_LFQ_Report (Pivot).tsv"), "PG.ProteinGroups\n");

        var provider = new DataProvider();
        var failure = await Assert.ThrowsAsync<Exception>(() =>
            Run(provider, configuration, new SpectronautReadResultIntoMsReportInputTask(), new MsReportSpectronautPostProcessorTask()));
        Assert.Equal("Could not finish analysis.", failure.Message);
    }

    [Fact]
    public void MappingRulesFindColumnsPerSampleAndPerGroupAndTransformValues()
    {
        // Column names are the prefix "Intensity", a space, then a sample name. "intensity S1"
        // passes while "Intensity " with no sample part fails, and the sample part "S1" is what
        // GetEntitySpecificString returns. TransformExponential("2") raises 2 to the cell value.
        var perSample = new OnePerSourceObjectTsvToEntityMapperDefinition(typeof(Protein), "Area", typeof(double), "Intensity", " ", true,
            DataMapperEntityType.Sample, new TransformExponential("2"));
        Assert.True(perSample.ColumnNameValid("intensity S1"));
        Assert.False(perSample.ColumnNameValid("Intensity "));
        Assert.Equal("S1", perSample.GetEntitySpecificString("Intensity S1"));

        var perGroups = new OnePerSetOfSourceObjectsTsvToEntityMapperDefinition(typeof(Protein), "Ratio", typeof(double), "Ratio", "_", false,
            "/", DataMapperEntityType.SampleGroup, "Ratios");
        // "A/B_Ratio" splits at "_" from "Ratio", and its front part splits at "/" into groups A
        // and B. "AB_Ratio" has no "/" and is rejected.
        Assert.True(perGroups.ColumnNameValid("A/B_Ratio"));
        Assert.False(perGroups.ColumnNameValid("AB_Ratio"));
        Assert.Equal(new[] { "A", "B" }, perGroups.GetIterableEntity(new TsvColumnLocator("A/B_Ratio", 3)).SubItems.Select(i => i.Key));

        var container = new DataContainer<Protein>();
        var mapper = new TsvDataMapperInstance(container.AutoCreateAndRegisterAccessor("Area", typeof(Dictionary<string, object>)), perSample,
            new HashSet<TsvColumnLocator> { new("Intensity S1", 0), new("Intensity S2", 1) });
        // GetMatchingLocator matches an item's key to the sample part of a column: S2 gives column
        // index 1, and S3 has no column, so it gives null.
        Assert.Equal(1, mapper.GetMatchingLocator(new GenericDisplayableItem("S2"))!.ColumnIndex);
        Assert.Null(mapper.GetMatchingLocator(new GenericDisplayableItem("S3")));

        var protein = new Protein();
        // A value of 3.0 for S1 becomes 2 to the power of 3, which is 8.0, before it is assigned.
        mapper.TransformAndAssignToInstance(new Dictionary<string, object> { ["S1"] = 3.0 }, protein);
        Assert.Equal(8.0, ((Dictionary<string, object>)container.GetAccessor("Area").GetValue(protein))["S1"]);
        // The base is read with a decimal point whatever the culture.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Under de-DE, where the decimal separator is a comma, "1.5" still reads as 1.5, and
            // 1.5 squared is 2.25. The finally block restores the culture so other tests are not
            // affected.
            Assert.Equal(2.25, new TransformExponential("1.5").Transform(2.0));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // The first line is a header. Of the three rows that follow, only one yields a definition,
        // and the read finishes without throwing.
        var mapping = FeatureToTsvColumnMapper.FromTsv(
            "h1\th2\th3\th4\th5\th6\th7\th8\th9\th10\th11\n" +
            "#per-sample\tDraveVo.Core.Model.Proteomics.Protein\tArea\tSystem.Double\tArea\tNo.Such.Transformer\t\ttrue\t \t\t\n" +
            "#unknown\tDraveVo.Core.Model.Proteomics.Protein\tArea\tSystem.Double\tArea\tnull\t\ttrue\t \t\t\n" +
            "#global\tDraveVo.Core.Model.Proteomics.Protein\tAccession\tSystem.String\tProtein\tnull\t\t\t\t\t\n");
        Assert.Single(mapping.DefinitionEntries);
    }
}
