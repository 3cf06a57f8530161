/*
 * Tests two plain classes used by the WPF program. FilterReader turns a subset's creation hint,
 * read from a freshly written view file, into a tree of named nodes, and rejects text that is cut
 * short or has a non-numeric count. The settings test points AppData at a temporary folder, saves
 * settings with Settings.SaveUserSettings, and checks that a new MainWindowViewModel loads them
 * back or falls back to defaults. AppData is restored in a finally block, so the redirect cannot
 * leak into other tests.
 */
using DraveVo.Core.Processing.Imputation;
using DraveVo.In.ProteomeDiscoverer.Constants;
using DraveVo.In.ProteomeDiscoverer.ORM;
using DraveVo.UI.Wpf;
using DraveVo.UI.Wpf.Filters;
using DraveVo.UI.Wpf.SettingsPersistence;
using Xunit;

namespace DraveVo.Tests;

/// <summary>
/// The program's plain classes, compiled into this project: the filter texts of a view file and the
/// persisted settings.
/// </summary>
public class WpfPlainClassTests
{
    [Fact]
    public void FilterTextOfTheViewFileIsReadIntoNodes()
    {
        var result = ProteomeDiscovererTests.NewResult();
        using var context = new ResultContext(result, Path.ChangeExtension(result, ".pdResultView"));
        // The protein data type is picked by the Guid that EntityInfo holds for proteins.
        var proteins = context.DataTypes.Single(t => t.DataTypeIdentifier == EntityInfo.Protein.Guid);
        // Single requires exactly one protein subset with a stored detail.
        var detail = context.DataTypeSubsets.Single(s => s.DataTypeID == proteins.DataTypeID && s.Detail != null).Detail!;

        var reader = new FilterReader(proteins);
        // Sequence.FromText splits the hint into tokens, and ReadNode builds the node tree from
        // them.
        var node = reader.ReadNode(Sequence.FromText(detail.CreationHint));

        // The display hint names the filter or a condition's property (a quoted token keeps its
        // space); the group's conditions read their own tokens.
        Assert.Equal("TargetProtein", reader.TypeName);
        Assert.Equal("Master proteins", node.Name);
        var group = Assert.Single(node.Nodes);
        Assert.Equal("AND", group.Name);
        // Each condition's Text reads as property, operator and value or values, in the order
        // given by the hint.
        Assert.Equal(new[] { "Accession not equal P3", "Master protein is true", "Coverage between 10 and 90" }, group.Nodes.Select(n => n.Text));
    }

    [Fact]
    public void FilterTextCutShortOrWithoutItsCountIsRejected()
    {
        // A new, empty DataType is used, since these cases only feed malformed text.
        var reader = new FilterReader(new In.ProteomeDiscoverer.ORM.Model.Result.DataType());

        // A word where a count is expected throws FormatException.
        Assert.Throws<FormatException>(() => reader.ReadNode(Sequence.FromText("NARY_AND many TRUE")));
        // Text that stops after the count throws InvalidOperationException once the reader runs
        // out of tokens.
        Assert.Throws<InvalidOperationException>(() => reader.ReadNode(Sequence.FromText("Filter TargetProtein 1")));
    }

    [Fact]
    public void SettingsAreSavedAndLoadedAndFallBackToDefaults()
    {
        // The old AppData value is kept so that the finally block can put it back.
        var appData = Environment.GetEnvironmentVariable("AppData");
        // A fresh temporary folder stands in for AppData, so the user settings path resolves
        // inside it.
        Environment.SetEnvironmentVariable("AppData", Directory.CreateTempSubdirectory("dravevo-settings").FullName);
        try
        {
            // No user file and no Resources/settings.json: the defaults.
            Assert.Equal(1d, new MainWindowViewModel().Settings.AdditionalProcessing.RawIntensityThreshold);

            var settings = new Settings();
            settings.IO.InputFilename = "run.pdResult";
            settings.Processing.SelectedDataSourceName = "Proteome Discoverer";
            settings.Logging.ClearLog = true;
            settings.AdditionalProcessing.RawIntensityThreshold = 5;
            settings.AdditionalProcessing.SelectedImputationStrategyContainer = new ImputationStrategyContainer { Name = "raw signal threshold", Strategy = new ImputeFromMinSignalThreshold(1) };
            // This writes the user file into the redirected folder, where the next view model will
            // find it.
            Settings.SaveUserSettings(settings);

            var loaded = new MainWindowViewModel().Settings;
            Assert.Equal("run.pdResult", loaded.IO.InputFilename);
            Assert.Equal("Proteome Discoverer", loaded.Processing.SelectedDataSourceName);
            Assert.True(loaded.Logging.ClearLog);
            Assert.Equal(5d, loaded.AdditionalProcessing.RawIntensityThreshold);
            // The chosen strategy comes back by its name.
            Assert.Equal("raw signal threshold", loaded.AdditionalProcessing.SelectedImputationStrategyContainer.Name);

            // A file holding JSON null loads as nothing.
            File.WriteAllText(Settings.GetUserSettingsPath(), "null");
            // A file holding only null yields a null settings value in the returned tuple rather
            // than an exception.
            Assert.Null(Settings.TryLoadPersistedSettings().settings);
            // With nothing loaded, the view model goes back to the default threshold of 1.
            Assert.Equal(1d, new MainWindowViewModel().Settings.AdditionalProcessing.RawIntensityThreshold);
        }
        finally
        {
            Environment.SetEnvironmentVariable("AppData", appData);
        }
    }
}
