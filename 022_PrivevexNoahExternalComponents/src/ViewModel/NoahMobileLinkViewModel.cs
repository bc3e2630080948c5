/*
 * Opens configured office links in the default browser and reports whether the first web link
 * passes HttpExtensions.TestLink. Commit is not supported.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;
using System;
using System.Windows.Input;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileLinkViewModel : ConfigurationViewModelBase
    {
        private readonly INoahMobileConfigurationService configurationService;

        public NoahMobileLinkViewModel(INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        private ICommand _openLinkCommand;

        public ICommand OpenLinkCommand
        {
            get { return _openLinkCommand ?? (_openLinkCommand = new RelayCommand<object>(OnOpenLinkCommand)); }
        }

        private void OnOpenLinkCommand(object sender)
        {
            // The command parameter must be a member name of NoahMobileOffice; its numeric value
            // indexes the link array, and a null or unknown name throws before the try block.
            var office = (NoahMobileOffice)Enum.Parse(typeof(NoahMobileOffice), sender as string);
            var url = configurationService.Configuration.Office.Links.Urls.Urls.Link[(int)office].Url;
            try
            {
                // Launch failures are swallowed.
                System.Diagnostics.Process.Start(url);
            }
            catch { }
        }

        public bool IsLinkValid(Uri url)
        {
            return true;
        }

        private bool _isLinkInfoVisible;

        public bool IsLinkInfoVisible
        {
            // Every read calls TestLink again on the first web link's address and stores the
            // result in the field, so a value set through the setter lasts only until the next
            // read.
            get { return _isLinkInfoVisible = HttpExtensions.TestLink(configurationService.Configuration.Office.Links.Urls.WebLinks.WebLink[0].Address); }
            set { _isLinkInfoVisible = value; OnPropertyChanged(); }
        }

        public override void Commit()
        {
            // This object should not be changed in ConfigurationWindow, so this isn't reached. Must exist due to base class.
            throw new NotSupportedException();
        }
    }
}
