/*
 * Unit tests for the storage and helpers under the pipeline. They cover the keyed and typed
 * DataProvider and its containers, the accessors a container creates for named properties, marking
 * and splitting amino-acid sequences by flag, and the path and text formatting helpers. Each test
 * builds its own objects and shares no state.
 */
using DraveVo.Core.AminoAcids;
using DraveVo.Core.Utils;
using DraveVo.Data.Accessors;
using DraveVo.Data.Containers;
using DraveVo.Data.Entities;
using DraveVo.Data.Providers;
using DraveVo.Core.Model.Proteomics;
using Xunit;

namespace DraveVo.Tests;

public class FoundationTests
{
    [Fact]
    public void DataProviderFindsItemsByKeyAndTypeAndRejectsDuplicateKeys()
    {
        var provider = new DataProvider();
        provider.Add("first");
        provider.Add("other", "second");

        // The type-only lookup returns "first" even though "second" is also a string. A keyed
        // lookup finds "second", and adding under a key already in use throws ArgumentException.
        Assert.Equal("first", provider.GetData<string>());
        Assert.Equal("second", provider.GetData<string>("other"));
        Assert.True(provider.Contains("other"));
        Assert.True(provider.Contains<string>());
        Assert.False(provider.Contains<Protein>());
        Assert.Throws<ArgumentException>(() => provider.Add("other", "third"));
    }

    [Fact]
    public void ContainerIsCreatedOnceUnderItsKey()
    {
        var provider = new DataProvider();
        // The second call gets back the container the first call created, so both numbers land in
        // one container. That container can also be found by its item type alone.
        provider.GetExistingContainerOrCreateAndAddNew<int>("numbers").Items.Add(1);
        provider.GetExistingContainerOrCreateAndAddNew<int>("numbers").Items.Add(2);

        Assert.Equal(new[] { 1, 2 }, provider.GetContainer<int>().Items);
        // Enumerated as the untyped container the provider hands out, value types included.
        Assert.Equal(new object[] { 1, 2 }, (IEnumerable<object>)provider.GetContainer<int>());
    }

    [Fact]
    public void AutoCreatedAccessorsUseMembersFirstAndDynamicValuesOtherwise()
    {
        var container = new DataContainer<Protein>();
        var protein = new Protein();

        // "Accession" matches a Protein member, so it gets a MemberAccessor that writes the real
        // property. "Score" matches none, so it gets a DynamicAccessor, which reads as the default
        // 0.0 for double before any value is set.
        var accession = container.AutoCreateAndRegisterAccessor("Accession", typeof(string));
        Assert.IsType<MemberAccessor>(accession);
        accession.SetValue(protein, "P1");
        Assert.Equal("P1", protein.Accession);

        var score = container.AutoCreateAndRegisterAccessor("Score", typeof(double));
        Assert.IsType<DynamicAccessor>(score);
        Assert.Equal(0.0, score.GetValue(protein));
        score.SetValue(protein, 2.5);
        Assert.Equal(2.5, score.GetValue(protein));
        Assert.Same(score, container.GetRegisteredAccessorOrDefault("Score"));
        Assert.Null(container.GetRegisteredAccessorOrDefault("Missing"));

        // A second name points at the same accessor; a dynamic accessor refuses plain objects.
        Assert.Same(score, container.RegisterAccessorToName("Rank", score));
        Assert.Same(score, container.GetAccessor("Rank"));
        Assert.Throws<ArgumentException>(() => score.GetValue(new object()));
    }

    [Fact]
    public void MarkedSequenceSplitsIntoSegmentsOfEqualFlag()
    {
        var aminoAcids = "PEPTIDE".Select(c => new AminoAcid(c, AAFlag.None)).ToArray();
        // Each Mark call takes a flag, a start index and a length. The second call covers indices
        // 1 to 3, but index 2 keeps ModifiedHigh, so GetSegments starts a new segment at every
        // change of flag: P, E, P, T, IDE.
        aminoAcids.Mark(AAFlag.ModifiedHigh, 2, 1);
        aminoAcids.Mark(AAFlag.PrefixMatch, 1, 3);

        var segments = aminoAcids.GetSegments().Select(s => (s.Sequence, s.Flag)).ToArray();

        Assert.Equal(new[]
        {
            ("P", AAFlag.None), ("E", AAFlag.PrefixMatch), ("P", AAFlag.ModifiedHigh), ("T", AAFlag.PrefixMatch), ("IDE", AAFlag.None)
        }, segments);
        Assert.Equal(new[] { 0, 2 }, "LAIA".IndicesOf("IA"));
        Assert.Equal("PEPTLDE", "PEPTIDE".RemoveIsoleucine());
    }

    [Fact]
    public void FileNamesKeepFolderAndExtension()
    {
        var path = Path.Combine("d", "a.csv");

        // AppendSuffix inserts before the extension. Rename keeps the folder and the original
        // extension, so "b.txt" becomes "b.csv". FormatRFriendly uses forward slashes and closes
        // with a single quote.
        Assert.Equal(Path.Combine("d", "a_x.csv"), FileHelper.AppendSuffix(path, "_x"));
        Assert.Equal(Path.Combine("d", "b.csv"), FileHelper.Rename(path, "b.txt"));
        Assert.EndsWith("/d/a.csv'", FileHelper.FormatRFriendly(path));
    }

    [Fact]
    public void TimesAndListingsReadAsText()
    {
        // 75.5 seconds reads as 1 minute and 15.5 seconds. The listing joins the last item with
        // "and".
        Assert.Equal("1 min 15.5 s", TextHelper.Format(TimeSpan.FromSeconds(75.5)));
        Assert.Equal("a, b and c", TextHelper.GetListing(new[] { "a", "b", "c" }));
        Assert.Equal("Fixed", TextHelper.Capitalize("fixed"));
    }
}
