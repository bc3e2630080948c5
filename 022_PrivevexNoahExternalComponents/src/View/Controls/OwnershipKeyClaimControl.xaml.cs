/*
 * WPF user control code-behind that only loads its XAML-defined content during construction.
 */
using System.Windows.Controls;

namespace Privevex.Noah.ExternalComponents.View.Controls
{
    public partial class OwnershipKeyClaimControl : UserControl
    {
        public OwnershipKeyClaimControl()
        {
            InitializeComponent();
        }
    }
}
