/*
 * Main application window that turns the settings, controls and a chosen result file into one
 * processing run. Log events from a callback appender go to the log panel, and the layout selector
 * and parameter editor report their changes into the view model's settings. Assigning an input
 * file checks that the selected data source can import it, then refills the sample and filter
 * panels. The export button moves the window between the Idle, Running and Cancelling states. A
 * run builds a ProcessingConfiguration, executes the pipeline on a pool thread, can open the
 * output file and then returns to Idle. Settings are saved on each button click and when the
 * window closes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using log4net;
using DraveVo.Core.Configuration;
using DraveVo.Core.Logging;
using DraveVo.Core.Model;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.Processor;
using DraveVo.UI.Wpf.Controls;
using DraveVo.UI.Wpf.SettingsPersistence;
using DraveVo.Utils;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace DraveVo.UI.Wpf
{
    internal partial class MainWindow : Window
    {
        private readonly ILog log = LogManager.GetLogger(typeof(MainWindow));
        /// <summary>
        /// Created only when the state switches to Running. The switch to Cancelling cancels it,
        /// disposes it and sets it back to null.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private readonly MainWindowViewModel vm;
        private bool initialized = false;

        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();

            vm = viewModel;
            DataContext = vm;

            // Uses the first CallbackAppender on the root logger. If none is configured, the log
            // panel receives no events.
            var callbackAppender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders
                .OfType<CallbackAppender>()
                .FirstOrDefault();

            if (callbackAppender != null)
                callbackAppender.IncomingLogEvent += logPanel.AddLoggingEvent;

            // Handlers are attached before the controls are initialized from the settings, so any
            // change event raised during initialization is also written back.
            layoutSelector.SelectedDataSourceChanged += OnSelectedDataSourceChanged;
            layoutSelector.SelectedLayoutChanged += OnSelectedLayoutDefinitionChanged;
            parameterEditor.InputFileAssigned += OnInputFileAssigned;

            additionalProcessingEditor.Settings = vm.Settings.AdditionalProcessing;
            parameterEditor.InitializeFrom(vm.Settings);
            layoutSelector.InitializeFrom(vm.Settings);
            logPanel.InitializeFrom(vm.Settings);

            // Starting in Idle enables the export button and the input panels.
            SwitchToState(ProcessingState.Idle);

            initialized = true;
        }

        /// <summary>
        /// Creates its own view model with default settings.
        /// </summary>
        public MainWindow() : this(new MainWindowViewModel()) { }


        private void OnSelectedLayoutDefinitionChanged(object sender, EventArgs e)
        {
            vm.Settings.Processing.SelectedLayoutDefinitionPath = layoutSelector.SelectedLayoutDefinition?.Path;
        }

        private void OnSelectedDataSourceChanged(object sender, EventArgs e)
        {
            // A null data source clears both the stored name and the editor's result file filter.
            vm.Settings.Processing.SelectedDataSourceName = layoutSelector.DataSource?.Name;
            parameterEditor.ResultFileFilter = layoutSelector.DataSource?.ResultFileFilter;
        }

        private void OnInputFileAssigned(string filename)
        {
            LoadFromFile(filename);
        }

        /// <summary>
        /// Returns false when no data source is selected or when the import check fails, and the
        /// failure reasons are logged. On success it replaces the sample list and the filters.
        /// OnInputFileAssigned ignores the result.
        /// </summary>
        private bool LoadFromFile(string filename)
        {
            var proteomicsDataSource = layoutSelector.DataSource;
            if (proteomicsDataSource == null)
                return false;

            var (ok, errors) = proteomicsDataSource.CheckIfCanImport(filename);

            if (!ok)
            {
                log.Error("Cannot import selected file. Reasons:\n" + string.Join("\n", errors));
                return false;
            }

            log.Debug($"Seems we can use {proteomicsDataSource.Name} to import this file! ({filename})");

            var sampleItems = proteomicsDataSource.GetSampleItems(filename).ToList();
            samplePanel.ReinitializeWith(sampleItems);
            filterPanel.ReinitializeWith(filename);
            return true;
        }

        /// <summary>
        /// The settings that each state applies to the controls are listed here in one place.
        /// Entering Running creates the token source that StartProcess reads.
        /// </summary>
        private void SwitchToState(ProcessingState processingState)
        {
            vm.ProcessingState = processingState;

            switch (vm.ProcessingState)
            {
                case ProcessingState.Cancelling:
                    buttonExport.Content = "Cancelling";
                    buttonExport.IsEnabled = false;
                    parameterEditor.IsEnabled = true;
                    samplePanel.IsEnabled = true;
                    filterPanel.IsEnabled = true;
                    // Cancel is called before Dispose, so a run that is still active sees the
                    // request through the token it has already taken.
                    cancellationTokenSource?.Cancel();
                    cancellationTokenSource?.Dispose();
                    cancellationTokenSource = null;
                    break;
                case ProcessingState.Idle:
                    buttonExport.Content = "Export";
                    buttonExport.IsEnabled = true;
                    parameterEditor.IsEnabled = true;
                    samplePanel.IsEnabled = true;
                    filterPanel.IsEnabled = true;
                    break;
                case ProcessingState.Running:
                    buttonExport.Content = "Cancel";
                    buttonExport.IsEnabled = true;
                    parameterEditor.IsEnabled = false;
                    samplePanel.IsEnabled = false;
                    filterPanel.IsEnabled = false;
                    cancellationTokenSource = new CancellationTokenSource();
                    break;
                default:
                    // Any ProcessingState value not handled above throws.
                    throw new NotImplementedException();
            }
        }


        // ReSharper disable once AsyncVoidMethod
        private async void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            await OnRunClick();
        }

        private async Task OnRunClick()
        {
            // Settings are saved on every click, whatever the current state.
            TrySaveUserSettings();

            switch (vm.ProcessingState)
            {
                // Cancelling lasts only within this call, and the window returns to Idle at once.
                // The pipeline keeps running until it notices the token.
                case ProcessingState.Running:
                    SwitchToState(ProcessingState.Cancelling);
                    log.Warn("Processing aborted by user.");
                    SwitchToState(ProcessingState.Idle);
                    break;
                case ProcessingState.Idle:
                    // If the user declines to overwrite, the state stays Idle and nothing runs.
                    if (!CheckOverwrite())
                        return;


                    SwitchToState(ProcessingState.Running);
                    await StartProcess();
                    break;
                case ProcessingState.Cancelling:
                    break;
            }
        }

        private bool CheckOverwrite()
        {
            // The prompt appears only when the output file already exists. Answering No stops the
            // export.
            if (File.Exists(vm.Settings.IO.OutputFilename))
            {
                var answer = MessageBox.Show("Output file already exists.\nShould it be overwritten?", "Warning",
                    MessageBoxButton.YesNo);

                if (answer == MessageBoxResult.No)
                    return false;
            }

            return true;
        }

        private async Task StartProcess()
        {
            // Guards against being called when the state is not Running.
            if (vm.ProcessingState != ProcessingState.Running)
                return;

            logPanel.TryClear();

            // The token is taken now because a later cancel sets cancellationTokenSource to null.
            var token = cancellationTokenSource.Token;

            var samples = samplePanel.GetFinalSamples();
            var ratios = samplePanel.GetFinalRatios();

            var settings = vm.Settings;

            // The imputation Strategy can be null when the "no imputation" entry is selected.
            var additionalProcessing = new AdditionalProcessingConfig()
            {
                ImputationStrategy = settings.AdditionalProcessing.SelectedImputationStrategyContainer.Strategy,
                NormalizationStrategy = settings.AdditionalProcessing.SelectedNormalizationStrategyContainer.Strategy,
                DoLimma = settings.AdditionalProcessing.DoLimma,
                RawIntensityThreshold = settings.AdditionalProcessing.RawIntensityThreshold,
                ServerUri = settings.AdditionalProcessing.ServerUri,
            };

            // Null color texts count as 0. Any other text must parse as a double under the current
            // culture. The layout path is relative to a "Resources" folder.
            var processingConfiguration = new ProcessingConfiguration
            {
                Token = token,

                UseImputation = settings.Processing.Impute,
                CreateHyperlinks = settings.Processing.CreateHyperlinks,
                ShowPeptideGroups = settings.Processing.ShowPeptideGroups,
                ShowPeptideIsoforms = settings.Processing.ShowPeptideIsoforms,
                ShowPSMs = settings.Processing.ShowPSMs,
                ShowIons = settings.Processing.ShowIons,
                ShowQC = settings.Processing.CreateQC,
                ShowAnalysisSummary = settings.Processing.CreateAnalysisSummary,
                PsmsOnly = settings.Processing.PsmsOnly,
                MinColorValue = double.Parse(settings.Processing.MinColorValueAsText ?? "0"),
                MidColorValue = double.Parse(settings.Processing.MidColorValueAsText ?? "0"),
                MaxColorValue = double.Parse(settings.Processing.MaxColorValueAsText ?? "0"),


                ProteomicsResultFileName = settings.IO.InputFilename,
                OutputFileName = settings.IO.OutputFilename,
                LayoutFileName = Path.Combine("Resources", layoutSelector.LayoutFilename),
                PrimaryDataSource = layoutSelector.DataSource,
                Samples = samples,
                TargetRatios = ratios,
                AdditionalProcessing = additionalProcessing
            };

            var dataProvider = new DataProvider();

            // A subset map from the filter panel is added only for Proteome Discoverer sources.
            if (layoutSelector.DataSource is ProteomeDiscovererDataSource)
            {
                var subsetMap = filterPanel.GetSubsetMap();
                dataProvider.Add(subsetMap);
            }

            var pipeline = ProcessorFactory.CreateProcessPipeline(processingConfiguration, dataProvider);

            var succeeded = false;

            try
            {
                // The pipeline runs on a pool thread so the window stays responsive. succeeded stays
                // false if Execute throws.
                await Task.Run(async () => succeeded = await pipeline.Execute());

                // After a cancel, this returns before opening the file or switching state, because
                // OnRunClick has already set the state to Idle.
                if (token.IsCancellationRequested)
                    return;
            }
            catch (Exception e)
            {
                // After an exception succeeded is still false, so the code skips opening the file
                // and goes straight back to Idle.
                log.Error(e);
                log.Warn(
                    "There were errors during execution, it's not guaranteed the program works normally afterwards. " +
                    "If you are not sure about the reason and want to be 100% safe, restart the program.");
            }

            if (succeeded)
            {
                try
                {
                    // The file is opened on the UI thread through the dispatcher.
                    Task.Run(() =>
                    {
                        Dispatcher.Invoke(() =>
                        {
                            if (settings.IO.OpenAfterProcessing)
                            {
                                log.Info("Opening result file...");

                                // With UseShellExecute, the operating system opens the output with
                                // the program registered for its file type.
                                var processStartInfo = new System.Diagnostics.ProcessStartInfo(processingConfiguration.OutputFileName, "")
                                {
                                    UseShellExecute = true,
                                };

                                var process = new System.Diagnostics.Process { StartInfo = processStartInfo, };

                                process.Start();
                            }
                        });
                    }
                    ).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    log.Error($"Error while opening file: {e}");
                }
            }

            // The state is switched back on the dispatcher, because the code may resume here off
            // the UI thread.
            await Dispatcher.InvokeAsync(() => SwitchToState(ProcessingState.Idle));
        }

        /// <summary>
        /// Saves the settings when the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            TrySaveUserSettings();
        }

        /// <summary>
        /// A failure to save is logged only at Debug level and is not shown to the user.
        /// </summary>
        private void TrySaveUserSettings()
        {
            try
            {
                Settings.SaveUserSettings(vm.Settings);
            }
            catch (Exception e)
            {
                log.Debug($"Failed to save settings. {e}");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
