/*
 * Builds a displayable sequence for every peptide group in the container. It first maps
 * quantification columns, found by GUID or by semantics, onto standard accessor names, and
 * registers each name only when a matching column exists. It then numbers the peptides from 1 in
 * container order. Finally it turns each peptide's sequence and modification map into flagged
 * amino acids, cut into segments and stored through a newly created sequence accessor.
 * Cancellation is checked before the sequence pass and after each batch of 100 peptides; an early
 * return leaves the remaining peptides without sequence data.
 */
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

public class PdProcessPeptidesTask : DraveVoTask
{
    protected override async Task Process()
    {
        this.Log.Info("Processing peptides...");

        ProcessingConfiguration? configuration = this.DataProvider.GetData<ProcessingConfiguration>();

        DataContainer<PeptideGroup> container = this.DataProvider.GetContainer<PeptideGroup>();

        PeptideGroup[] peptides = container.Items.ToArray();

        Accessors.DataAccessor sequenceAccessor = container.CreateAccessor<AASegment[]>(Accessor_SequenceData);
        Dictionary<string, PdDisplayableSampleItem?> samples = this.DataProvider.GetContainer<PdDisplayableSampleItem>().Items.ToDictionary(s => s.Key);

        // Processed area..         AreaPerSampleProcessed
        Accessors.DataAccessor? processedAreaAccessor = container.Accessors.FirstOrDefault(v => v.Guid == Semantics.ProcessedAreaGuid);
        if (processedAreaAccessor != null)
        {
            container.RegisterAccessorToName(Accessor_AreaPerSampleProcessed, processedAreaAccessor);
        }

        // Abundances.      AbundanceMap
        Accessors.DataAccessor? abundanceMapAccessor = container.Accessors.FirstOrDefault(a => a.Guid == (configuration.UseImputation ? ColumnGuids.ImputedArea : ColumnGuids.NormalisedArea));
        // If no column carries the area GUID chosen by the imputation setting, the first column
        // whose semantics mention quantified abundances is used instead.
        abundanceMapAccessor ??= container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/QuanAbundances"));
        if (abundanceMapAccessor != null)
        {
            container.RegisterAccessorToName(Accessor_AbundanceMap, abundanceMapAccessor);
        }

        // Ratios..         RatioMap
        Accessors.DataAccessor? ratioMapAccessor = container.Accessors.FirstOrDefault(v => v.Guid == ColumnGuids.FoldChanges);
        if (ratioMapAccessor != null)
        {
            container.RegisterAccessorToName(Accessor_FoldchangeMap, ratioMapAccessor);
        }

        // Log Ratios..     LogRatioMap
        Accessors.DataAccessor? logRatioMapAccessor = container.Accessors.FirstOrDefault(v => v.Guid == ColumnGuids.LogFoldChanges);
        if (logRatioMapAccessor != null)
        {
            container.RegisterAccessorToName(Accessor_LogFoldchangeMap, logRatioMapAccessor);
        }

        for (int i = 0; i < peptides.Length; i++)
        {
            // Indices are 1-based and follow the container's current item order, which this task
            // does not change.
            peptides[i].Index = i + 1;
        }

        if (this.CancellationToken.IsCancellationRequested)
        {
            return;
        }

        int processed = 0;

        // A foreach over a parallel query runs its body on this thread, so the counter is not
        // shared between threads; every 100th peptide triggers a cancellation check.
        foreach (PeptideGroup peptide in peptides.AsParallel())
        {
            processed++;
            if (processed >= 100)
            {
                processed = 0;

                if (this.CancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }

            // Every residue starts with no flag; only positions listed in the modification map
            // receive one.
            AminoAcid[] aminoAcids = peptide.Sequence.Select(a => new AminoAcid(a, AAFlag.None)).ToArray();

            foreach (KeyValuePair<int, float> kvp in peptide.ModificationMap)
            {
                // Map keys are used as zero-based residue positions, so a key of 0 flags the first
                // residue; the flag comes from the float value through ModificationProbabilities.
                aminoAcids[kvp.Key].Flag = ModificationProbabilities.GetFlag(kvp.Value);
            }

            // The segments are materialized into an array and stored per peptide under the
            // sequence-data name.
            AASegment[] segments = aminoAcids.GetSegments().ToArray();

            sequenceAccessor.SetValue(peptide, segments);
        }
    }
}
