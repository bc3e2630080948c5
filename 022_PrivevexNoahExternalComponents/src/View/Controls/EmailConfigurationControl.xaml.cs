/*
 * Code-behind for a WPF user control: the constructor builds its XAML-defined content, and the
 * Loaded handler runs no code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View.Controls
{
    public partial class EmailConfigurationControl : UserControl
    {
        public EmailConfigurationControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
