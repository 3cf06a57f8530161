/*
 * Chooses which protein columns carry abundance, area and fold-change values, registers them under
 * standard names, and fills a per-sample area info map for each protein. Initialize branches on
 * the provider's TMT flag: TMT data only gets an abundance map, while label-free data gets
 * processed, raw and info accessors. The fold-change lookups run in both cases. Process relies on
 * the fields that Initialize sets, so Initialize must run first, and for TMT data Process does
 * nothing.
 */
using System.Linq;
using DraveVo.Core.Configuration;
using DraveVo.Core.Constants;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Data.Accessors;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Constants;

namespace DraveVo.In.ProteomeDiscoverer.Processors;

public class ProteinAreaProcessor : ContainerProcessor<Protein>
{
    #region Fields

    private DataAccessor? areaAccessor;
    private DataAccessor? normalisedAreaAccessor;
    private DataAccessor? imputedAreaAccessor;
    private DataAccessor? identifiedByAccessor;
    private DataAccessor? areaPerSampleAccessor;
    private DataAccessor infoMapAccessor;
    private bool isTmt;

    #endregion

    #region Public methods

    public override void Initialize()
    {
        var configuration = Provider.GetData<ProcessingConfiguration>();
        // The provider entry must hold a bool, or the unboxing cast fails.
        isTmt = (bool)Provider[StandardNames.ProviderName_IsTmt];

        if (isTmt)
        {
            // With imputation enabled the imputed column is preferred, otherwise the normalised
            // one. If that column is absent, the first column tagged with the quan-abundance
            // semantics is used instead.
            var abundanceAccessor = configuration.UseImputation
                ? Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.ImputedArea)
                : Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.NormalisedArea);

            if (abundanceAccessor == null)
            {
                abundanceAccessor = Container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/QuanAbundances"));
            }

            if (abundanceAccessor != null)
            {
                Container.RegisterAccessorToName(StandardNames.Accessor_AbundanceMap, abundanceAccessor);
            }
        }
        else
        {
            areaAccessor = GetAreaAccessor();
            normalisedAreaAccessor = Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.NormalisedArea);
            // The imputed column is ignored unless imputation is enabled, so the fallback chain
            // below then starts at the normalised column.
            imputedAreaAccessor = configuration.UseImputation
                ? Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.ImputedArea)
                : null;

            identifiedByAccessor = Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.IdentifiedBy);
            // Per-sample values come from the first column present in the order imputed,
            // normalised, raw. For example, with imputation off and both normalised and raw
            // columns present, the normalised column is chosen.
            areaPerSampleAccessor = imputedAreaAccessor ?? normalisedAreaAccessor ?? areaAccessor;

            if (areaPerSampleAccessor != null)
            {
                    Container.RegisterAccessorToName(StandardNames.Accessor_AreaPerSampleProcessed, areaPerSampleAccessor);   
            }

            // When a normalised column exists, the chosen column is labelled as processed, and the
            // raw column is also registered under its own raw name. Without one, the chosen column
            // is either the imputed or the raw column and is labelled raw.
            if (normalisedAreaAccessor != null)
            {
                if (areaPerSampleAccessor != null)
                {
                    areaPerSampleAccessor.FriendlyName = FormattingParameters.ColumnNameProcessedArea;
                }       

                if (areaAccessor != null)
                {
                    areaAccessor.FriendlyName = FormattingParameters.ColumnNameRawArea;
                    Container.RegisterAccessorToName(StandardNames.Accessor_AreaPerSampleRaw, areaAccessor);   
                }
            }
            else
            {
                if (areaPerSampleAccessor != null)
                {
                    areaPerSampleAccessor.FriendlyName = FormattingParameters.ColumnNameRawArea;
                }
            }

            // Dynamic accessor that holds, for each protein, a map from sample key to AreaInfo;
            // Process fills it.
            infoMapAccessor = Container.CreateAndRegisterDynamicAccessorToName(StandardNames.Accessor_AreaInfo, typeof(Dictionary<string, AreaInfo>));   
        }

        // Each fold-change lookup tries the imputed column first, but only when imputation is on,
        // because the lambda is false otherwise. It then tries the standard GUID and finally the
        // semantics tag, and registers the first hit.
        var log2FoldChangeAccessor =
            Container.Accessors.FirstOrDefault(a => configuration.UseImputation && a.Guid == ColumnGuids.LogImputedFoldChanges) ??
            Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.LogFoldChanges) ??
            Container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/QuanGroupedAbundanceRatioLog2"));

        if (log2FoldChangeAccessor != null)
        {
            Container.RegisterAccessorToName(StandardNames.Accessor_LogFoldchangeMap, log2FoldChangeAccessor);
        }


        var foldChangeAccessor =
            Container.Accessors.FirstOrDefault(a => configuration.UseImputation && a.Guid == ColumnGuids.ImputedFoldChanges) ??
            Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.FoldChanges) ??
            Container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/QuanGroupedAbundanceRatio"));

        if (foldChangeAccessor != null)
        {
            Container.RegisterAccessorToName(StandardNames.Accessor_FoldchangeMap, foldChangeAccessor);
        }
    }

    /// <summary>
    /// Raw area column is found first by the area-distribution semantics, then by the ApQuant GUID,
    /// then by name.
    /// </summary>
    private DataAccessor? GetAreaAccessor()
    {
        return Container.Accessors.FirstOrDefault(v => v.Semantics.Contains("DataDistribution/Area")) ??
            Container.Accessors.FirstOrDefault(a => a.Guid == ColumnGuids.ApQuantArea) ??
               Container.Accessors.FirstOrDefault(v => v.Name == Semantics.AreaPeakJuggler);
    }

    public override void Process(Protein item)
    {
        if (isTmt)
        {
            return;
        }

        // If neither a raw nor a normalised column exists, no per-sample column was chosen and the
        // protein gets no info map. If either exists, the per-sample accessor set in Initialize is
        // non-null, which the null-forgiving use below relies on.
        if (normalisedAreaAccessor == null && areaAccessor == null)
        {
            return;
        }

        // Every sample key starts with a default AreaInfo (not imputed, detected by MS) before the
        // flags below are applied.
        var map = areaPerSampleAccessor!.Keys.ToDictionary(k => k, k => new AreaInfo());
        infoMapAccessor.SetValue(item, map);

        if (imputedAreaAccessor != null && areaAccessor != null)
        {
            var areaMap = areaAccessor.GetValue(item) as Dictionary<string, object>;

            foreach (var kvp in areaMap!)
            {
                // A sample is flagged as imputed when its raw area is a boxed double equal to 0.0.
                // For example, raw values {S1: 0.0, S2: 1520.0} mark only S1. Each raw key must
                // also be a per-sample key, or the indexer throws.
                map[kvp.Key].IsImputed = kvp.Value.Equals(0.0d);
            }
        }

        if (identifiedByAccessor != null && areaAccessor != null)
        {
            var typeMap = identifiedByAccessor.GetValue(item) as Dictionary<string, object>;

            foreach (var kvp in typeMap!)
            {
                // Each detection value is unboxed into a DetectionType; its key must already exist
                // in the map.
                map[kvp.Key].DetectedBy = (DetectionType)kvp.Value;
            }
        }
    }

    #endregion
}
