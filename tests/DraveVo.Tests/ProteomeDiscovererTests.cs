/*
 * Tests the Proteome Discoverer import path end to end against a freshly written result file.
 * NewResult writes a result into a new temporary folder, and ChosenSubsets reads the view file
 * beside it to map each data type's identifier to its stored subset detail. ReadAndProcess passes
 * that map and a configuration to the read task, then runs the protein, peptide and PSM tasks one
 * after another on one shared DataProvider. The facts check import validation, protein, peptide
 * and PSM linking, site probability marks and composite key equality.
 */
using DraveVo.Core.AminoAcids;
using DraveVo.Core.Configuration;
using DraveVo.Core.Constants;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Tasks;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer;
using DraveVo.In.ProteomeDiscoverer.Constants;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.ORM;
using DraveVo.In.ProteomeDiscoverer.ORM.Keys;
using DraveVo.In.ProteomeDiscoverer.Tasks;
using Xunit;

namespace DraveVo.Tests;

public class ProteomeDiscovererTests
{
    /// <summary>
    /// Each call makes its own temporary subdirectory, so tests never share files; the path of the
    /// written result is returned.
    /// </summary>
    internal static string NewResult() => PdResultFiles.Write(Directory.CreateTempSubdirectory("dravevo-pd").FullName);

    internal static SubsetMap ChosenSubsets(string result)
    {
        var subsetMap = new SubsetMap();
        // The view file is found by swapping the result's extension for .pdResultView, the same
        // pairing that CheckIfCanImport requires.
        using var context = new ResultContext(result, Path.ChangeExtension(result, ".pdResultView"));
        // Only subsets with a Detail count, each keyed by the identifier of the data type with the
        // same DataTypeID; Single throws unless exactly one type matches, and a later subset of
        // the same type overwrites an earlier one.
        foreach (var subset in context.DataTypeSubsets.Where(s => s.Detail != null))
            subsetMap[context.DataTypes.Single(t => t.DataTypeID == subset.DataTypeID).DataTypeIdentifier] = subset.Detail!;
        return subsetMap;
    }

    private static async Task<DataProvider> ReadAndProcess(string result)
    {
        var source = new ProteomeDiscovererDataSource("2.5");
        var configuration = new ProcessingConfiguration
        {
            PrimaryDataSource = source,
            ProteomicsResultFileName = result,
            Samples = source.GetSampleItems(result).ToArray(),
        };
        var provider = new DataProvider();
        // The configuration is added to the provider before any task runs, since the tasks are
        // given only the provider.
        provider.Add(configuration, null, "configuration");
        // Each task is awaited before the next starts, and all of them read and write the same
        // provider.
        foreach (DraveVoTask task in new DraveVoTask[] { new PdReadResultTask(ChosenSubsets(result)), new PdProcessProteinsTask(), new PdProcessPeptidesTask(), new PdProcessPSMsTask() })
            await task.Process(provider, CancellationToken.None);
        return provider;
    }

