/*
 * Code-behind for a WPF user control defined in XAML; construction only loads that markup.
 */
using Privevex.Noah.ExternalComponents.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View
{
    /// <summary>
    /// Interaction logic for NoahMobileAccessLevelConfigurationView.xaml
    /// </summary>
    internal partial class NoahMobileAccessLevelConfigurationView : UserControl
    {
        public NoahMobileAccessLevelConfigurationView()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
