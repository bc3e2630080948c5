using System.Net;

namespace Privevex.Noah.ExternalComponents.Model
{
    /// <summary>
    /// One app offered to the office's mobile users. Enabled and ForceUpdate may be unset (null).
    /// </summary>
    public class NoahMobileApp
    {
        public NoahMobileApp(int? days, bool? enabled, bool? forceUpdate, string id)
        {
            Days = days;
            Enabled = enabled;
            ForceUpdate = forceUpdate;
            Id = id;
        }

        public int? Days { get; set; }
        public bool? Enabled { get; set; }
        public bool? ForceUpdate { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// An app as the app list shows it: its localized name and status.
    /// </summary>
    public class NoahMobileAppWrapper : ViewModelBase
    {
        public NoahMobileAppWrapper(NoahMobileApp app)
        {
            App = app;
        }

        public NoahMobileApp App { get; private set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(); }
        }

        private string _status;
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(); }
        }
    }

    /// <summary>
    /// Localized texts of the app list.
    /// </summary>
    public static class NoahMobileAppExtensions
    {
        /// <summary>
        /// The app's display name in the language; the id itself where no text exists for it.
        /// </summary>
        public static string GetNameByLanguageId(this string appId, int languageId)
        {
            return Utility.GetText(appId, languageId);
        }

        public static string ToStatusByLanguageId(this bool enabled, int languageId)
        {
            return Utility.GetText(enabled ? "Enabled" : "Disabled", languageId);
        }
    }

    public static class HttpExtensions
    {
        /// <summary>
        /// True when the address answers a HEAD request with a success status; false for an empty
        /// or malformed address and for any failure to reach it.
        /// </summary>
        public static bool TestLink(string address)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "HEAD";
                request.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return (int)response.StatusCode < 400;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
