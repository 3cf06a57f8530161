using System.Collections.Generic;
using System.IO;
using System.Threading;
using DraveVo.Core.Model;
using DraveVo.Core.Processing.Imputation;
using DraveVo.Core.Processing.Normalization;

namespace DraveVo.Core.Configuration
{
    /// <summary>
    /// Everything one processing run needs: the input and output files, the chosen data source,
    /// samples and ratios, and the output options that the layouts read.
    /// </summary>
    public class ProcessingConfiguration
    {
        public CancellationToken Token { get; set; }

        public ProteomicsDataSource PrimaryDataSource { get; set; }

        public string ProteomicsResultFileName { get; set; }

        /// <summary>
        /// The view file lies beside the result file, e.g. "run.pdResult" gives "run.pdResultView".
        /// </summary>
        public string ViewFileName => Path.ChangeExtension(ProteomicsResultFileName, ".pdResultView");

        public string OutputFileName { get; set; }

        public string LayoutFileName { get; set; }

        /// <summary>
        /// The R script that draws the quality control charts.
        /// </summary>
        public string QCFileName => Path.Combine("Resources", "qc.R");

        public IDisplayableSampleItem[] Samples { get; set; } = new IDisplayableSampleItem[0];

        public IDisplayableRatioItem<IDisplayableSampleGroupItem>[] TargetRatios { get; set; } = new IDisplayableRatioItem<IDisplayableSampleGroupItem>[0];

        public AdditionalProcessingConfig AdditionalProcessing { get; set; } = new AdditionalProcessingConfig();

        public bool UseImputation { get; set; }
        public bool CreateHyperlinks { get; set; }
        public bool ShowPeptideGroups { get; set; }
        public bool ShowPeptideIsoforms { get; set; }
        public bool ShowPSMs { get; set; }
        public bool ShowIons { get; set; }
        public bool ShowQC { get; set; }
        public bool ShowAnalysisSummary { get; set; }
        public bool PsmsOnly { get; set; }

        public double MinColorValue { get; set; }
        public double MidColorValue { get; set; }
        public double MaxColorValue { get; set; }
    }

    /// <summary>
    /// Options for the analysis done by the MsReport analysis server.
    /// </summary>
    public class AdditionalProcessingConfig
    {
        public IImputationStrategy ImputationStrategy { get; set; }
        public INormalizationStrategy NormalizationStrategy { get; set; }
        public bool DoLimma { get; set; }
        public double RawIntensityThreshold { get; set; }
        public string ServerUri { get; set; }
    }
}
