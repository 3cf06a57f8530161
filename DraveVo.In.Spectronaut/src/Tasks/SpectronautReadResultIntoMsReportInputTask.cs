/*
 * Turns the Spectronaut import chosen in the processing configuration into an MsReportInputs and
 * registers it, together with a new MsReportDataSource, in the DataProvider for later tasks.
 * Process first resolves which SpectronautDataSource to use and stores it in DataSource.
 * GenerateMsReportInputs needs that source to derive the base name, protein file and FASTA list
 * from the design file.
 */
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using DraveVo.Core.Tasks;
using DraveVo.ExternalInterface.MsReportAnalysis.Model.Input;
using DraveVo.In.MsReport;
using DraveVo.Data.Providers;
using DraveVo.Core.Configuration;
using DraveVo.Core.Analysis;
using System;

namespace DraveVo.In.Spectronaut.Tasks;

public class SpectronautReadResultIntoMsReportInputTask : DraveVoTask
{
    protected override async Task Process()
    {
        Log.Debug("Spectronaut is processing");
        var processingConfiguration = DataProvider.GetData<ProcessingConfiguration>();

        // The configured primary source wins, a separately registered SpectronautDataSource is the
        // fallback, and having neither throws ArgumentException.
        var primarySource = processingConfiguration?.PrimaryDataSource as SpectronautDataSource;
        var dataSourceWithProcessedResult = DataProvider.GetData<SpectronautDataSource>();

        primarySource ??= dataSourceWithProcessedResult;

        if (primarySource == null)
        {
            Log.Error("Error parsing the data source object");
            throw new ArgumentException();
        }
        // This must be set before GenerateMsReportInputs, which calls it for every derived path.
        DataSource = primarySource;

        var inputForMsReport = GenerateMsReportInputs(processingConfiguration);

        Log.Info("Passing info to MsReport...");
        DataProvider.Add(inputForMsReport);
        DataProvider.Add(new MsReportDataSource(""));

        // Nothing is actually awaited; all the work above runs synchronously.
        await Task.CompletedTask;
    }

    private MsReportInputs GenerateMsReportInputs(ProcessingConfiguration config)
    {
        var inputForMsReport = new MsReportInputs();

        var sourceFile         = config.ProteomicsResultFileName;
        // For example, Exp1 for Exp1_ConditionSetup.tsv; this prefix starts every output file name
        // below.
        var baseFileNamePrefix = DataSource.GetResultSpecificPartOfTheName(sourceFile);

        var samples = config.Samples;
        var ratios  = config.TargetRatios;

        // Imputation is passed as null when it is disabled, whereas normalization is always taken
        // from the settings.
        var imputation = config.UseImputation ? config.AdditionalProcessing.ImputationStrategy : null;

        var normalization = config.AdditionalProcessing.NormalizationStrategy;

        var fastas = DataSource.TryGetFastas(sourceFile);

        var dir        = Path.GetDirectoryName(config.ProteomicsResultFileName);
        // Each run writes into a fresh folder beside the design file, named with the local time to
        // the second.
        var timestamp  = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
        var folderName = "msreport_analysis_" + timestamp;
        var combined   = Path.Combine(dir, folderName);

        inputForMsReport.Hack_SaveLocation = combined;

        // Each configured sample yields one name mapping entry and one group mapping entry, and
        // each target ratio yields one comparison group.
        inputForMsReport.Metadata.SampleNameMappingEntries = samples
                                                            .Select(x =>
                                                                     new MsReportSampleNameMappingEntry(x))
                                                            .ToList();

        inputForMsReport.Metadata.SampleGroupMappingEntries = samples
                                                             .Select(x =>
                                                                      new MsReportSampleGroupMappingEntry(x))
                                                             .ToList();

        inputForMsReport.Metadata.TargetComparisonGroups = ratios
                                                          .Select(x =>
                                                                   new MsReportComparisonGroup(x))
                                                          .ToList();

        inputForMsReport.Metadata.ContaminantAccessionPrefix = "cont_";

        inputForMsReport.Metadata.RawIntensityThreshold = config.AdditionalProcessing.RawIntensityThreshold;
        // The peptide and quantified-value minimums are fixed at 2 here and are not taken from the
        // configuration.
        inputForMsReport.Metadata.MinPeptideCount       = 2;
        inputForMsReport.Metadata.MinQuantifiedCount    = 2;

        inputForMsReport.Metadata.Imputation    = MsReportImputationDefinition.GenerateFrom(imputation);
        inputForMsReport.Metadata.Normalization = MsReportNormalizationDefinition.GenerateFrom(normalization);
        inputForMsReport.Metadata.DoLimma       = config.AdditionalProcessing.DoLimma;

        // Input paths are the design file and the protein report derived from it. Outputs are bare
        // file names made of the base prefix plus the MsReport extensions.
        inputForMsReport.InputFiles.Design         = sourceFile;
        inputForMsReport.InputFiles.Protein        = DataSource.GetProteinFileName(sourceFile);
        inputForMsReport.InputFiles.AccessionSources = fastas;

        inputForMsReport.OutputFiles.Design  = baseFileNamePrefix + MsReport.Constants.Global.DesignFileExtension;
        inputForMsReport.OutputFiles.Protein = baseFileNamePrefix + MsReport.Constants.Global.ProteinFileExtension;
        inputForMsReport.OutputFiles.Peptide = baseFileNamePrefix + MsReport.Constants.Global.PeptideFileExtension;
        inputForMsReport.OutputFiles.Ion     = baseFileNamePrefix + MsReport.Constants.Global.IonFileExtension;
        return inputForMsReport;
    }

    public SpectronautDataSource DataSource { get; set; }
}
