/*
 * Collects an error report in a WPF window and posts it to a configured server. The window binds
 * to itself, so the view edits ErrorReportObject and ErrorServerAddress, and ErrorServerAddress
 * reads and writes the shared Settings object directly. On submit, the report details, the whole
 * settings object and the captured log events are each serialized to UTF-8 and sent as three parts
 * of one multipart form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using log4net.Core;
using DraveVo.UI.Wpf.SettingsPersistence;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ReportErrorWindow.xaml
	/// </summary>
	internal partial class ReportErrorWindow : Window
	{
		private List<LoggingEvent> LoggingEvents { get; set; } = [];
		private string testErrorUri = "http://localhost:32777/proteomics/api/ErrorReport";
		public ErrorReportDetails ErrorReportObject { get; } = new();


		public ReportErrorWindow(Settings settings, List<LoggingEvent> loggingEvents)
		{
			InitializeComponent();
			Settings = settings;
			LoggingEvents = loggingEvents;
			// Binding to the window itself lets the XAML reach ErrorReportObject and
			// ErrorServerAddress.
			DataContext = this;
		}


		private Settings Settings { get; set; } = null!;


		public string ErrorServerAddress { get => Settings.ErrorReportPostUri; set => Settings.ErrorReportPostUri = value; }


		private async void BtnSubmit_OnClick(object sender, RoutedEventArgs e)
		{
			await SubmitErrorReportAsync();
		}


		private async Task SubmitErrorReportAsync()
		{
			string jsonString = JsonSerializer.Serialize(ErrorReportObject, new JsonSerializerOptions() { WriteIndented = true });
			byte[] jsonData = Encoding.UTF8.GetBytes(jsonString);

			string jsonSettingsString =
				JsonSerializer.Serialize(Settings, new JsonSerializerOptions() { WriteIndented = true });
			byte[] settingsData = Encoding.UTF8.GetBytes(jsonSettingsString);

			// Each event becomes one tab-separated line of sortable timestamp, logger name, level
			// and message, and the lines are joined with newlines.
			IEnumerable<string> items = from x in LoggingEvents select string.Join("\t", x.TimeStamp.ToString("s"), x.LoggerName, x.Level, x.RenderedMessage);
			byte[] logData = Encoding.UTF8.GetBytes(string.Join("\n", items));

			using HttpClient httpClient = new HttpClient()
			{
				Timeout = TimeSpan.FromSeconds(5.0)
			};


			using MultipartFormDataContent form = new()
			{
				{ new ByteArrayContent(jsonData), "details", "details" },
				{ new ByteArrayContent(settingsData), "settings", "settings" },
				{ new ByteArrayContent(logData), "log", "log" }
			};

			bool success = true;
			HttpResponseMessage response = null;
			{
				try
				{
					string url = Settings.ErrorReportPostUri;
					response = await httpClient.PostAsync(url, form);
				}
				catch (Exception)
				{
					success = false;
				}

				// A thrown exception, including the five-second timeout, or a non-success status
				// both lead to the failure message, and the window stays open so the user can
				// submit again.
				if (success && response?.IsSuccessStatusCode == true)
				{
					MessageBox.Show("Success!");
					this.Close();
				}
				else
				{
					MessageBox.Show($"Failed to auto submit error. Sorry. Server response: {response?.StatusCode}");
				}
			}
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{

		}
	}
}
