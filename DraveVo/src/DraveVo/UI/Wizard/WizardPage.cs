/*
 * The base user control for pages that PageIterator creates by type.
 */
using System.Windows.Controls;

namespace DraveVo.UI.Wizard
{
    public class WizardPage : UserControl 
    {
        public WizardPage()
        {
        }
    }
}
