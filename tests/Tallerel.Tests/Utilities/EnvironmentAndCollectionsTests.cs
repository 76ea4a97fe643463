/*
 * A mixed set of checks. Typed application settings are read in an application domain of their
 * own. Other checks cover MultiValueDictionary with and without duplicate values,
 * UpdateCollection's change events and the Min/Max-or-default queryable extensions. The last ones
 * cover Windows environment helpers run against Mono's registry, and the Interchange model types'
 * address rules and ToString formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using QuabeLio.Descriptors;
using Tallerel.Collections;
using Tallerel.Commons;
using Tallerel.Configuration;
using Tallerel.Interchange;
using Tallerel.Interchange.Messaging;
using Tallerel.Security;
using Tallerel.Utils;
using Xunit;

namespace Tallerel.Tests.Utilities
{
    public class EnvironmentAndCollectionsTests
    {
        /// <summary>
        /// Reads the settings in an application domain of its own: once System.Web has started in
        /// this one (the cache and HTTP context tests), the configuration is the web's.
        /// </summary>
        public class ConfigurationReader : MarshalByRefObject
        {
            public object[] Read()
            {
                // The key converts implicitly to int and reads the setting as it does so, and the
                // result must equal the typed GetSetting value.
                int maxRooms = new AppConfigurationKey<int>("MaxRooms");
                // The expected values show that a missing string setting reads as empty and a
                // missing typed setting yields the default passed in. They also show that ToString
                // gives the stored value rather than the key's default.
                return new object[]
                {
                    AppConfiguration.GetSetting<int>("MaxRooms"),
                    AppConfiguration.GetSetting(new AppConfigurationKey<TimeSpan>("BookingWindow")),
                    AppConfiguration.GetSetting("Owner"),
                    AppConfiguration.GetSetting("Missing"),
                    AppConfigurationKey<int>.GetConfigurationValue("Missing", 7),
                    maxRooms,
                    new AppConfigurationKey("Owner", "nobody").ToString(),
                };
            }
        }

        [Fact]
        public void AppConfigurationReadsTypedSettings()
        {
            var assembly = typeof(ConfigurationReader).Assembly;
            // The new domain uses the test assembly's own .config as its configuration file, so
            // the settings come from it rather than from whatever this domain has loaded.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = assembly.Location + ".config",
            };
            var domain = AppDomain.CreateDomain("configuration", null, setup);
            try
            {
                // ConfigurationReader derives from MarshalByRefObject, so this is a proxy and Read
                // runs inside the new domain; only the returned array crosses back.
                var reader = (ConfigurationReader)domain.CreateInstanceAndUnwrap(assembly.FullName, typeof(ConfigurationReader).FullName);
                Assert.Equal(new object[] { 12, TimeSpan.FromMinutes(90), "Facilities", "", 7, 12, "Facilities" }, reader.Read());
            }
            finally
            {
                // Unloading in finally frees the domain even when the assertion fails.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void MultiValueDictionaryModes()
        {
            var unique = new MultiValueDictionary<string, int>();
            unique.Add("a", 1);
            // In the default mode an equal value added twice is kept only once.
            unique.Add("a", 1);
            unique.Add("a", 2);
            Assert.Equal(new[] { 1, 2 }, unique["a"]);
            Assert.True(unique.ContainsValue("a", 2));
            Assert.False(unique.ContainsValue("b", 2));
            unique.Remove("a", 1);
            unique.Remove("a", 2);
            // Removing a key's last value removes the key as well.
            Assert.False(unique.ContainsKey("a"));

            var duplicates = new MultiValueDictionary<string, int>(ValueDuplication.DuplicateValuesAllowed);
            duplicates.Add("a", 1);
            duplicates.Add("a", 1);
            Assert.Equal(new[] { 1, 1 }, duplicates["a"]);
        }

        [Fact]
        public void UpdateCollectionRaisesChanged()
        {
            // Under the case-insensitive comparer the initial repeat of "a" collapses, leaving a
            // and b. Changed has no subscriber yet, so no event is recorded for these items.
            var collection = new UpdateCollection<string>(new[] { "a", "b", "a" }, StringComparer.OrdinalIgnoreCase);
            var changes = new List<string>();
            collection.Changed += (s, e) => changes.Add("+" + string.Join(",", e.AddedItems) + " -" + string.Join(",", e.RemovedItems));

            // "A" equals the existing "a" under the comparer, so nothing is added and no event
            // fires.
            collection.Add("A");
            collection.Add("c");
            Assert.True(collection.Remove("B"));
            Assert.False(collection.Remove("x"));
            // Update replaces the contents with the given set and reports only the difference in a
            // single event: c stays, d is added and a is removed.
            collection.Update(new[] { "c", "d" });
            // These items differ only in case, so nothing changes, no event fires and the
            // lowercase spellings stay.
            collection.Update(new[] { "C", "D" });
            Assert.Equal(new[] { "c", "d" }, collection);
            Assert.Equal(2, collection.Count);
            Assert.Contains("d", collection);
            collection.Clear();
            Assert.Empty(collection);
            // Traced events: adding c, removing B, the first Update, and Clear reporting both
            // items. The no-op Add of "A", the failed Remove of "x" and the case-only Update add
            // no entries.
            Assert.Equal(new[] { "+c -", "+ -B", "+d -a", "+ -c,d" }, changes);
            Assert.Throws<ArgumentNullException>(() => new UpdateCollection<string>(null, StringComparer.Ordinal));
        }

        [Fact]
        public void QueryableMinAndMaxOrDefault()
        {
            var numbers = new[] { 3, 1, 2 }.AsQueryable();
            Assert.Equal(1, numbers.MinOrDefault());
            Assert.Equal(3, numbers.MaxOrDefault());
            // An empty source returns the given default, or 0 when no default is passed.
            Assert.Equal(-1, new int[0].AsQueryable().MinOrDefault(-1));
            Assert.Equal(0, new int[0].AsQueryable().MaxOrDefault());
        }

        [Fact]
        public void WindowsEnvironmentUnderMono()
        {
            Assert.Equal(Environment.Version.Major + "." + Environment.Version.Minor, DotNetFrameworkHelper.GetDotNetFrameworkVersion());
            // Under Mono, elevation is expected to match running as root.
            Assert.Equal(Environment.UserName == "root", ProcessInfo.IsElevated);

            const string keyName = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl";
            // A unique process name keeps this value apart from values left by any other run.
            var process = "rooms-test-" + Guid.NewGuid().ToString("N") + ".exe";
            using (var root = Registry.CurrentUser.CreateSubKey(keyName))
            {
                using (var feature = root.CreateSubKey("FEATURE_BROWSER_EMULATION"))
                {
                    feature.SetValue(process, 11001, RegistryValueKind.DWord);
                }
                using (var other = root.CreateSubKey("FEATURE_GPU_RENDERING"))
                {
                    other.SetValue("another.exe", 1, RegistryValueKind.DWord);
                }
            }
            try
            {
                // Only the browser emulation value names this process, and the GPU value names
                // another executable. Exactly one feature must come back, with the process matched
                // by file name regardless of the directory in front of it.
                var features = InternetExplorerFeatureControl.GetFeaturesForProcess("/opt/app/" + process, null).ToList();
                var feature = Assert.Single(features);
                // Mono's registry keeps key names in lower case.
                Assert.Equal("FEATURE_BROWSER_EMULATION = 11001", feature.ToString(), ignoreCase: true);
                Assert.Equal(process, feature.ProcessName);
            }
            finally
            {
                // Only the value added for this process is deleted; the keys and the other
                // feature's value stay.
                using (var root = Registry.CurrentUser.OpenSubKey(keyName, true))
                {
                    root.OpenSubKey("FEATURE_BROWSER_EMULATION", true).DeleteValue(process);
                }
            }
        }

        [Fact]
        public void InterchangeRules()
        {
            var room = new ResourceDescription { ExchangeEmailAddress = "oak@rooms.example", ExchangeDistinguishedName = "/o=Rooms/cn=Oak", ExchangeEmailAliases = new[] { "Oak.Room@rooms.example" } };
            Assert.True(room.IsExchangeResource);
            // An email address alone is not enough; the distinguished name must be set too.
            Assert.False(new ResourceDescription { ExchangeEmailAddress = "oak@rooms.example" }.IsExchangeResource);
            // Alias matching ignores case.
            Assert.True(room.IsExchangeAlias("oak.room@ROOMS.example"));
            Assert.False(new ResourceDescription().IsExchangeAlias("oak@rooms.example"));
            // HasExchangeAddress matches the distinguished name or an alias, ignoring case, but
            // not the primary email address. An empty string gives false and null throws.
            Assert.True(room.HasExchangeAddress("/O=Rooms/CN=Oak"));
            Assert.True(room.HasExchangeAddress("oak.room@rooms.example"));
            Assert.False(room.HasExchangeAddress("oak@rooms.example"));
            Assert.False(room.HasExchangeAddress(""));
            Assert.Throws<ArgumentNullException>(() => room.HasExchangeAddress(null));

            var meeting = new MeetingMetaData { Id = 7, Subject = null, StartUtc = new DateTime(2024, 3, 5, 14, 0, 0), EndUtc = new DateTime(2024, 3, 5, 15, 0, 0), EwsId = "ews" };
            Assert.Empty(meeting.Participants);
            // A null Subject prints as empty quotes, the dates print in universal sortable form
            // with a trailing Z, and unset values print as nothing.
            Assert.Equal("[Id=7, Subject='', StartUtc=2024-03-05 14:00:00Z, EndUtc=2024-03-05 15:00:00Z, ICalUid=, EwsId=ews, OriginalOccurenceStartUtc=, IsDeleted=False]", meeting.ToString());

            var token = new ServiceHandshakeToken { AuthenticationMode = AuthenticationMode.Forms, Settings = new Dictionary<string, object> { { "a", 1 }, { "b", null } } };
            var text = token.ToString();
            Assert.StartsWith("[ServerVersion='', AuthenticationMode='Forms', Suspended='False', ", text);
            // Settings print as key:value pairs inside braces, and a null value prints as empty.
            Assert.EndsWith("Settings='{a:1, b:}']", text);
        }
    }
}
