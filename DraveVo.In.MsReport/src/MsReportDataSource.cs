/*
 * Imports an MsReport experiment from a tab-separated design file and a protein file that share
 * one base name in the same folder. CheckIfCanImport checks the path, the extension, a non-empty
 * base name and that both files are present, collecting every failure it finds. GetDesign parses
 * the design rows, and GetSamplesAndGroups turns them into sample items that are linked both ways
 * to group items. Every caller derives the base name by cutting the design extension off the file
 * name, so the import check, GetRootNameWithPath and GetProteinFileName agree on which files
 * belong together.
 */
using DraveVo.Core;
using DraveVo.Core.Analysis;
using DraveVo.Core.Model;
using DraveVo.In.MsReport.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DraveVo.In.MsReport
{
    public class MsReportDataSource : ProteomicsDataSource
    {
        /// <summary>
        /// Builds a dialog filter in the "description|pattern" form, matching any file with the
        /// design extension.
        /// </summary>
        private static string InitializeFilter()
        {
            return $"MsReport design file (*{Global.DesignFileExtension})|*{Global.DesignFileExtension}";
        }

        /// <summary>
        /// Evaluated once per instance, when the object is constructed.
        /// </summary>
        public override string ResultFileFilter { get; } = InitializeFilter();
        public MsReportDataSource(string version)
        {
            Version = version;
            Name = "MsReport";
        }

        /// <summary>
        /// This is an iterator, so the design file is read only when enumeration starts. The groups
        /// are discarded here.
        /// </summary>
        public override IEnumerable<IDisplayableSampleItem> GetSampleItems(string designFile)
        {
            var (samples, _) = GetSamplesAndGroups(designFile);
            foreach (var item in samples)
            {
                yield return item;
            }
        }

        /// <summary>
        /// For a design file named run1 plus the design extension in folder data, this returns
        /// data\run1, the path without any extension.
        /// </summary>
        public override string GetRootNameWithPath(string filename)
        {
            var directoryName = Path.GetDirectoryName(filename);
            string rootName = GetResultSpecificPartOfTheName(filename);
            return Path.Combine(directoryName, rootName);
        }

        /// <summary>
        /// An empty or whitespace name returns at once. All later checks keep running so that every
        /// reason is reported together.
        /// </summary>
        public override (bool, List<string> reasonsForIncompatibility) CheckIfCanImport(string filename)
        {
            if (filename == null || string.IsNullOrWhiteSpace(filename))
            {
                return (false, new List<string>() { "Empty filename" });
            }

            var canOpen = true;
            var reasons = new List<string>();
            if (!File.Exists(filename))
            {
                canOpen = false;
                reasons.Add("Selected file does not exist " + filename);
            }

            // The extension test ignores case.
            if (!filename.EndsWith(FileExtensions.MsReportDesign, StringComparison.OrdinalIgnoreCase))
            {
                canOpen = false;
                reasons.Add($"Selected filename {filename} is not a valid msreport design filename, " +
                   $"does not end with {FileExtensions.MsReportDesign}.");
            }
            else
            {
                var fileName = Path.GetFileName(filename);
                // A name made only of the extension leaves no base name, so it is treated as
                // empty.
                var nameRoot = fileName.Length <= FileExtensions.MsReportDesign.Length
                  ? string.Empty
                  : GetResultSpecificPartOfTheName(filename);
                if (string.IsNullOrWhiteSpace(nameRoot))
                {
                    canOpen = false;
                    reasons.Add("Selected file " + filename + " is not a valid msreport design filename, because the base of the name is empty.");
                }
                else
                {
                    var reqExt = new List<string>() { FileExtensions.MsReportDesign, FileExtensions.MsReportProtein };
                    var directoryName = Path.GetDirectoryName(filename);
                    if (!Directory.Exists(directoryName))
                    {
                        canOpen = false;
                        reasons.Add("Selected folder does not exist " + directoryName);
                    }
                    else
                    {
                        // Only bare file names are compared, ignoring case, so each required file
                        // must be exactly the base name plus its extension.
                        var dirFiles = Directory.GetFiles(directoryName).Select(Path.GetFileName).ToList();
                        foreach (var reqFileExtension in reqExt)
                        {
                            if (!dirFiles.Any(x => x.Equals(nameRoot + reqFileExtension, StringComparison.OrdinalIgnoreCase)))
                            {
                                canOpen = false;
                                reasons.Add("Cannot find a " + reqFileExtension + " file in " + directoryName);
                            }
                        }
                    }
                }
            }

            return (canOpen, reasons);
        }

        public List<MsReportDesignDefinition> GetDesign(string fileToRead)
        {
            // The first line must be the header row. An empty file throws when index 0 is read.
            var fileContent = File.ReadAllLines(fileToRead);
            var headers = fileContent[0].Split(new string[] { "\t" }, StringSplitOptions.None).ToList();
            var lines = fileContent.Skip(1);
            var msReportDesignDefinitions = new List<MsReportDesignDefinition>();
            // Each column is found by a case-insensitive substring match on the header, and the
            // first match wins; "SampleName" matches SAMPLE. A missing column gives -1, and
            // indexing with it throws on the first data row.
            var sampleColumn = headers.FindIndex(x => x.ToUpper().Contains("SAMPLE"));
            var replicateColumn = headers.FindIndex(x => x.ToUpper().Contains("REPLICATE"));
            var experimentColumn = headers.FindIndex(x => x.ToUpper().Contains("EXPERIMENT"));
            var filenameColumn = headers.FindIndex(x => x.ToUpper().Contains("FILENAME"));
            foreach (var line in lines)
            {
                // A row with fewer tab-separated fields than a needed column index throws.
                var fields = line.Split('\t');
                var sampleName = fields[sampleColumn];
                var replicateName = fields[replicateColumn];
                var experiment = fields[experimentColumn];
                var filename = fields[filenameColumn];
                var msReportDesignDefinition = new MsReportDesignDefinition()
                {
                    SampleName = sampleName,
                    ReplicateName = replicateName,
                    SampleGroup = experiment,
                    Filename = filename
                };
                msReportDesignDefinitions.Add(msReportDesignDefinition);
            }

            return msReportDesignDefinitions;
        }

        /// <summary>
        /// Removes as many trailing characters as the extension is long, without checking that the
        /// name actually ends with it. A name shorter than the extension makes Substring throw.
        /// </summary>
        private string GetResultSpecificPartOfTheName(string filename, string fileExtension = null)
        {
            fileExtension ??= FileExtensions.MsReportDesign;
            var fileName = Path.GetFileName(filename);
            return fileName.Substring(0, fileName.Length - fileExtension.Length);
        }

        public string GetProteinFileName(string designFile)
        {
            var directoryName = Path.GetDirectoryName(designFile);
            string msreportSpecificFilename = GetResultSpecificPartOfTheName(designFile);
            return Path.Combine(directoryName, msreportSpecificFilename + FileExtensions.MsReportProtein);
        }

        /// <summary>
        /// Every row becomes a sample, even one with no group. Only rows with a non-blank
        /// experiment value are attached to a group.
        /// </summary>
        public (List<IDisplayableSampleItem> Samples, List<IDisplayableSampleGroupItem> Groups) GetSamplesAndGroups(string designFile)
        {
            var msReportDesignDefinitions = GetDesign(designFile);
            var samples = new List<IDisplayableSampleItem>();
            var groups = new List<IDisplayableSampleGroupItem>();
            foreach (var msReportDesignDefinition in msReportDesignDefinitions)
            {
                // The filename field can list several files separated by ';'; "a.raw;b.raw" gives
                // two entries.
                var sample = new ProteomicsSample() { Name = msReportDesignDefinition.SampleName, FileNames = msReportDesignDefinition.Filename.Split(';').ToList() };
                var item = new GenericDisplayableSampleItem(sample);
                samples.Add(item);
                var group = msReportDesignDefinition.SampleGroup;
                if (!string.IsNullOrWhiteSpace(group))
                {
                    string normGroupName = GetNormalizedName(group);
                    // Groups are matched by GetNormalizedName, ignoring case, so the first
                    // spelling seen becomes the group key. Because a group is added only when none
                    // matches, SingleOrDefault finds at most one.
                    var sampleGroupItem = groups.SingleOrDefault(x => GetNormalizedName(x.Key).Equals(normGroupName, StringComparison.OrdinalIgnoreCase));
                    if (sampleGroupItem is null)
                    {
                        sampleGroupItem = new DisplayableSampleGroupItem(group, null);
                        groups.Add(sampleGroupItem);
                    }
                    // The link is made in both directions, so the group lists the sample and the
                    // sample lists the group.
                    sampleGroupItem.Samples.Add(item);
                    item.Groups.Add(sampleGroupItem);
                }
            }
            return (samples, groups);
        }
    }

    /// <summary>
    /// The values are copied from Global when this type is initialised.
    /// </summary>
    public static class FileExtensions
    {
        public static string MsReportDesign = Global.DesignFileExtension;
        public static string MsReportProtein = Global.ProteinFileExtension;
    }

    public partial class MsReportDesignDefinition
    {
        public string SampleName { get; set; }
        public string ReplicateName { get; set; }
        /// <summary>
        /// Filled from the EXPERIMENT column and used as the group name.
        /// </summary>
        public string SampleGroup { get; set; }
        public string Filename { get; set; }
    }
}
