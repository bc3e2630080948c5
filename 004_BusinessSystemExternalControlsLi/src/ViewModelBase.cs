/*
 * Gives view models change notification. A setter calls OnPropertyChanged() with no argument, and
 * the compiler supplies the setter's property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the property that changed.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copied to a local so that a handler removed on another thread, between the check and
            // the call, cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(sender, e);
        }
    }
}
