using System.Windows;
using System.Security;
using System.Windows.Threading;
using System.Windows.Markup.Primitives;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
