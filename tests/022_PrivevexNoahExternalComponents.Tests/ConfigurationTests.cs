/*
 * Checks the external components' configuration types and view models. It covers XML round trips
 * of the audiogram and print settings, GenericComparer sorting, CountryList description
 * shortening, and the Noah Mobile view models. The mobile view models share one in-memory service
 * built by Mobile() and are expected to write to it only on Commit. The final test checks that
 * link info is shown only while a local HTTP listener answers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Privevex.Noah.ExternalComponents.Interfaces;
using Privevex.Noah.ExternalComponents.Model;
using Privevex.Noah.ExternalComponents.View.Windows;
using Privevex.Noah.ExternalComponents.ViewModel;
using Xunit;

namespace Privevex.Noah.ExternalComponents.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Serialises to a string and deserialises with the same XmlSerializer, so only what XML
        /// serialisation keeps survives.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var sw = new StringWriter();
            serializer.Serialize(sw, value);
            return (T)serializer.Deserialize(new StringReader(sw.ToString()));
        }

        [Fact]
        public void AudiogramAndPrintConfigurations_SerialiseAndLoad()
        {
            var controls = new AudiogramControlsCnf
            {
                ActiveSimpleTestType = SimpleTestType.UCL,
                ComplexTestTypes = new List<ComplexTestType> { ComplexTestType.PURETONE },
                AudiogramChartSettings = new AudiogramChartSettingsModel
                {
                    IsInsertPhonesSelected = false,
                    PureToneGraphSettings = new GraphSettingsModel { MaxYValue = 130, XAxisLocation = AudiogramChartControl.XAxisLocation.Bottom, IsTableMode = true },
                    PureToneTestTypeSettings = new ObservableCollection<TestTypeSettingsModel> { new TestTypeSettingsModel { BasicTestType = aBasicTestType.btAC, Notation = "AC", LeftSymbol = CurveMarkers.cross } }
                }
            };
            // 1031 is only carried through as the LCID and is checked unchanged on the way back.
            AudiogramCnf cnf = RoundTrip(new AudiogramCnf(1031, new AudiogramModuleCnf { IsTestDataForSpeechExpanded = true }, controls));

            Assert.Equal(1031, cnf.LCID);
            Assert.True(cnf.ModuleCnf.IsTestDataForSpeechExpanded);
            Assert.Equal(SimpleTestType.UCL, cnf.ControlsCnf.ActiveSimpleTestType);
            Assert.False(cnf.ControlsCnf.AudiogramChartSettings.IsInsertPhonesSelected);
            GraphSettingsModel graph = cnf.ControlsCnf.AudiogramChartSettings.PureToneGraphSettings;
            Assert.Equal(130, graph.MaxYValue);
            Assert.Equal(AudiogramChartControl.XAxisLocation.Bottom, graph.XAxisLocation);
            // IsTableMode was set true but is expected false after the round trip, so the
            // serialised form does not carry it.
            Assert.False(graph.IsTableMode);
            TestTypeSettingsModel ac = cnf.ControlsCnf.AudiogramChartSettings.PureToneTestTypeSettings.Single();
            Assert.Equal("AC", ac.Notation);
            // Likewise LeftSymbol, set to cross, is expected back as CurveMarkers.None.
            Assert.Equal(CurveMarkers.None, ac.LeftSymbol);

            PrintConfigurationGlobal print = RoundTrip(new PrintConfigurationGlobal("Patient", "Name",
                new[] { new PrintConfigurationComboSelection(PatientMemberName.BirthDate, "Born") }));
            Assert.Equal("Patient", print.PatientNameLabel);
            Assert.Equal(PatientMemberName.BirthDate, print.ComboboxSelection.Single().MemberName);
            Assert.Equal("Born", print.ComboboxSelection.Single().AlternativeText);
            // The global audiogram configuration keeps its LCID through the round trip even with
            // an empty print configuration.
            Assert.Equal(7, RoundTrip(new AudiogramCnfGlobal(7, new AudiogramPrintCnf())).LCID);
        }

        [Fact]
        public void GenericComparer_SortsByTheNamedColumn()
        {
            var list = new List<Plancode> { new Plancode { CountryCode = "DK" }, new Plancode { CountryCode = "AT" }, new Plancode { CountryCode = null }, new Plancode { CountryCode = "US" } };
            // Sorts descending by the CountryCode property, named as a string.
            list.Sort(new GenericComparer<Plancode>("CountryCode", GenericComparer<Plancode>.SortOrder.Descending));

            // The expected order puts null after every real code.
            Assert.Equal(new[] { "US", "DK", "AT", null }, list.Select(p => p.CountryCode));
        }

        [Fact]
        public void CountryList_ShortensTwoLetterCountries()
        {
            var countries = new CountryList<Plancode>();
            // The code has a trailing space, yet it still counts as two letters, so the code
            // prefix is removed from the description.
            countries.Add(new Plancode { CountryCode = "DK ", Description = "DK Denmark" });
            countries.Add(new Plancode { CountryCode = "EU-1", Description = "EU-1 Europe" });

            // A four-character code such as EU-1 keeps its description unchanged.
            Assert.Equal(new[] { "Denmark", "EU-1 Europe" }, countries.Select(c => c.Description));
        }

        /// <summary>
        /// A minimal service that only holds a configuration object, which the view models under
        /// test read and write.
        /// </summary>
        private class Service : INoahMobileConfigurationService
        {
            public NoahMobileConfiguration Configuration { get; } = new NoahMobileConfiguration();
        }

        private static Service Mobile()
        {
            var service = new Service();
            NoahMobileConfiguration c = service.Configuration;
            // The data center is set to America, which the alias view model shows as US.
            c.DataCenter.Value = NoahMobileCloudDataCenter.America;
            c.Office.Alias.Value = "clinic";
            c.Office.AccessLevel = AccessLevel.Limited;
            c.Office.LAN.Value = true;
            c.Office.Contact.Email = new NoahMobileEmail { Value = "help@clinic.test", Subject = "Help" };
            // Two apps whose later Enabled values the app list is expected to report as Disabled
            // and Enabled.
            c.Apps.Add(new NoahMobileApp(30, true, false, "Scheduler"));
            c.Apps.Add(new NoahMobileApp(7, null, true, "Journal"));
            return service;
        }

        [Fact]
        public void MobileConfigurationViewModels_LoadAndCommit()
        {
            Service service = Mobile();
            NoahMobileOfficeConfiguration office = service.Configuration.Office;

            // Each Commit copies the view model's access level into the office configuration, in
            // both directions.
            var access = new NoahMobileAccessLevelConfigurationViewModel(service) { AccessLevel = AccessLevel.Full };
            access.Commit();
            Assert.Equal(AccessLevel.Full, office.AccessLevel);
            access.AccessLevel = AccessLevel.Limited;
            access.Commit();
            Assert.Equal(AccessLevel.Limited, office.AccessLevel);

            var alias = new NoahMobileAliasViewModel(service);
            Assert.Equal("US", alias.LocalizedSelectedDataCenter);
            alias.Alias = "new-clinic";
            // Choosing EU maps back to the Europe data center on Commit.
            alias.LocalizedSelectedDataCenter = "EU";
            alias.Commit();
            Assert.Equal(NoahMobileCloudDataCenter.Europe, service.Configuration.DataCenter.Value);
            Assert.Equal("new-clinic", office.Alias.Value);

            var lan = new NoahMobileLanConfigurationViewModel(service);
            // Initially true because Mobile() set LAN to true.
            Assert.True(lan.IsNoahMobileLanEnabled);
            lan.IsNoahMobileLanEnabled = false;
            lan.Commit();
            Assert.False(office.LAN.Value);

            var contact = new NoahMobileContactViewModel(service);
            Assert.Equal("help@clinic.test", contact.SupportEmail);
            contact.SupportEmail = "desk@clinic.test";
            contact.Commit();
            Assert.Equal("desk@clinic.test", office.Contact.Email.Value);
            // With Email removed, constructing and committing a contact view model must not throw;
            // there is no assertion beyond that.
            office.Contact.Email = null;
            new NoahMobileContactViewModel(service).Commit();

            var apps = new NoahMobileAppConfigurationViewModel(service);
            NoahMobileApp original = service.Configuration.Apps[0];
            // The view model works on copies of the apps, so the original stays enabled until
            // Commit.
            apps.Apps[0].Enabled = false;
            apps.Apps[1].Enabled = true;
            Assert.True(original.Enabled);
            apps.Commit();
            Assert.False(service.Configuration.Apps[0].Enabled);

            var list = new NoahMobileAppListViewModel(service);
            list.LoadApps();
            // Set after LoadApps; the status texts are checked in English.
            list.LanguageId = 1033;
            Assert.Equal(new[] { "Scheduler", "Journal" }, list.Apps.Select(a => a.Name));
            // Reflects the Commit above: the first app was disabled, the second enabled.
            Assert.Equal(new[] { "Disabled", "Enabled" }, list.Apps.Select(a => a.Status));
        }

        [Fact]
        public void LinkViewModel_ShowsLinkInfoOnlyWhenTheSiteAnswers()
        {
            Service service = Mobile();
            // Binding to port 0 and stopping again yields a free port to put in the link.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            service.Configuration.Office.Links.Urls.WebLinks.WebLink.Add(new NoahMobileWebLink { Address = "http://127.0.0.1:" + port + "/" });
            var link = new NoahMobileLinkViewModel(service);

            // Nothing listens on the port yet, so link info is hidden.
            Assert.False(link.IsLinkInfoVisible);

            using (var http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                // Answers one request with 200 in the background while the property is read.
                var answer = System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext ctx = http.GetContext();
                    ctx.Response.StatusCode = 200;
                    ctx.Response.Close();
                });
                // The property checks the site again on each read, so it now sees the answer.
                Assert.True(link.IsLinkInfoVisible);
                // Waits for the handler to finish before the listener is disposed.
                answer.Wait();
            }
        }
    }
}
