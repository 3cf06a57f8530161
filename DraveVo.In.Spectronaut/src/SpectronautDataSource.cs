/*
 * Imports a Spectronaut export through its condition setup (design) file. The design file name,
 * minus its fixed suffix, is the base from which the protein report's path is built in the same
 * folder. CheckIfCanImport confirms that both files are present there, and GetProteinFileName
 * hands the protein path to the reading task. GetDesign parses the tab-separated design into
 * entries, and GetSamplesAndGroups turns them into displayable samples, with each condition
 * forming one group. TryGetFastas lists FASTA files found beside the design file.
 */
using DraveVo.Core;
using DraveVo.Core.Analysis;
using DraveVo.Core.Model;
using DraveVo.In.Spectronaut.Tasks;

namespace DraveVo.In.Spectronaut;

public class SpectronautDataSource : ProteomicsDataSource
{
    /// <summary>
    /// Sets Name, which InitFilter reads to build the dialog filter.
    /// </summary>
    private SpectronautDataSource()
    {
        Name = "Spectronaut";
    }

    public SpectronautDataSource(string version) : this()
    {
        Version = version;
        // Field initializers have already run before this body, so designFileDefinition is set
        // when InitFilter reads it.
        ResultFileFilter = InitFilter();
    }

    public override string ResultFileFilter { get; }

