/*
 * Public WPF user control, usable from other assemblies, with its layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View
{
    /// <summary>
    /// Interaction logic for NoahMobileContactView.xaml
    /// </summary>
    public partial class NoahMobileContactView : UserControl
    {
        public NoahMobileContactView()
        {
            // Builds the XAML element tree.
            InitializeComponent();         
        }
    }
}
