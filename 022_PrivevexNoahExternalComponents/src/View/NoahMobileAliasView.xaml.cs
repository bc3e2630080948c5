/*
 * WPF user control whose layout comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View
{
    /// <summary>
    /// Interaction logic for NoahMobileAliasView.xaml
    /// </summary>
    internal partial class NoahMobileAliasView : UserControl
    {
        public NoahMobileAliasView()
        {
            // Loads the XAML markup into this control.
            InitializeComponent();
        }
    }
}