    /// <summary>
    /// Builds a file dialog filter in the form description|pattern. With the default suffix it
    /// yields "Spectronaut design file (*_ConditionSetup.tsv)|*_ConditionSetup.tsv".
    /// </summary>
    private string InitFilter()
    {
        switch (designFileDefinition.SourceFileIndicatorType)
        {
            case SourceFileIndicatorType.Suffix :
                var suffix = designFileDefinition.SourceFileIndicatorContent;
                return $"{Name} design file (*{suffix})|*{suffix}";
            default :
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Kind and suffix are copied from Constants.Global when the instance is created, so later
    /// changes to those settings only affect data sources created afterwards.
    /// </summary>
    private readonly SourceFileDefinition designFileDefinition = new()
    {
        DisplayName              = "design file",
        SourceFileIndicatorType  = Constants.Global.SpectronautDesignFileStringPosition,
        SourceFileIndicatorContent = Constants.Global.SpectronautDesignFileString,
        FileNameRegex            = null
    };

    private readonly SourceFileDefinition proteinFileDefinition = new()
    {
        DisplayName              = "protein file",
        SourceFileIndicatorType  = Constants.Global.SpectronautProteinFileStringPosition,
        SourceFileIndicatorContent = Constants.Global.SpectronautProteinFileString,
        FileNameRegex            = null
    };

    /// <summary>
    /// This is an iterator: the design file is read only when the result is first enumerated, and
    /// the groups are discarded.
    /// </summary>
    public override IEnumerable<IDisplayableSampleItem> GetSampleItems(string designFile)
    {
        var (samples, _) = GetSamplesAndGroups(designFile);
        foreach (var item in samples)
            yield return item;
    }

    /// <summary>
    /// Collects every failing check instead of stopping at the first, so the caller receives all
    /// reasons. Only an empty name returns early.
    /// </summary>
    public override (bool, List<string> reasonsForIncompatibility) CheckIfCanImport(string filename)
    {
        if (filename == null || string.IsNullOrWhiteSpace(filename))
            return (false, new List<string> { "Empty filename" });

        var canImport   = true;
        var messages = new List<string>();

        if (!File.Exists(filename))
        {
            canImport = false;
            messages.Add("Selected file does not exist " + filename);
        }

        if (!designFileDefinition.IsFileNameValid(filename))
        {
            canImport = false;
            messages.Add("Selected filename " + filename +
                         " is not a valid Spectronaut design filename.");
        }
        else
        {
            // A name no longer than the suffix leaves no base. Otherwise, for example,
            // Exp1_ConditionSetup.tsv gives the base Exp1.
            var baseOfTheName = Path.GetFileName(filename).Length <= designFileDefinition.SourceFileIndicatorContent.Length ?
                    string.Empty :
                    GetResultSpecificPartOfTheName(filename,designFileDefinition);

            if (string.IsNullOrWhiteSpace(baseOfTheName))
            {
                canImport = false;
                messages.Add("Selected file " + filename +
                             " is not a valid Spectronaut design filename, because the base of the name is empty.");
            }
            else
            {
                var dir   = Path.GetDirectoryName(filename);
                // Every definition must have its file in the folder under the design file's
                // prefix, the name the reader opens.
                var files = Directory.Exists(dir) ? Directory.GetFiles(dir) : Array.Empty<string>();

                // The design definition is in this list too, so the design file itself must also
                // appear in the listing. Contains compares full paths ordinally, so a difference
                // in letter case counts as missing.
                var allDefs = new List<SourceFileDefinition> { designFileDefinition, proteinFileDefinition, };
                foreach (var def in allDefs)
                    if (!files.Contains(GetStandardizedFileName(filename, def)))
                    {
                        canImport = false;
                        messages.Add(
                            $"No valid file of type ({def.SourceFileIndicatorContent}) in {dir}");
                    }
            }
        }

        return (canImport, messages);
    }

    /// <summary>
    /// Returns the directory plus the base name; for example, data/Exp1_ConditionSetup.tsv gives
    /// data/Exp1. Throws ArgumentException if the name lacks the design suffix.
    /// </summary>
    public override string GetRootNameWithPath(string filename)
    {
        var dir = Path.GetDirectoryName(filename);

        var baseOfTheName = GetResultSpecificPartOfTheName(filename, designFileDefinition);

        return Path.Combine(dir, baseOfTheName);
    }

    /// <summary>
    /// Strips the definition's suffix from the bare file name. Without a definition the design one
    /// is used, so callers can pass only the file.
    /// </summary>
    internal string GetResultSpecificPartOfTheName(string filename, SourceFileDefinition? def = null)
    {
        def ??= designFileDefinition;
        var name = Path.GetFileName(filename);
        switch (def.SourceFileIndicatorType)
        {
            case SourceFileIndicatorType.Suffix :
                if (!name.EndsWith(def.SourceFileIndicatorContent))
                    throw new ArgumentException(
                        $"File ({name}) is not a valid type ({def.SourceFileIndicatorContent})");
                return name.Substring(0, name.Length - def.SourceFileIndicatorContent.Length);
            default :
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Columns are found by a case-insensitive substring match on the header row, with the first
    /// match winning, so column order in the file does not matter. Each following line becomes one
    /// entry.
    /// </summary>
    public SpectronautDesign GetDesign(string? fileToRead)
    {
        var design = new SpectronautDesign();

        var lines = File.ReadAllLines(fileToRead!);

        var headerline = lines[0];
        var headers    = headerline.Split(new string[] { "\t" }, StringSplitOptions.None).ToList();

        var filenameColumnIndex = headers.FindIndex(x =>
              x.ToUpper().Contains("FILE NAME"));
        var referenceIndex = headers.FindIndex(x =>
              x.ToUpper().Contains("IS REFERENCE"));
        var runColumnIndex  = headers.FindIndex(x => x.ToUpper().Contains("RUN LABEL"));
        var conditionColumn = headers.FindIndex(x => x.ToUpper().Contains("CONDITION"));
        var replicateColumn = headers.FindIndex(x => x.ToUpper().Contains("REPLICATE"));
        var orderColumn     = headers.FindIndex(x => x.ToUpper().Contains("#"));

        var content = lines.Skip(1);

        design.HeaderColumns = headers;

        var entries = new List<SpectronautConditionSetupEntry>();

        foreach (var line in content)
        {
            var fields = line.Split('\t');
            // The placeholder condition becomes empty, which later leaves that sample ungrouped
            // and auto-named.
            var condition =
                fields[conditionColumn] !=
                Constants.Global.SpectronautNotDefinedConditionString
                    ? fields[conditionColumn]
                    : string.Empty;

            // An unparsable order cell gives 0. The reference flag is set only when the cell
            // parses as a boolean true, such as True or true.
            var entry = new SpectronautConditionSetupEntry
            {
                OriginalIndex = int.TryParse(fields[orderColumn], out var order) ? order : 0,
                RunLabel = fields[runColumnIndex],
                MarkedAsReference =
                    bool.TryParse(fields[referenceIndex], out var isReference) && isReference,
                Replicate = fields[replicateColumn],
                Condition = condition,
                Filename  = fields[filenameColumnIndex]
            };

            entries.Add(entry);
        }

        design.Entries = entries;

        return design;
    }

    /// <summary>
    /// Samples are emitted in OriginalIndex order, and OrderBy is stable, so entries with equal
    /// indices keep their file order.
    /// </summary>
    public (
            List<IDisplayableSampleItem>? Items,
            List<IDisplayableSampleGroupItem>? Groups) 
        GetSamplesAndGroups(
            SpectronautDesign design)
    {
        List<IDisplayableSampleItem> displayableItems = new();
        List<IDisplayableSampleGroupItem> displayableGroups = new();
        foreach (var entry in design.Entries.OrderBy(x => x.OriginalIndex))
        {
            var name = string.IsNullOrEmpty(entry.Condition) ?
                    "AutoGeneratedSampleName_" + entry.Replicate :
                    entry.Condition + "_" + entry.Replicate;

            // The filename cell may list several files separated by semicolons, and each becomes
            // one entry in FileNames.
            var displayable = new GenericDisplayableSampleItem(
                    entry.RunLabel,
                    new ProteomicsSample
                    { 
                        Name = name,
                        FileNames = entry.Filename.Split(';').ToList(),
                    });

            if (entry.MarkedAsReference)
                displayable.InfoTags.Add(Core.Constants.ProteomicsSampleExtraFeatures.SuggestedAsReference);

            displayableItems.Add(displayable);
            // Conditions are merged by normalized name, ignoring case. The first entry's raw
            // condition becomes the group key, and sample and group are linked to each other both
            // ways.
            if (!string.IsNullOrWhiteSpace(entry.Condition))
            {
                var normGroupName = GetNormalizedName(entry.Condition);
                var existingGroup =
                    displayableGroups.SingleOrDefault(x =>
                            GetNormalizedName(x.Key).Equals(normGroupName, StringComparison.OrdinalIgnoreCase));
                if (existingGroup == null)
                {
                    existingGroup = new DisplayableSampleGroupItem(entry.Condition, null);
                    displayableGroups.Add(existingGroup);
                }

                existingGroup.Samples.Add(displayable);
                displayable.Groups.Add(existingGroup);
            }
        }

        return (displayableItems, displayableGroups);
    }

    public (
            List<IDisplayableSampleItem>? Items,
            List<IDisplayableSampleGroupItem>?
                Groups) GetSamplesAndGroups(
            string designFile)
    {
        var parsedInput = GetDesign(designFile);
        return GetSamplesAndGroups(parsedInput);
    }

    /// <summary>
    /// For data/Exp1_ConditionSetup.tsv this gives data/Exp1_Report_MPL_Protein_LFQ_Report
    /// (Pivot).tsv.
    /// </summary>
    public string GetProteinFileName(string designFile)
    {
        return GetStandardizedFileName(designFile, proteinFileDefinition);
    }

    /// <summary>
    /// Always strips the design suffix from designFile, whatever the target, then appends the
    /// target's suffix. Passing the design definition therefore returns the design path itself.
    /// </summary>
    private string GetStandardizedFileName(string designFile, SourceFileDefinition sourceFileDefinition)
    {
        var dir = Path.GetDirectoryName(designFile);

        var baseOfTheName = GetResultSpecificPartOfTheName(designFile, designFileDefinition);

        switch (sourceFileDefinition.SourceFileIndicatorType)
        {
            case SourceFileIndicatorType.Suffix :
                return Path.Combine(dir, baseOfTheName + sourceFileDefinition.SourceFileIndicatorContent);
            default :
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns full paths of .fasta or .fa files (ignoring case) found beside the design file, or
    /// an empty list when the folder does not exist.
    /// </summary>
    public List<string> TryGetFastas(string designFile)
    {
        var dir = Path.GetDirectoryName(designFile);
        if (!Directory.Exists(dir))
            return new List<string>();
        var files = Directory.GetFiles(dir);
        return files.Where(x => x.EndsWith(".fasta", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".fa", StringComparison.OrdinalIgnoreCase))
                    .ToList();
    }
}
