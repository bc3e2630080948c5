// Stand-in for System.Windows.Visibility of WPF's PresentationCore (absent under Mono), with the
// same values, for the tests only.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
