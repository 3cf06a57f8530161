using DraveVo.Core.Configuration;
using DraveVo.Data.Providers;
using DraveVo.In.MsReport;
using DraveVo.Processor;
using OfficeOpenXml;
using Xunit;

namespace DraveVo.Tests;

public class ExportTests
{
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
        Assert.Equal("Accession", sheet.Cells[3, 2].Text);
        Assert.Equal("P1", sheet.Cells[5, 2].Text);
        Assert.Equal("Intensity", sheet.Cells[3, 6].Text);
        Assert.Equal("A_2", sheet.Cells[4, 7].Text);
        Assert.Equal(200.0, sheet.Cells[5, 7].Value);
        Assert.Equal("A vs B", sheet.Cells[4, 14].Text);
        Assert.Equal(1.5, sheet.Cells[5, 14].Value);
    }
}
