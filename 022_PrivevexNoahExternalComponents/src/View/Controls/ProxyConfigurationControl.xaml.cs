/*
 * Code-behind for a WPF user control whose constructor only builds the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View.Controls
{
    /// <summary>
    /// Interaction logic for ProxyConfigurationControl.xaml
    /// </summary>
    public partial class ProxyConfigurationControl : UserControl
    {
        public ProxyConfigurationControl()
        {
            // InitializeComponent creates the XAML elements, so it must run before any code
            // touches them.
            InitializeComponent();
        }
    }
}
