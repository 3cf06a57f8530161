/*
 * Drives the export window. Choosing an input file fills the sample list and proposes an .xlsm
 * output path beside it. It also rebuilds the filter choices from the sibling .pdResultView file
 * by parsing each stored subset's creation hint with FilterReader. The export button doubles as a
 * cancel button, depending on whether cancellationTokenSource is null; a run builds a
 * ProcessingConfiguration from the editors and runs Processor on a worker task. Switch flips the
 * enabled state of the three input panels, so it is called once on start and once on finish or
 * cancel. Log events from a CallbackAppender on the root logger are forwarded to the log panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using log4net;
using log4net.Config;
using DraveVo.Core;
using DraveVo.ORM;
using DraveVo.ORM.Model.Result;
using DraveVo.ORM.Model.View;
using DraveVo.UI.Model;
using FilterParser;
using System.Windows.Controls;
using DraveVo.Core.Analysis;
using DraveVo.UI.Controls;
using System.Diagnostics;
using DraveVo.Core.Logging;
using DraveVo.Utils.Log;
using log4net.Repository.Hierarchy;

namespace DraveVo.UI
{
	public partial class MainWindow : Window
	{
		private readonly ILog log = LogManager.GetLogger(typeof(MainWindow));

		/// <summary>
		/// Set when an export starts and cleared on cancel or by the worker when it ends; the click
		/// handler reads it to choose between starting and cancelling.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;

		public MainWindow()
		{
			InitializeComponent();
			// Only the first CallbackAppender on the root logger is hooked; if none is configured,
			// the log panel receives no events.
			var appender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<CallbackAppender>().FirstOrDefault();
			if (appender != null)
			{
				appender.IncomingLogEvent += logPanel.AddLoggingEvent;
			}
		}

		/// <summary>
		/// Output and view names come from the input path by replacing its extension, e.g.
		/// C:\data\run.db gives C:\data\run.xlsm and C:\data\run.pdResultView.
		/// </summary>
		private void ParameterEditor_InputFileAssigned(string filename)
		{
			// Samples
			using (var resultContext = new ResultContext(filename))
			{
				samplePanel.IsEnabled = true;
				samplePanel.Samples.Clear();
				var reader = new Core.Analysis.AnalysisReader(resultContext);
				foreach (SampleItem sample in reader.Samples)
				{
					samplePanel.Samples.Add(sample);
				}
			}

			// Output File
			string excelFileName = Path.ChangeExtension(filename, ".xlsm");
			parameterEditor.OutputFilename = excelFileName;

			// Filters
			string viewFileName = Path.ChangeExtension(filename, ".pdResultView");
			LoadFilters(filename, viewFileName);
		}

		/// <summary>
		/// Builds one SubsetContainer per entity type, in the fixed order protein, peptide,
		/// peptide-spectrum match. For each type it keeps only subsets whose Detail is non-null,
		/// and parses each detail's CreationHint into one filter Node tree.
		/// </summary>
		private void LoadFilters(string resultFileName, string viewFileName)
		{
			filterPanel.SubsetContainers.Clear();

			using (var resultContext = new ResultContext(resultFileName))
			using (var context = new ViewContext(viewFileName))
			{
				foreach (Guid guid in new Guid[] { Constants.EntityInfo.Protein.Guid, Constants.EntityInfo.Peptide.Guid, Constants.EntityInfo.PeptideSpectrumMatch.Guid })
				{
					// AsEnumerable moves the match into memory, so the Guid comparison runs in C#
					// rather than in the query provider.
					var entityDataType = resultContext.DataTypes.AsEnumerable().FirstOrDefault(t => t.DataTypeIdentifier == guid);
					var details = from subset in context.Subsets
								  where subset.DataTypeID == entityDataType.DataTypeID
								  where subset.Detail != null
								  select subset.Detail;

					var subsets = new List<Subset>();
					foreach (DataTypeSubsetDetail detail in details)
					{
						// A fresh reader is made per detail because FilterCondition sets TypeName
						// only while it is still null, so a shared reader would keep the first
						// hint's type.
						var dataTypeFilterReader = new FilterReader(entityDataType);
						var sequence = Sequence.FromText(detail.CreationHint);
						var node = dataTypeFilterReader.ReadNode(sequence);
						subsets.Add(new Subset(detail, new Node[] { node }));
					}
					filterPanel.SubsetContainers.Add(new SubsetContainer(entityDataType, subsets));
				}
			}
		}

		private void Switch()
		{
			parameterEditor.IsEnabled = !parameterEditor.IsEnabled;
			samplePanel.IsEnabled = !samplePanel.IsEnabled;
			filterPanel.IsEnabled = !filterPanel.IsEnabled;
		}

		private void buttonExport_Click(object sender, RoutedEventArgs e)
		{
			// The overwrite prompt only applies when starting, not when the button is pressed to
			// cancel; answering No returns before Switch, so the panels stay as they were.
			if (cancellationTokenSource == null && File.Exists(parameterEditor.OutputFilename) && MessageBox.Show("Output file already exists."
					+ "\n" + "Should it be overwritten?", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.No)
			{
				return;
			}

			// On start this disables the panels, and on cancel it re-enables them; the worker
			// calls Switch again only for runs that were not cancelled.
			Switch();
			if (cancellationTokenSource == null)
			{
				logPanel.TryClear();
				buttonExport.Content = "Cancel";

				// Only ticked samples are exported, and the array is taken on the UI thread before
				// the worker starts.
				var samples = (from s in samplePanel.Samples where s.IsEnabled select s).ToArray();
				// The worker uses this local copy because a cancel nulls the field and a later
				// export may replace it.
				var tokenSource = cancellationTokenSource = new CancellationTokenSource();
				// FilterMap holds only entity types whose container has a selected subset, keyed
				// by the entity's data type Guid.
				var configuration = new ProcessingConfiguration()
				{
					UseImputation = parameterEditor.Impute,
					CreateHyperlinks = parameterEditor.CreateHyperlinks,
					FilterConfiguration = parameterEditor.FilterConfiguration,
					ShowQC = parameterEditor.CreateQC,
					ShowAnalysisSummary = parameterEditor.CreateAnalysisSummary,

					Token = cancellationTokenSource.Token,
					ResultFileName = parameterEditor.InputFilename,
					LayoutFileName = "Resources\\layout.xml",
					OutputFileName = parameterEditor.OutputFilename,
					Samples = samples,
					FilterMap = filterPanel.SubsetContainers.Where(c => c.SelectedSubset != null).ToDictionary(c => c.EntityDataType.DataTypeIdentifier, c => c.SelectedSubset.Details)
				};

				var processor = new Processor(configuration);
				Task.Run(() =>
				{
					var failed = false;
					try
					{
						processor.Process();
					}
					catch (Exception ex)
					{
						failed = true;
						// Errors are logged rather than rethrown, so they reach the log panel
						// through the appender; failed stops the output from being opened.
						log.Error("Processing failed.", ex);
					}

					// After a cancel, the click handler has already restored the button and
					// panels, so they are restored here only when this run was not cancelled. The
					// run's own source is read, since a new export may have replaced the field.
					if (!tokenSource.IsCancellationRequested)
					{
						Dispatcher.Invoke(() =>
						{
							buttonExport.Content = "Export";
							Switch();
						});
						// Opening the output is a separate dispatch and runs only if the option is
						// set and Process did not throw.
						parameterEditor.Dispatcher.Invoke(() =>
						{
							if (parameterEditor.OpenAfterProcessing && !failed)
							{
								Process.Start(configuration.OutputFileName);
							}
						});
					}

					// Clears the field only if it still holds this run's source, so an export
					// started after a cancel is not wiped.
					Interlocked.CompareExchange(ref cancellationTokenSource, null, tokenSource);
				});
			}
			else
			{
				// The token is signalled and the field cleared at once, so the button can start a
				// new export before the worker has stopped.
				buttonExport.Content = "Export";

				log.Fatal("Processing aborted.");

				cancellationTokenSource.Cancel();
				cancellationTokenSource = null;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Persists application settings when the window closes.
			Properties.Settings.Default.Save();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
