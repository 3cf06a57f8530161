/*
 * Runs the export: reads the processing configuration, builds the Excel package from the layout
 * file and saves it to the configured output path. Cancellation is checked between steps, and if
 * it is requested the task returns without writing. If creating or writing the file throws an
 * IOException, the package goes to an unused prefixed name in the same folder. The configuration
 * is then updated to that path.
 */
using System.Diagnostics;
using DraveVo.Core.Configuration;
using DraveVo.Core.Tasks;
using DraveVo.Core.Utils;
using DraveVo.Data.Providers;
using OfficeOpenXml;

namespace DraveVo.Out.Excel.Tasks;

public class ExcelExportTask : DraveVoTask
{
    protected override async Task Process()
    {
        ProcessingConfiguration processingConfig = DataProvider.GetData<ProcessingConfiguration>();

        string outputFileName = processingConfig.OutputFileName;

        if (CancellationToken.IsCancellationRequested)
            return;
        
        Stopwatch timer = Stopwatch.StartNew();
        
        ExcelPackageBuilder packageBuilder = new(DataProvider);
        
        if (CancellationToken.IsCancellationRequested)
            return;
        
        using ExcelPackage excelPackage = packageBuilder.Build(processingConfig.LayoutFileName, CancellationToken);
        
        if (CancellationToken.IsCancellationRequested)
            return;
        
        // The logged time covers only building the package, not saving it.
        timer.Stop();
        
        Log.Info($"Excel file generation took {TextHelper.Format(timer.Elapsed)}");
        Log.Info($"Writing output file {outputFileName}...");

        try
        {
            await using FileStream fileStream = File.Create(outputFileName);

            excelPackage.SaveAs(fileStream);
        }
        catch (IOException)
        {
            string alternativeOutputPath = GetAlternativeOutputPath(outputFileName);

            // The configuration is updated so that later readers see the path that was actually
            // written.
            processingConfig.OutputFileName = alternativeOutputPath;

            Log.Warn("Can't write to selected file, file is probably open in Excel. Writing to alternative file:\n" +
                     alternativeOutputPath);

            // A second IOException here is not caught and ends the task.
            await using FileStream fileStream = File.Create(alternativeOutputPath);

            excelPackage.SaveAs(fileStream);
        }
    }

    /// <summary>
    /// Tries numbered prefixes until a free path is found: if "out.xlsx" and "1_out.xlsx" both
    /// exist, it returns "2_out.xlsx". A path that does not exist is returned unchanged.
    /// </summary>
    private string GetAlternativeOutputPath(string outputPath)
    {
        string? directoryName = Path.GetDirectoryName(outputPath);
        string? fileName = Path.GetFileName(outputPath);

        string newPath = outputPath;
        int index = 1;

        while (File.Exists(newPath))
        {
            newPath = Path.Join(directoryName, $"{index}_{fileName}");
            index++;
        }
        
        return newPath;
    }
}
