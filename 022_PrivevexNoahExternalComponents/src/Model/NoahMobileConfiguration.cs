using System.Collections.Generic;

namespace Privevex.Noah.ExternalComponents.Model
{
    /// <summary>
    /// The mobile configuration of an office: the data center it is served from, the office
    /// settings and the apps offered.
    /// </summary>
    public class NoahMobileConfiguration
    {
        public ConfigurationValue<NoahMobileCloudDataCenter> DataCenter { get; set; } = new ConfigurationValue<NoahMobileCloudDataCenter>();
        public NoahMobileOfficeConfiguration Office { get; set; } = new NoahMobileOfficeConfiguration();
        public IList<NoahMobileApp> Apps { get; set; } = new List<NoahMobileApp>();
    }

    /// <summary>
    /// One configured value.
    /// </summary>
    public class ConfigurationValue<T>
    {
        public T Value { get; set; }
    }

    public class NoahMobileOfficeConfiguration
    {
        public ConfigurationValue<string> Alias { get; set; } = new ConfigurationValue<string>();
        public AccessLevel AccessLevel { get; set; }
        public NoahMobileContact Contact { get; set; } = new NoahMobileContact();
        public ConfigurationValue<bool> LAN { get; set; } = new ConfigurationValue<bool>();
        public NoahMobileLinks Links { get; set; } = new NoahMobileLinks();
    }

    public class NoahMobileContact
    {
        /// <summary>
        /// Null when the office has no support email.
        /// </summary>
        public NoahMobileEmail Email { get; set; }
    }

    /// <summary>
    /// The support address (Value) with the subject and body a new mail starts with.
    /// </summary>
    public class NoahMobileEmail : ConfigurationValue<string>
    {
        public string Subject { get; set; }
        public string Message { get; set; }
    }

    public class NoahMobileLinks
    {
        public NoahMobileUrls Urls { get; set; } = new NoahMobileUrls();
    }

    /// <summary>
    /// Urls.Link holds one link per NoahMobileOffice member, in the enum's order; WebLinks are the
    /// addresses tested for reachability.
    /// </summary>
    public class NoahMobileUrls
    {
        public NoahMobileLinkList Urls { get; set; } = new NoahMobileLinkList();
        public NoahMobileWebLinkList WebLinks { get; set; } = new NoahMobileWebLinkList();
    }

    public class NoahMobileLinkList
    {
        public List<NoahMobileLink> Link { get; set; } = new List<NoahMobileLink>();
    }

    public class NoahMobileLink
    {
        public string Url { get; set; }
    }

    public class NoahMobileWebLinkList
    {
        public List<NoahMobileWebLink> WebLink { get; set; } = new List<NoahMobileWebLink>();
    }

    public class NoahMobileWebLink
    {
        public string Address { get; set; }
    }

    /// <summary>
    /// The office pages a link can be opened for; the value is the index into Urls.Link.
    /// </summary>
    public enum NoahMobileOffice
    {
        Portal,
        Support,
        Privacy
    }
}
