/*
 * A two-step wizard that shows one page at a time in contentControl and builds a new page on every
 * move. A shared index starts at -1. Loading the window runs the Next handler once to show the
 * first page. Back is enabled only past the first page. Next is disabled on the last page and
 * enabled again by Back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DraveVo.UI.Wizard
{
    /// <summary>
    /// Interactieonderdeel voor WizardWindow.xaml
    /// </summary>
    public partial class WizardWindow : Window 
    {
        public WizardWindow()
        {
            InitializeComponent();

            DataContext = "Wuschel";
        }

        private readonly Type[] controls = new Type[]
        {
            typeof(IntroductionPage),
            typeof(SecondPage)
        };

        int index = -1;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves the index from -1 to 0, showing IntroductionPage with Back disabled. The
            // handler ignores its arguments, so passing nulls is harmless.
            ButtonNext_Click(null, null);
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            ++index;

            contentControl.Content = Activator.CreateInstance(controls[index]);

            buttonBack.IsEnabled = index > 0;

            // Only this branch disables Next, and only ButtonBack_Click turns it on again.
            if (index == controls.Length - 1)
            {
                buttonNext.IsEnabled = false;
            }
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            --index;

            contentControl.Content = Activator.CreateInstance(controls[index]);

            buttonNext.IsEnabled = true;
            buttonBack.IsEnabled = index > 0;
        }
    }
}
