/*
 * Edits the office alias and cloud data center, opens the alias's login page in the default
 * browser, and stores both on Commit. The data center is shown as a short label and mapped back to
 * the enum through a fixed dictionary.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileAliasViewModel : ConfigurationViewModelBase
    {
        private readonly INoahMobileConfigurationService configurationService;

        public NoahMobileAliasViewModel(INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.Alias = configurationService.Configuration.Office.Alias.Value;

            // Each data center has one label, and these labels are the values the view lists and
            // selects.
            dataCenters = new Dictionary<NoahMobileCloudDataCenter, string>() { { NoahMobileCloudDataCenter.Europe, "EU" }, { NoahMobileCloudDataCenter.America, "US" } };

            // A stored data center missing from this dictionary makes the lookup throw here.
            this.localizedSelectedDataCenter = dataCenters[configurationService.Configuration.DataCenter.Value];
        }

        private string alias;
        public string Alias
        {
            get { return alias; }
            set { alias = value; OnPropertyChanged(); }
        }

        private ICommand _configureCommand;

        public ICommand ConfigureCommand
        {
            get { return _configureCommand ?? (_configureCommand = new RelayCommand<object>(OnConfigureCommand)); }
        }

        private void OnConfigureCommand(object sender)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                var url = Alias.Contains(@".mobile-cloud.example") ?
                                @"https://" + Alias.Trim() + @"/_api/login/client":
                                @"https://" + Alias.Trim() + @".mobile-cloud.example/_api/login/client";
                try
                {
                    // Any failure to launch the URL is swallowed, so the command gives no
                    // feedback.
                    System.Diagnostics.Process.Start(url);
                }
                catch { }
            }
        }

        public IEnumerable<string> DataCenters { get { return dataCenters.Values; } }

        private readonly Dictionary<NoahMobileCloudDataCenter, string> dataCenters;

        private string localizedSelectedDataCenter;
        public string LocalizedSelectedDataCenter
        {
            get { return localizedSelectedDataCenter; }
            set { localizedSelectedDataCenter = value; OnPropertyChanged(); }
        }

        private NoahMobileCloudDataCenter DataCenter
        {
            // Reverse lookup from label to enum; an unknown label yields the enum's default value.
            get { return dataCenters.Where(x => x.Value == localizedSelectedDataCenter).Select(x => x.Key).FirstOrDefault(); }
            set { localizedSelectedDataCenter = dataCenters[value]; OnPropertyChanged(); }
        }

        public override void Commit()
        {
            configurationService.Configuration.DataCenter.Value = this.DataCenter;
            configurationService.Configuration.Office.Alias.Value = this.Alias;
        }
    }
}
