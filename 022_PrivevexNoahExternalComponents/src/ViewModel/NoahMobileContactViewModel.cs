/*
 * Edits the support email address and composes a mailto link from it plus the configured subject
 * and message, opened by the default mail handler. Commit writes the address back when an email
 * entry exists.
 */
using System;
using System.Text;
using System.Windows.Input;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileContactViewModel : ConfigurationViewModelBase
    {
        private readonly Interfaces.INoahMobileConfigurationService configurationService;

        public NoahMobileContactViewModel(Interfaces.INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            // A missing email entry leaves the address null instead of throwing.
            supportEmail = this.configurationService.Configuration.Office.Contact.Email?.Value;
        }

        private string supportEmail;
        public string SupportEmail
        {
            get { return supportEmail; }
            set { supportEmail = value; OnPropertyChanged(); }
        }

        private ICommand _changeCommand;
        public ICommand ChangeCommand
        {
            get { return _changeCommand ?? (_changeCommand = new RelayCommand<object>(OnChangeCommand)); }
        }
        private void OnChangeCommand(object sender)
        {
            
            var email = SupportEmail;
            var subject = configurationService.Configuration.Office.Contact.Email?.Subject;
            var message = configurationService.Configuration.Office.Contact.Email?.Message;

            // Null parts become empty strings, so the link always has all three parts, e.g.
            // mailto:?subject=&body= when nothing is set. EscapeUriString turns a space into %20
            // but leaves characters such as & and ? as they are.
            StringBuilder mailtoLink = new StringBuilder();
            mailtoLink.Append(string.Format("mailto:{0}?", Uri.EscapeUriString(email ?? string.Empty)));
            mailtoLink.Append(string.Format("subject={0}&", Uri.EscapeUriString(subject ?? string.Empty)));
            mailtoLink.Append(string.Format("body={0}", Uri.EscapeUriString(message ?? string.Empty)));
            try
            {
                // Any failure to start the mail handler is swallowed.
                System.Diagnostics.Process.Start(mailtoLink.ToString());
            }
            catch { }
        }

        public override void Commit()
        {
            // Like the constructor, this tolerates a missing email entry; nothing is stored then.
            var email = configurationService.Configuration.Office.Contact.Email;
            if (email != null)
                email.Value = this.SupportEmail;
        }
    }
}
