using System.Collections;
using System.Windows.Controls;
using System.Windows;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Base of the audiogram module's shared view model: the audiometric menu's look.
    /// </summary>
    public abstract class AudiogramControlsConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Gives every menu control of the audiometric menu the system's menu font family.
        /// </summary>
        public void ApplyFontFamiliesToAudiometricMenuItems(IEnumerable menuItems)
        {
            foreach (object item in menuItems)
            {
                Control control = item as Control;
                if (control != null)
                    control.FontFamily = SystemFonts.MenuFontFamily;
            }
        }
    }
}
