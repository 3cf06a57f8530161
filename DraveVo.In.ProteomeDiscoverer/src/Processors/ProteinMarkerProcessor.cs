/*
 * Records which sequence files (markers) each protein was found in as a name-to-bool map, and
 * publishes key containers for the markers and for three aspect columns. If per-file columns
 * exist, a new marker map accessor is created and Process fills it for each protein. Otherwise an
 * existing database-map column is registered under the marker name, and Process does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraveVo.Core.Constants;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;

namespace DraveVo.In.ProteomeDiscoverer.Processors;

public class ProteinMarkerProcessor : ContainerProcessor<Protein>
{
    #region Fields

    private DataAccessor[] markerAccessors;
    private DataAccessor? markerMapAccessor;

    #endregion

    #region Public methods

    public override void Initialize()
    {
        // Per-file columns are collected, leaving out the one named Contaminant.
        this.markerAccessors = Container.Accessors
            .Where(v => v.Semantics.Contains("ResultItemDataPurpose/SequenceContainedInSequenceFile") && v.Name != "Contaminant").ToArray();

        string[] keyValues;

        if (markerAccessors.Any())
        {
            markerMapAccessor = Container.CreateAccessor<Dictionary<string, bool>>(StandardNames.Accessor_MarkerMap);
            keyValues = this.markerAccessors.Select(a => a.FriendlyName).ToArray();
        }
        else
        {
            markerMapAccessor = Container.Accessors.FirstOrDefault(a => a.Semantics.Contains("ResultItemDataPurpose/ProteinFastaDatabaseMap"));
            // Without such a column, the marker container is created with no keys.
            keyValues = markerMapAccessor?.Keys?.ToArray() ?? [];

            if (markerMapAccessor != null)
            {
                Container.RegisterAccessorToName(StandardNames.Accessor_MarkerMap, markerMapAccessor);
            }
        }

        var container = new DataContainer<string>(StandardNames.Accessor_Marker, keyValues);
        Provider.AddContainer(container);

        RegisterKeyContainer("Aspects_Molecular Function");
        RegisterKeyContainer("Aspects_Biological Process");
        RegisterKeyContainer("Aspects_Cellular Component");
    }


    /// <summary>
    /// A container is added only when a column with these semantics exists and has at least one
    /// key.
    /// </summary>
    private void RegisterKeyContainer(string semantics)
    {
        var accessor = Container.Accessors.FirstOrDefault(v => v.Semantics.Contains(semantics));

        if (accessor != null && accessor.Keys.Any())
        {
            var container = new DataContainer<string>(accessor.Name, accessor.Keys);
            Provider.AddContainer(container);
        }
    }

    public override void Process(Protein item)
    {
        if (markerAccessors.Any())
        {
            // Each value goes through Convert.ToBoolean. Two columns sharing a friendly name would
            // make ToDictionary throw.
            var markerMap = markerAccessors.ToDictionary(a => a.FriendlyName, a => Convert.ToBoolean(a.GetValue(item)));
            markerMapAccessor!.SetValue(item, markerMap);
        }
    }

    #endregion
}
