/*
 * Builds a display list of the configured apps, each wrapped with a name and a status text
 * localized by language id, and relocalizes them when the language changes. LoadApps creates the
 * list; Refresh and the LanguageId setter update it in place.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;
using System.Collections.ObjectModel;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileAppListViewModel : ViewModelBase
    {
        private readonly INoahMobileConfigurationService _configurationService;

        private ObservableCollection<NoahMobileAppWrapper> _apps;

        public ObservableCollection<NoahMobileAppWrapper> Apps
        {
            get { return _apps; }
            set { _apps = value; OnPropertyChanged(); }
        }

        public NoahMobileAppListViewModel(INoahMobileConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public void LoadApps()
        {
            // A fresh collection is filled and then assigned in one step, so the view is notified
            // once with the complete list.
            ObservableCollection<NoahMobileAppWrapper> apps = new ObservableCollection<NoahMobileAppWrapper>();
            foreach (var app in _configurationService.Configuration.Apps)
            {
                var wrapper = new NoahMobileAppWrapper(app);

                wrapper.Name = app.Id.GetNameByLanguageId(LanguageId);
                wrapper.Status = (app.Enabled == true).ToStatusByLanguageId(LanguageId);

                apps.Add(wrapper);
            }

            Apps = apps;
        }

        private int _languageId;

        public int LanguageId
        {
            get { return _languageId; }
            set
            {
                // Setting the same id again does nothing; a new id relocalizes every wrapper.
                if (_languageId != value)
                {
                    _languageId = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Updates the wrappers already in Apps rather than rebuilding the collection, so LoadApps
        /// must have run first.
        /// </summary>
        public void Refresh()
        {
            foreach (var wrapper in Apps)
            {
                var app = wrapper.App;

                wrapper.Name = app.Id.GetNameByLanguageId(LanguageId);
                wrapper.Status = (app.Enabled == true).ToStatusByLanguageId(LanguageId);
            }
        }

    }
}
