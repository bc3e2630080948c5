// Stand-in for System.Windows.Media.Imaging.BitmapImage of WPF's PresentationCore (absent under
// Mono), for the tests only: the tested configuration classes hold it in fields, nothing more.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