    [Fact]
    public async Task ResultIsCheckedAndItsChosenSubsetIsReadAndLinked()
    {
        var result = NewResult();
        var source = new ProteomeDiscovererDataSource("2.5");
        // Item1 is the pass flag and Item2 holds the reasons, as the deconstruction below shows.
        Assert.True(source.CheckIfCanImport(result).Item1);
        Assert.Equal(new[] { "Control", "Treated" }, source.GetSampleItems(result).Select(s => s.DisplayName));

        // A copy of the result alone in a new folder has no view file beside it.
        var lonely = Path.Combine(Directory.CreateTempSubdirectory("dravevo-pd").FullName, "x.pdResult");
        File.Copy(result, lonely);
        var (ok, reasons) = source.CheckIfCanImport(lonely);
        Assert.False(ok);
        Assert.Contains(reasons, r => r.StartsWith("Cannot find a .pdResultView file"));
        // Another run's view file is not this result's; a missing folder or a bare name fails too.
        File.Copy(Path.ChangeExtension(result, ".pdResultView"), Path.ChangeExtension(lonely, ".other.pdResultView"));
        Assert.False(source.CheckIfCanImport(lonely).Item1);
        Assert.False(source.CheckIfCanImport(Path.Combine(lonely, "missing", "x.pdResult")).Item1);
        Assert.False(source.CheckIfCanImport("x.pdResult").Item1);

        var provider = await ReadAndProcess(result);

        var proteins = provider.GetContainer<Protein>().Items;
        Assert.Equal(new[] { "P1", "P2" }, proteins.Select(p => p.Accession).OrderBy(a => a));
        var p1 = proteins.Single(p => p.Accession == "P1");
        Assert.Equal("First protein", p1.Description);
        // P2's description joins several texts with the separator "<|>".
        Assert.Equal("Second A<|>Second B<|>Alias", proteins.Single(p => p.Accession == "P2").Description);
        Assert.Equal(new[] { "human", "contaminants" }, ((DataContainer<string>)provider[StandardNames.Accessor_Marker]).Items);
        Assert.Equal("P2", p1.ProteinGroupAccessions);
        // HyperLinkMap holds a link per source name, here the one under "uniprot".
        Assert.Equal("https://uniprot.example/P1", p1.HyperLinkMap["uniprot"]);
        var peptide = Assert.Single(p1.Peptides);
        // PeptidePositions lists every start of the peptide within the protein, here two.
        Assert.Equal(new[] { 1, 11 }, p1.PeptidePositions[peptide]);
        Assert.Equal(2, peptide.PeptideSpectrumMatches.Count);
        // Every PSM of the peptide links back to the very same P1 object and to no other protein.
        Assert.All(peptide.PeptideSpectrumMatches, psm => Assert.Same(p1, Assert.Single(psm.Proteins)));

        // The PSM from c.raw has no sample and P3 is outside the chosen subset: both are gone.
        var psms = provider.GetContainer<PeptideSpectrumMatch>().Items;
        Assert.Equal(new[] { 31, 32, 33 }, psms.Select(p => p.PeptideID).OrderBy(i => i));
        Assert.Equal(new[] { "PEPTIDECK", "SAMPLERCK" }, provider.GetContainer<PeptideGroup>().Items.Select(p => p.Sequence).OrderBy(s => s));
        Assert.Equal("Treated", psms.Single(p => p.PeptideID == 33).Sample.DisplayName);
    }

    [Fact]
    public async Task BestSiteProbabilitiesMarkSitesExceptFixedModifications()
    {
        var provider = await ReadAndProcess(NewResult());

        var psms = provider.GetContainer<PeptideSpectrumMatch>();
        var psm = psms.Items.Single(p => p.PeptideID == 31);
        // The map runs from site position to probability; position 3 counts from zero, so in
        // PEPTIDECK it is the T (P0 E1 P2 T3).
        Assert.Equal(new[] { new KeyValuePair<int, float>(3, 99.2f) }, psm.ModificationMap);
        // The sequence accessor splits the peptide at marked sites, so the T at 3 becomes its own
        // segment between PEP and IDECK.
        var segments = (AASegment[])psms.GetAccessor("SequenceData").GetValue(psm);
        Assert.Equal(new[] { ("PEP", AAFlag.Unmodified), ("T", AAFlag.ModifiedHigh), ("IDECK", AAFlag.Unmodified) }, segments.Select(s => (s.Sequence, s.Flag)));

        // A peptide takes on its PSMs' sites; a low probability gives a low mark.
        var peptide = provider.GetContainer<PeptideGroup>().Items.Single(p => p.Sequence == "SAMPLERCK");
        Assert.Equal(new[] { new KeyValuePair<int, float>(0, 40f) }, peptide.ModificationMap);
        // A probability of 40 maps to ModifiedLow, unlike the 99.2 above, which gave ModifiedHigh.
        Assert.Equal(AAFlag.ModifiedLow, ModificationProbabilities.GetFlag(40));
    }

    [Fact]
    public void CompositeKeysMatchByValueAndOrder()
    {
        // An int and a long of equal value compare equal and hash alike, but swapping the values'
        // order gives a different key.
        Assert.Equal(new CompositeKey(new object[] { 1, 31L }), new CompositeKey(new object[] { 1L, 31 }));
        Assert.Equal(new CompositeKey(new object[] { 1, 31L }).GetHashCode(), new CompositeKey(new object[] { 1L, 31 }).GetHashCode());
        Assert.NotEqual(new CompositeKey(new object[] { 31, 1 }), new CompositeKey(new object[] { 1, 31 }));
    }
}
