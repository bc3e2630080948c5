/*
 * Edits the office access level, exposed both as an enum and as two flags, and writes it to the
 * shared configuration on Commit.
 */
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;

namespace Privevex.Noah.ExternalComponents.ViewModel
{
    internal class NoahMobileAccessLevelConfigurationViewModel : ConfigurationViewModelBase
    {
        private readonly INoahMobileConfigurationService configurationService;

        public NoahMobileAccessLevelConfigurationViewModel(INoahMobileConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        /// <summary>
        /// Setting AccessLevel sets the matching flag to true and clears the other, so only one of Full
        /// and Limited is true.
        /// </summary>
        private AccessLevel accessLevel;
        public AccessLevel AccessLevel
        {
            get { return accessLevel; }
            set
            {
                accessLevel  = value;
                // Values other than Full and Limited leave both flags as they were, and the change
                // notice is raised for AccessLevel only, in every case.
                switch(accessLevel)
                {
                    case AccessLevel.Full:
                        Full = true;
                        Limited = false;
                        break;
                    case AccessLevel.Limited:
                        Limited = true;
                        Full = false;
                        break;
                }

                OnPropertyChanged();
            }
        }

        public bool Full { get; set; }
        public bool Limited { get; set; }

        public override void Commit()
        {
            // Only Full decides the result: if Full is true the stored level is Full, otherwise
            // Limited, even when both flags are false.
            configurationService.Configuration.Office.AccessLevel = (Full == true) ? AccessLevel.Full : AccessLevel.Limited;
        }
    }
}
