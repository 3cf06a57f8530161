/*
 * Prepares proteins for display. It orders them by the first quantification column present, runs a
 * fixed set of container processors on each one, collects FASTA source links, renumbers the
 * proteins and computes per-sample sequence markings and coverage. Sorting rewrites the
 * container's items, and the 1-based Index assigned later follows that order. Source names
 * gathered from every protein's FASTA title lines are published as a string container before the
 * per-protein pass. In that pass each sample gets a fresh amino-acid array marked only from its
 * own peptide spectrum matches, so each coverage value belongs to one sample.
 */
using System.Text.RegularExpressions;
using DraveVo.Core.AminoAcids;
using DraveVo.Core.Configuration;
using DraveVo.Core.Constants;
using DraveVo.Core.Model;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Tasks;
using DraveVo.Core.Utils;
using DraveVo.Data.Containers;
using DraveVo.Data.Extensions;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Constants;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.Processors;
using Accessors = DraveVo.Data.Accessors;
using static DraveVo.Core.Constants.StandardNames;
using static DraveVo.In.ProteomeDiscoverer.Constants.DataContainerNames;

namespace DraveVo.In.ProteomeDiscoverer.Tasks;

public class PdProcessProteinsTask : DraveVoTask
{
    protected override async Task Process()
    {
        this.Log.Info("Processing proteins...");

        ProcessingConfiguration? processingConfiguration = this.DataProvider.GetData<ProcessingConfiguration>();

        ContainerProcessor<Protein>[]? processors = new ContainerProcessor<Protein>[]
        {
            new ProteinDescriptionProcessor(),
            new ProteinMarkerProcessor(),
            new ProteinAreaProcessor()
        };

        // Start.

        DataContainer<Protein> container = this.DataProvider.GetContainer<Protein>();

        Protein[] proteins = container.Items.ToArray();

        // Candidate sort columns are listed in priority order, and the first two switch GUIDs on
        // the imputation setting. The bool is the reversed flag; all candidates here are false, so
        // the sort below is descending.
        ColumnKey<Guid, bool>[] columns = new ColumnKey<Guid, bool>[]
        {
            new ColumnKey<Guid, bool>(new Guid(processingConfiguration.UseImputation ? "17CF0537-5DF3-4188-8CF0-AF18F078DF7F" : "EE63900F-D836-40F3-8822-B3F4EF61F667"), false),
            new ColumnKey<Guid, bool>(new Guid(processingConfiguration.UseImputation ? "F3FAD74B-168D-4DC8-AB68-79A5E43DA770" : "8A751779-72AC-4904-928E-BB8C4749361B"), false),
            new ColumnKey<Guid, bool>(new Guid("31AED192-47F0-4DD5-BF6E-1D770A8220CB"), false),
            new ColumnKey<Guid, bool>(new Guid("f2f4b191-0e19-410a-ba44-77c17e9961fa"), false)
        };

        SortedColumn<Accessors.DataAccessor, bool>[]? accessorWithSorting = columns
        .Select(c => new SortedColumn<Accessors.DataAccessor, bool>(container.Accessors.FirstOrDefault(v => v.Guid == c.Guid), c.reversed)).ToArray();

        // The first candidate that exists in the container wins; if none exists the proteins keep
        // their original order.
        SortedColumn<Accessors.DataAccessor, bool>? sortingColumn = accessorWithSorting.FirstOrDefault(a => a.Accessor != null);

        if (sortingColumn != null)
        {
            // Values that are not doubles sort last. With descending order they get
            // double.MinValue, and with reversed ascending order double.MaxValue. For example,
            // values 3.0, missing and 7.0 sort descending as 7.0, 3.0, missing.
            double MinMaxValue(Protein p)
            {
                if (sortingColumn!.Accessor!.GetValue(p) is double value)
                {
                    return value;
                }

                return sortingColumn!.reversed
                    ? double.MaxValue
                    : double.MinValue;
            }

            proteins = sortingColumn.reversed
                ? proteins.OrderBy(MinMaxValue).ToArray()
                : proteins.OrderByDescending(MinMaxValue).ToArray();

            // The container is refilled from the sorted array so that its item order matches the
            // indices assigned later.
            container.Items.Clear();

            container.Items.AddRange(proteins);
        }

        foreach (ContainerProcessor<Protein>? processor in processors)
        {
            // Each processor is initialized once with the provider and the already sorted
            // container before any Process call; disabled processors are initialized too but
            // skipped in the per-protein loop.
            processor.Initialize(this.DataProvider, container);
        }

        Accessors.DataAccessor sequenceAccessor = container.CreateAccessor<Dictionary<IDisplayableSampleItem, AASegment[]>>(Accessor_SequencePerSample);
        Accessors.DataAccessor coverageAccessor = container.CreateAccessor<Dictionary<IDisplayableSampleItem, double>>(Accessor_CoveragePerSample);

        // GetRatio map..         RatioMap
        Accessors.DataAccessor? ratioMapAccessor = container.Accessors.FirstOrDefault(v => v.Guid == (processingConfiguration.UseImputation ? ColumnGuids.ImputedFoldChanges : ColumnGuids.FoldChanges));
        if (ratioMapAccessor != null)
        {
            container.RegisterAccessorToName(Accessor_RatioMap, ratioMapAccessor);
        }

        // Scan for FASTA file containing sources and extract external links.
        Regex hyperLinkMatcher = new(@"source=""(?<src>[^"",]*)(?:,(?<href>[^""]+))?""");

        // The set keeps each distinct source name once across all proteins.
        HashSet<string> sources = new();

        if (this.CancellationToken.IsCancellationRequested)
        {
            return;
        }

        foreach (Protein protein in proteins)
        {
            // The pattern reads source="..." and captures the name up to the first comma or quote,
            // plus an optional link after a comma. For source="DB,ref", src is DB and href is ref;
            // for source="DB", href is empty.
            foreach (Match match in hyperLinkMatcher.Matches(protein.FastaTitleLines))
            {
                if (match.Success)
                {
                    string source = match.Groups["src"].Value;
                    string link = match.Groups["href"].Value;

                    sources.Add(source);

                    // A later match for the same source overwrites the earlier link, and a match
                    // without a link stores an empty string.
                    protein.HyperLinkMap[source] = link;
                }
            }
        }

        // Publish..
        DataContainer<string> fastaSources = new(Container_FastaSource, sources);
        // The sources are published before the per-protein pass, so they are available even if
        // cancellation stops that pass.
        this.DataProvider.Add(Container_FastaSource, fastaSources);

        if (this.CancellationToken.IsCancellationRequested)
        {
            return;
        }

        // Update index.
        for (int i = 0; i < proteins.Length; i++)
        {
            proteins[i].Index = i + 1;
        }

        // Samples are read from the container registered under the sample entity type name, and
        // every protein is marked once for each of them.
        PdDisplayableSampleItem[] samples = (this.DataProvider[ProteomicsEntityTypes.Sample.Name] as DataContainer<PdDisplayableSampleItem>)!.Items.ToArray();

        int processed = 0;

        foreach (Protein protein in proteins.AsParallel())
        {
            processed++;
            if (processed >= 100)
            {
                if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                processed = 0;
            }

            foreach (ContainerProcessor<Protein>? processor in processors.Where(p => p.IsEnabled).AsParallel())
            {
                processor.Process(protein);
            }

            Dictionary<IDisplayableSampleItem, AASegment[]> sequenceMap = new();
            // The maps are attached before they are filled, so the accessor values are the very
            // dictionaries populated below.
            sequenceAccessor.SetValue(protein, sequenceMap);

            Dictionary<IDisplayableSampleItem, double> coveragesMap = new();
            coverageAccessor.SetValue(protein, coveragesMap);

            // Protein and peptide sequences both pass through RemoveIsoleucine. Positions found in
            // the transformed protein string are then applied to the residue array built from the
            // untransformed sequence.
            string woIlsSequence = protein.Sequence.RemoveIsoleucine();

            foreach (PdDisplayableSampleItem sample in samples)
            {
                // Each sample gets its own unflagged array, so markings from one sample never
                // carry over into another.
                var aminoAcids = protein.Sequence.Select(c => new AminoAcid(c, AAFlag.None)).ToArray();

                protein.PeptideSpectrumMatchesPerSample.TryGetValue(sample, out HashSet<PeptideSpectrumMatch>? matchesForSample);

                foreach (PeptideSpectrumMatch match in matchesForSample ?? Enumerable.Empty<PeptideSpectrumMatch>())
                {
                    string woIlsPrefix = match.Sequence.RemoveIsoleucine();

                    int prefixStart;

                    int searchSinceIndex = 0;
                    // Every non-overlapping occurrence is found case-insensitively: after a hit at
                    // position p the search resumes at p plus the transformed peptide length. For
                    // example, AB in ABAB hits at 0 and then at 2.
                    while ((prefixStart = woIlsSequence.IndexOf(woIlsPrefix, searchSinceIndex, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // The marked span uses the untransformed peptide length and starts at the
                        // position found in the transformed protein string.
                        aminoAcids.Mark(AAFlag.PrefixMatch, prefixStart, match.Sequence.Length);

                        foreach (KeyValuePair<int, float> kvp in match.ModificationMap)
                        {
                            int aaIndex = prefixStart + kvp.Key;
                            AAFlag flag = ModificationProbabilities.GetFlag(kvp.Value);
                            // A flag only replaces a lower value, so each residue keeps the
                            // highest flag from any match covering it.
                            if (aminoAcids[aaIndex].Flag < flag)
                            {
                                aminoAcids[aaIndex].Flag = flag;
                            }
                        }

                        searchSinceIndex = prefixStart + woIlsPrefix.Length;
                    }
                }

                sequenceMap.Add(sample, aminoAcids.GetSegments().ToArray());

                // Coverage is the fraction of residues with any flag; for example, 30 flagged out
                // of 120 gives 0.25. An empty sequence gives 0/0, which is NaN in float division.
                float coverage = (float)aminoAcids.Count(s => s.Flag != AAFlag.None) / aminoAcids.Length;
                coveragesMap.Add(sample, coverage);
            }
        }
    }
}
