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
        /// Setting AccessLevel only ever sets one flag to true and never clears the other, so Full
        /// and Limited can both end up true.
        /// </summary>
        private AccessLevel accessLevel;
        public AccessLevel AccessLevel
        {
            get { return accessLevel; }
            set
            {
                accessLevel  = value;
                switch(accessLevel)
                {
                    case AccessLevel.Full:
                        Full = true;
                        break;
                    case AccessLevel.Limited:
                        Limited = true;
                        break;
                }

                OnPropertyChanged();
            }
        }

        public bool Full { get; set; }
        public bool Limited { get; set; }

        public override void Commit()
        {
            // Full wins: if it is true, Limited is ignored, and anything else saves as Limited.
            configurationService.Configuration.Office.AccessLevel = (Full == true) ? AccessLevel.Full : AccessLevel.Limited;
        }
    }
}
