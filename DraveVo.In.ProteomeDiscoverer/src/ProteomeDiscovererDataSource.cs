/*
 * Checks and reads Proteome Discoverer results, which come as a .pdResult file with a
 * .pdResultView file of the same root name beside it. CheckIfCanImport confirms that both files
 * exist before reading. GetSampleItems then opens the pair through one ResultContext and yields
 * the samples that AnalysisReader finds. GetRootNameWithPath gives the shared path root that both
 * files are named from.
 */
using DraveVo.Core;
using DraveVo.Core.Model;
using DraveVo.Data;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Analysis;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.ORM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DraveVo.In.ProteomeDiscoverer
{
    public class ProteomeDiscovererDataSource : ProteomicsDataSource
    {
        public override string ResultFileFilter { get; } = $"Proteome Discoverer Result File (*.pdResult)|*.pdResult";

        public ProteomeDiscovererDataSource(string version)
        {
            Version = version;
            Name = "Proteome Discoverer";
        }
        /// <summary>
        /// Only the presence of a SubsetMap is checked; any other contents of the provider are
        /// ignored.
        /// </summary>
        public static bool TestIfHaveAllRequiredObjects(DataProvider additionalDataProvider)
        {
            if (!additionalDataProvider.Contains<SubsetMap>())
                return false;
            return true;
        }

        /// <summary>
        /// For example, "C:\data\run1.pdResult" gives "C:\data\run1", which is the file's folder
        /// joined with its name without the extension.
        /// </summary>
        public override string GetRootNameWithPath(string filename)
        {
            var dir = Path.GetDirectoryName(filename);
            var resultRoot = GetResultSpecificPartOfTheName(filename);
            return Path.Combine(dir, resultRoot);
        }

        private string GetResultSpecificPartOfTheName(string filename)
        { 
            return Path.GetFileNameWithoutExtension(filename);
        }
        /// <summary>
        /// This is an iterator, so the context opens only when enumeration starts and is disposed
        /// when enumeration ends or its enumerator is disposed. Cancellation is not possible
        /// because CancellationToken.None is passed.
        /// </summary>
        public override IEnumerable<IDisplayableSampleItem> GetSampleItems(string filename)
        {
            var filenameView = Path.ChangeExtension(filename, ".pdResultView");

            using (ResultContext context = new ResultContext(filename, filenameView, CancellationToken.None))
            {
                AnalysisReader reader = new AnalysisReader(context);
                // The typed foreach casts each sample, so an item of another type throws
                // InvalidCastException.
                foreach (PdDisplayableSampleItem sample in reader.Samples)
                    yield return sample;
            }
        }
        /// <summary>
        /// All problems are collected into messages instead of stopping at the first one, apart
        /// from the early return for an empty name.
        /// </summary>
        public override (bool, List<string>) CheckIfCanImport(string filename)
        {
            if (filename == null || string.IsNullOrWhiteSpace(filename))
                return (false, new List<string>() { "Empty filename" });

            bool canImport = true;
            List<string> messages = new List<string>();
           
            if (File.Exists(filename) == false)
            {
                canImport = false;
                messages.Add("Selected file does not exist " + filename);
            }

            var dir = Path.GetDirectoryName(filename);
            // A missing folder yields no files, so both required extensions are then reported
            // missing.
            var filesInFolder = Directory.Exists(dir) ? Directory.GetFiles(dir) : Array.Empty<string>();

            List<string> reqExt = new List<string> { ".pdResult", ".pdResultView" };
            foreach (var reqFileExtension in reqExt)
            {

                // Only the file with the selected file's root name passes. The match is
                // case-sensitive.
                if (!filesInFolder.Any(x => Path.GetFileName(x) == Path.GetFileNameWithoutExtension(filename) + reqFileExtension))
                {
                    canImport = false;
                    messages.Add("Cannot find a " + reqFileExtension + " file in " + dir);
                }

            }
            return (canImport, messages);
        }
    }
}
