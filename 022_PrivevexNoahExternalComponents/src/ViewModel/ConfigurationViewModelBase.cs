/*
 * Base for configuration view models, which carry a language id and write edits back through
 * Commit.
 */
namespace Privevex.Noah.ExternalComponents.ViewModel
{
    abstract class ConfigurationViewModelBase : ViewModelBase
    {
        public abstract void Commit();

        private int languageId;

        public int LanguageId
        {
            get { return languageId; }
            set { languageId = value; }
        }
    }
}
