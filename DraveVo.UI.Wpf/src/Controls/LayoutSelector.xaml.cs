using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using DraveVo.Core;
using DraveVo.In.MsReport;
using DraveVo.In.ProteomeDiscoverer;
using DraveVo.In.Spectronaut;
using DraveVo.UI.Wpf.SettingsPersistence;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// Chooses the data source and, among the layouts in Resources that fit it, the layout.
	/// Spectronaut results end as MsReport results, so both use the MsReport layouts.
	/// </summary>
	internal partial class LayoutSelector : UserControl
	{
		public event EventHandler SelectedDataSourceChanged;
		public event EventHandler SelectedLayoutChanged;

		public LayoutSelector()
		{
			InitializeComponent();
			comboBoxDataSource.ItemsSource = new[]
			{
				new ProteomicsDataSourceContainer(new ProteomeDiscovererDataSource(""), "pd"),
				new ProteomicsDataSourceContainer(new SpectronautDataSource(""), "msreport"),
				new ProteomicsDataSourceContainer(new MsReportDataSource(""), "msreport"),
			};
		}

		public ProteomicsDataSource DataSource => (comboBoxDataSource.SelectedItem as ProteomicsDataSourceContainer)?.DataSource;

		public LayoutDefinition SelectedLayoutDefinition => comboBoxLayout.SelectedItem as LayoutDefinition;

		/// <summary>
		/// The layout's file name within Resources.
		/// </summary>
		public string LayoutFilename => Path.GetFileName(SelectedLayoutDefinition?.Path);

		/// <summary>
		/// Selects the saved data source and layout, or the first ones when nothing saved matches.
		/// </summary>
		public void InitializeFrom(Settings settings)
		{
			// Read before selecting: the change handlers write the selection back to the settings.
			var layoutPath = settings.Processing.SelectedLayoutDefinitionPath;
			var containers = (ProteomicsDataSourceContainer[])comboBoxDataSource.ItemsSource;
			comboBoxDataSource.SelectedItem = containers.FirstOrDefault(c => c.DataSource.Name == settings.Processing.SelectedDataSourceName) ?? containers[0];
			var layouts = ((ProteomicsDataSourceContainer)comboBoxDataSource.SelectedItem).Layouts;
			comboBoxLayout.SelectedItem = layouts.FirstOrDefault(l => l.Path == layoutPath) ?? layouts.FirstOrDefault();
		}

		private void ComboBoxDataSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			comboBoxLayout.ItemsSource = ((ProteomicsDataSourceContainer)comboBoxDataSource.SelectedItem).Layouts;
			comboBoxLayout.SelectedIndex = 0;
			SelectedDataSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void ComboBoxLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SelectedLayoutChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
