/*
 * Edits the flag stored in the office LAN setting: it is read once in the constructor, bound
 * through IsNoahMobileLanEnabled and written back on Commit.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileLanConfigurationViewModel : ConfigurationViewModelBase
    {
        private readonly INoahMobileConfigurationService configurationService;

        public NoahMobileLanConfigurationViewModel(INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;

            // The value is read only here, so later changes in the configuration aren't reflected.
            isNoahMobileLanEnabled = configurationService.Configuration.Office.LAN.Value;
        }

        private bool isNoahMobileLanEnabled;
        public bool IsNoahMobileLanEnabled
        {
            get { return isNoahMobileLanEnabled; }
            set { isNoahMobileLanEnabled = value; OnPropertyChanged(); }
        }

        public override void Commit()
        {
            // Commit writes the field as it stands, whether or not the user changed it.
            configurationService.Configuration.Office.LAN.Value = isNoahMobileLanEnabled;
        }
    }
}
