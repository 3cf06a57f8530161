/*
 * Runs an R quality-control script over the proteomics result file and loads the plot images it
 * produces. Process builds sample-to-file pairs and passes them, with the PSM table name, to the
 * script's qcPlots function through an R engine. It then waits for R to exit, loads four PNGs from
 * suffixed temp paths and stores them as QCData for QualityControlCleanupTask. Cancellation is
 * checked between steps, and an early return stores nothing.
 */
using System.Drawing;
using DraveVo.Core.Configuration;
using DraveVo.Core.Utils;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.View;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.QualityControlImageProvider.Constants;
using DraveVo.QualityControlImageProvider.Model;
using DraveVo.Core.Tasks;


namespace DraveVo.QualityControlImageProvider.Tasks
{
    public class QualityControlTask : DraveVoTask
    {
        private readonly SubsetMap subsetMap;

        public QualityControlTask(SubsetMap subsetMap)
        {
            this.subsetMap = subsetMap;
        }

        protected override async Task Process()
        {
            var config = DataProvider.GetData<ProcessingConfiguration>();

            if (!config.ShowQC)
            {
                return;
            }

            var rScriptPath = FileHelper.FormatRFriendly(config.QCFileName);
            var resultPath = FileHelper.FormatRFriendly(config.ProteomicsResultFileName);
            // Only this base name is passed to R; the four image paths derived from it by suffix
            // are read back after R exits, so they must match what the script writes.
            var tempFile = FileHelper.CreateTempFilename(".png");
            var img1File = FileHelper.AppendSuffix(tempFile, "_1");
            var img2File = FileHelper.AppendSuffix(tempFile, "_2");
            var imgPcaFile = FileHelper.AppendSuffix(tempFile, "_pca");
            var imgCorrFile = FileHelper.AppendSuffix(tempFile, "_corr");

            this.subsetMap.TryGetValue(DraveVo.In.ProteomeDiscoverer.Constants.EntityInfo.PeptideSpectrumMatch.Guid, out DataTypeSubsetDetail psmSummary);
            var psmTableName = psmSummary!.TableName;
            // A missing or null flag counts as non-TMT; a stored value that is not a bool makes
            // the cast throw.
            var isTMT = (bool?)DataProvider[Core.Constants.StandardNames.ProviderName_IsTmt] ?? false;
            var cancellationToken = CancellationToken;

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Disposing the engine at the end of the block also covers the early returns inside
            // it.
            using (var engine = new DraveVo.REngine.Windows.REngine(cancellationToken))
            {
                if (!engine.IsValid)
                {
                    Log.Warn("R installation not found, skipping QC.");
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                engine.StartProcess();

                var samplesContainer = DataProvider.GetContainer<PdDisplayableSampleItem>();
                if (samplesContainer?.Items is null || !samplesContainer.Items.Any())
                {
                    Log.Warn("No samples");
                    return;
                }

                // Each entry becomes a named R element, e.g. sample S1 with the single file a.raw
                // gives 'S1'='a.raw'.
                var samples = samplesContainer.Items.Select(s => $"'{EscapeRString(s.DisplayName)}'={GetFileName(s, isTMT)}");
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                engine.SendRawCommand($"samples = c({string.Join(", ", samples)})");
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                engine.SendRawCommand($"source({rScriptPath})");
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                engine.SendRawCommand($"qcPlots({resultPath}, {FileHelper.FormatRFriendly(tempFile)}, '{EscapeRString(psmTableName)}', samples)");
                // q() ends the R session, which is what WaitForFinishOrCancel waits for.
                engine.SendRawCommand("q()");
                WaitForFinishOrCancel(engine);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Image.FromFile throws if a file is missing, so a script run that produced fewer than
            // four images fails here.
            QCData qcData = new QCData
            {
                Image1 = Image.FromFile(img1File),
                Image2 = Image.FromFile(img2File),
                ImagePca = Image.FromFile(imgPcaFile),
                ImageCorr = Image.FromFile(imgCorrFile),
                FilePaths = new List<string> { img1File, img2File, imgPcaFile, imgCorrFile }
            };

            DataProvider.Add(Global.QcDataProviderKey, qcData);
        }

        /// <summary>
        /// Blocks by calling WaitFinished(50) repeatedly until it returns true.
        /// </summary>
        private void WaitForFinishOrCancel(DraveVo.REngine.Windows.REngine engine)
        {
            do
            {
            } while (!engine.WaitFinished(50));
        }

        /// <summary>
        /// TMT samples map to their quoted channel name. Otherwise one file gives a single quoted
        /// string and several files give an R vector, e.g. a.raw and b.raw give c('a.raw',
        /// 'b.raw').
        /// </summary>
        private string GetFileName(PdDisplayableSampleItem sample, bool isTMT)
        {
            if (isTMT)
            {
                return $"'{EscapeRString(sample.ChannelName)}'";
            }

            var files = sample.FileNames.Select(f => $"'{EscapeRString(f)}'").ToArray();
            if (files.Length == 1)
            {
                return files.First();
            }

            return $"c({string.Join(", ", files)})";
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        /// are not doubled again; e.g. it's becomes it\'s. Null stays null.
        /// </summary>
        private static string EscapeRString(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
