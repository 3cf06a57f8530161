/*
 * Edits the input and output file paths of a Settings object that InitializeFrom makes the data
 * context. Browse buttons open dialogs owned by the hosting window. Picking an input also fills
 * the output path with the same name and a new extension, then raises InputFileAssigned. Reload
 * raises that event again with whatever the input box holds. Each text box's Tag holds a watermark
 * TextBlock, shown only while that box is unfocused and blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DraveVo.UI.Wpf.SettingsPersistence;
using Microsoft.Win32;
using System.IO;

namespace DraveVo.UI.Wpf.Controls
{
    /// <summary>
    /// Interactieonderdeel voor ParameterEditor.xaml
    /// </summary>
    internal partial class ParameterEditor : UserControl
    {
        /// <summary>
        /// Raised with the input file chosen in the dialog or reloaded.
        /// </summary>
        public event Action<string> InputFileAssigned;

        /// <summary>
        /// Both dialogs live as long as the control, so every browse reuses the same instance and
        /// its filter.
        /// </summary>
        private readonly OpenFileDialog openFileDialog = new OpenFileDialog();

        private readonly SaveFileDialog saveFileDialog = new SaveFileDialog()
        {
            Filter = "Excel macro-enabled files (*.xlsm)|*.xlsm",
        };

        public ParameterEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The open dialog's filter, that of the selected data source.
        /// </summary>
        public string ResultFileFilter { set => openFileDialog.Filter = value; }

        public void InitializeFrom(Settings settings)
        {
            DataContext = settings;
        }

        private void TextBoxInput_FocusChanged(object sender, RoutedEventArgs e)
        {
            RefreshWatermarkVisibility(e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshWatermarkVisibility(e);
        }

        private void RefreshWatermarkVisibility(RoutedEventArgs e)
        {
            // e.Source must be a TextBox whose Tag is a TextBlock, or these casts throw.
            var textBox = (TextBox)e.Source;

            ((TextBlock)textBox.Tag).Visibility = !textBox.IsFocused && string.IsNullOrWhiteSpace(textBox.Text) ? Visibility.Visible : Visibility.Hidden;
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            InputFileAssigned?.Invoke(textBoxInput.Text);
        }

        private void ButtonBrowseInput_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, so comparing with true treats a cancelled or
            // closed dialog as no choice.
            if (openFileDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                textBoxInput.Text = openFileDialog.FileName;
                // The output keeps the input's folder and name and takes the extension from
                // FileExtensions.ExcelMacroEnabledWorkbook.
                textBoxOutput.Text = Path.ChangeExtension(textBoxInput.Text, FileExtensions.ExcelMacroEnabledWorkbook);
                // Raised after both boxes are set, so handlers already see the derived output
                // path.
                InputFileAssigned?.Invoke(openFileDialog.FileName);
            }
        }

        private void ButtonBrowseOutput_Click(object sender, RoutedEventArgs e)
        {
            if (saveFileDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                // Only the output changes here, and no event is raised.
                textBoxOutput.Text = saveFileDialog.FileName;
            }
        }
    }
}
