/*
 * Hosts a WPF editor for additional processing settings and uses an injected or self-created view
 * model as its DataContext. Assigning Settings, whether in code or through a binding, fires the
 * registered change callback. That callback passes non-null settings to the view model's
 * InitSettings. A null value is stored but never forwarded.
 */
using System.Windows;
using System.Windows.Controls;

namespace DraveVo.UI.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for AdditionalProcessingEditor.xaml
    /// </summary>
    internal partial class AdditionalProcessingEditor : UserControl
    {

		/// <summary>
		/// This property has no change callback, so setting it only stores the value for bindings
		/// and XAML to read.
		/// </summary>
		public static readonly DependencyProperty DataSourceContainerProperty =
				DependencyProperty.Register("DataSourceContainer", typeof(ProteomicsDataSourceContainer), typeof(AdditionalProcessingEditor),
				new PropertyMetadata(null));

		public static readonly DependencyProperty SettingsProperty =
			DependencyProperty.Register("Settings", typeof(SettingsPersistence.AdditionalProcessingSettings), typeof(AdditionalProcessingEditor),
			new PropertyMetadata(null, (d, e) =>
			{
				// Runs for bindings too, which set the dependency property directly.
				if (e.NewValue is SettingsPersistence.AdditionalProcessingSettings settings)
					((AdditionalProcessingEditor)d).vm.InitSettings(settings);
			}));

		/// <summary>
		/// The change callback reaches the view model through this field rather than through
		/// DataContext, so the settings still arrive if DataContext is later replaced.
		/// </summary>
		private readonly AdditionalProcessingEditorViewModel vm;

		public AdditionalProcessingEditor(AdditionalProcessingEditorViewModel viewModel)
		{
			InitializeComponent();
			vm = viewModel;
			DataContext = viewModel;
		}

		public AdditionalProcessingEditor()
			: this(new AdditionalProcessingEditorViewModel())
		{
		}

		public ProteomicsDataSourceContainer DataSourceContainer
		{
			get
			{
				return (ProteomicsDataSourceContainer)GetValue(DataSourceContainerProperty);
			}
			set
			{
				SetValue(DataSourceContainerProperty, value);
			}
		}

		public SettingsPersistence.AdditionalProcessingSettings Settings
		{
			get
			{
				return (SettingsPersistence.AdditionalProcessingSettings)GetValue(SettingsProperty);
			}
			set
			{
				// The property's change callback passes the settings to the view model.
				SetValue(SettingsProperty, value);
                // Bindings set the dependency property directly and skip this setter, so only code
                // assignments reset DataContext here.
                DataContext = vm;
            }
        }

	}
}
