/*
 * Hosts the tabWindow user control; its constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;




using log4net;



namespace PRIVEVEX.Noah.NoahLogUtil
{
    /// <summary>
    /// Interaction logic for tabWindow.xaml
    /// </summary>
    public partial class tabWindow : UserControl
    {

        public tabWindow()
        {
            InitializeComponent();
        }
    }
}
