using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using log4net.Core;
using DraveVo.UI.Wpf.SettingsPersistence;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// Shows the log events; debug events only in verbose mode.
	/// </summary>
	internal partial class LogPanel : UserControl
	{
		private Settings settings = new();

		public ObservableCollection<LoggingEvent> Events { get; } = new();

		public LogPanel()
		{
			InitializeComponent();
			listBoxLog.ItemsSource = Events;
		}

		public void InitializeFrom(Settings settings)
		{
			this.settings = settings;
			DataContext = settings;
		}

		/// <summary>
		/// Events may come from any thread; they are added on the panel's own.
		/// </summary>
		public void AddLoggingEvent(LoggingEvent loggingEvent)
		{
			if (loggingEvent.Level < Level.Info && !settings.Logging.VerboseMode)
				return;
			Dispatcher.InvokeAsync(() =>
			{
				Events.Add(loggingEvent);
				listBoxLog.ScrollIntoView(loggingEvent);
			});
		}

		public void TryClear()
		{
			if (settings.Logging.ClearLog)
				Events.Clear();
		}

		private void ButtonReportError_Click(object sender, RoutedEventArgs e)
		{
			new ReportErrorWindow(settings, Events.ToList()) { Owner = Window.GetWindow(this) }.ShowDialog();
		}
	}
}
