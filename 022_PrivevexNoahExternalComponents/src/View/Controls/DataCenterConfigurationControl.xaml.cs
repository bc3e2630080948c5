/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined content when
 * constructed.
 */
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View.Controls
{
    public partial class DataCenterConfigurationControl : UserControl
    {
        public DataCenterConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
