/*
 * Adds derived values to every PSM in the provider: an amino acid segment array built from its
 * sequence and modification map, and a copy of its first area column. It also adds feature
 * confidence and overlap flags when features exist, and registers abundance and fold-change
 * columns for TMT data. All accessors are created or registered before the item loop, which then
 * writes into them. Items are numbered from 1, and cancellation is checked before the loop and
 * every 100 items.
 */
using System.Linq;
using DraveVo.Core.AminoAcids;
using DraveVo.Core.Configuration;
using DraveVo.Core.Constants;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Tasks;
using DraveVo.Core.Utils;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Constants;
using ColumnGuids = DraveVo.In.ProteomeDiscoverer.Constants.ColumnGuids;

namespace DraveVo.In.ProteomeDiscoverer.Tasks;

public class PdProcessPSMsTask : DraveVoTask
{
    #region Protected methods

    protected override async Task Process()
    {
        Log.Info("Processing PSMs...");
        var container = DataProvider.GetContainer<PeptideSpectrumMatch>();
        var sequenceDataAccessor = container.CreateAccessor<AASegment[]>(StandardNames.Accessor_SequenceData);
        // The first column whose name contains "Area" is used; if there is none, no PSM area is
        // copied.
        var areaAccessor = container.Accessors
            .FirstOrDefault(v => v.Name.Contains("Area"));
        DataAccessor? psmAreaAccessor = null;

        if (areaAccessor is not null)
        {
            // The copy keeps the source column's value type and display name.
            psmAreaAccessor = container.CreateAndRegisterDynamicAccessorToName(StandardNames.Accessor_PsmArea, areaAccessor.ReturnType);
            psmAreaAccessor.FriendlyName = areaAccessor.FriendlyName;
        }



        var featureContainer = DataProvider.GetContainer<Feature>();
        DataAccessor? confidenceAccessor = null;
        DataAccessor? overlapAccessor = null;

        // The feature accessors exist only when the provider has a feature container, and the loop
        // tests the same condition before using them.
        if (featureContainer is not null)
        {
            confidenceAccessor = container.CreateAccessor<string>(StandardNames.Accessor_ApQuantConfidence);
            overlapAccessor = container.CreateAccessor<bool>(StandardNames.Accessor_HasOverlaps);
        }


        //if tmt 
        var isTmt = (bool)DataProvider[StandardNames.ProviderName_IsTmt];

        if (isTmt)
        {
            // PSMs take the normalised column regardless of the imputation setting, falling back
            // to the quan-abundance semantics.
            var abundanceAccessor = container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.NormalisedArea) ??
                       container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/QuanAbundances"));

            if (abundanceAccessor != null)
            {
                container.RegisterAccessorToName(StandardNames.Accessor_AbundanceMap, abundanceAccessor);
            }

            var foldChangeAccessor = container.Accessors.FirstOrDefault(v => v.Guid == ColumnGuids.FoldChanges);

            if (foldChangeAccessor != null)
            {
                container.RegisterAccessorToName(StandardNames.Accessor_FoldchangeMap, foldChangeAccessor);
            }

            var log2FoldChangeAccessor = container.Accessors.FirstOrDefault(v => v.Guid == ColumnGuids.LogFoldChanges);

            if (log2FoldChangeAccessor != null)
            {
                container.RegisterAccessorToName(StandardNames.Accessor_LogFoldchangeMap, log2FoldChangeAccessor);
            }

        }

        // Indexes follow list order, so the first PSM gets 1.
        for (var i = 0; i < container.Items.Count; i++)
        {
            container.Items[i].Index = i + 1;
        }

        if (CancellationToken.IsCancellationRequested)
        {
            return;
        }

        var counter = 0;

        foreach (var psm in container.Items.AsParallel())
        {
            counter++;

            // The counter reaches 100 on the 100th, 200th and later items, so cancellation is
            // polled once per hundred items.
            if (counter >= 100)
            {
                counter = 0;

                if (CancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }


            var aminoAcids = psm.Sequence
                .Select(a => new AminoAcid(a, AAFlag.Unmodified))
                .ToArray();


            // Modification map keys are used as zero-based residue positions and must be less than
            // the sequence length.
            foreach (var modPosition in psm.ModificationMap)
            {
                aminoAcids[modPosition.Key].Flag =
                    ModificationProbabilities.GetFlag(modPosition.Value);
            }

            sequenceDataAccessor.SetValue(psm, aminoAcids.GetSegments().ToArray());

            if (psmAreaAccessor != null)
            {
                psmAreaAccessor.SetValue(psm, areaAccessor!.GetValue(psm)!);
            }

            // PSMs without a linked feature get no confidence or overlap value.
            if (featureContainer is not null && psm.Feature != null)
            {
                confidenceAccessor!.SetValue(psm, psm.Feature.Confidence);
                overlapAccessor!.SetValue(psm, psm.Feature.HasOverlaps);
            }
        }
    }

    #endregion
}
