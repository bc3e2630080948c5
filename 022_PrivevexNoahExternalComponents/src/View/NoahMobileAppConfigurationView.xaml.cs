/*
 * Code-behind for a WPF user control whose layout lives entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View
{
    /// <summary>
    /// Interaction logic for NoahMobileAppConfigurationView.xaml
    /// </summary>
    internal partial class NoahMobileAppConfigurationView : UserControl
    {
        public NoahMobileAppConfigurationView()
        {
            // Must run before any access to named elements.
            InitializeComponent();
        }
    }
}
