/*
 * Edits a copy of the configured app list and replaces the configuration's list with it on Commit.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;
using System.Collections.ObjectModel;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileAppConfigurationViewModel : ConfigurationViewModelBase
    {
        private readonly INoahMobileConfigurationService configurationService;
        private readonly ObservableCollection<NoahMobileApp> apps; 

        public ObservableCollection<NoahMobileApp> Apps
        {
            get { return apps; }
        }

        public NoahMobileAppConfigurationViewModel(INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;

            this.apps = new ObservableCollection<NoahMobileApp>();
            foreach (var app in configurationService.Configuration.Apps)
            {
                // Each app is copied into a new object, so edits stay local until Commit.
                this.apps.Add(new NoahMobileApp(app.Days, app.Enabled, app.ForceUpdate, app.Id));
            }
        }

        public override void Commit()
        {
            // Commit replaces the configuration's list with this collection, including any apps
            // added or removed.
            configurationService.Configuration.Apps = apps;
        }
    }
}
