using DraveVo.Core.AminoAcids;
using DraveVo.Core.Constants;

namespace DraveVo.In.ProteomeDiscoverer.Constants;

/// <summary>
/// An entity type of a result file: the name its container gets and the identifier of its data
/// type in the file.
/// </summary>
public class EntityInfo
{
    private EntityInfo(string name, Guid guid)
    {
        Name = name;
        Guid = guid;
    }

    public string Name { get; }
    public Guid Guid { get; }

    public static EntityInfo Sample { get; } = new(ProteomicsEntityTypes.Sample.Name, Guid.Empty);
    public static EntityInfo Protein { get; } = new("Protein", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0001"));
    public static EntityInfo ProteinGroup { get; } = new("ProteinGroup", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0002"));
    public static EntityInfo Peptide { get; } = new("PeptideGroup", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0003"));
    public static EntityInfo PeptideIsoform { get; } = new("PeptideIsoform", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0004"));
    public static EntityInfo PeptideSpectrumMatch { get; } = new("PeptideSpectrumMatch", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0005"));
    public static EntityInfo Modification { get; } = new("Modification", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0006"));
    public static EntityInfo Feature { get; } = new("Feature", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0007"));
    public static EntityInfo QuanSpectrumInfo { get; } = new("QuanSpectrumInfo", new Guid("0f7ac2c1-3c4d-4a67-9d2a-1b0e5a1e0008"));
}

/// <summary>
/// Identifiers of the quantification columns the tasks look for.
/// </summary>
public static class ColumnGuids
{
    public static readonly Guid ApQuantArea = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000001");
    public static readonly Guid NormalisedArea = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000002");
    public static readonly Guid ImputedArea = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000003");
    public static readonly Guid FoldChanges = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000004");
    public static readonly Guid LogFoldChanges = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000005");
    public static readonly Guid ImputedFoldChanges = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000006");
    public static readonly Guid LogImputedFoldChanges = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000007");
    public static readonly Guid IdentifiedBy = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000008");
}

/// <summary>
/// Other names and identifiers by which columns are recognized.
/// </summary>
public static class Semantics
{
    public const string AreaPeakJuggler = "AreaPeakJuggler";
    public static readonly Guid ProcessedAreaGuid = new("5d1c0b8e-8f5e-4e1b-9c1a-2a7f3c000009");
}

/// <summary>
/// Workflow node categories.
/// </summary>
public static class NodeCategories
{
    public const string Identification = "Sequence Database Search";
}

/// <summary>
/// Names of the containers the tasks publish.
/// </summary>
public static class DataContainerNames
{
}

/// <summary>
/// How sure a modification site is, as the flag that marks it.
/// </summary>
public static class ModificationProbabilities
{
    public static AAFlag GetFlag(float probability) =>
        probability >= 75 ? AAFlag.ModifiedHigh : probability >= 50 ? AAFlag.ModifiedMedium : AAFlag.ModifiedLow;
}
