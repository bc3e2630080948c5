/*
 * Code-behind for a WPF user control; the constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View
{
    /// <summary>
    /// Interaction logic for NoahMobileLanConfigurationView.xaml
    /// </summary>
    internal partial class NoahMobileLanConfigurationView : UserControl
    {
        public NoahMobileLanConfigurationView()
        {
            // Creates the markup-defined elements.
            InitializeComponent();
        }
    }
}
