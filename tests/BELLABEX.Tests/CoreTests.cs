/*
 * Tests Settings and SettingsReader without driving any screens. NewPhone points Platform at a
 * fresh temporary folder and clears the cached Settings.Instance, so every test starts with no
 * saved settings. WithParameter builds unsaved Settings holding one configuration parameter. The
 * tests cover saving and reloading the settings file, how the offline mode parameter is read and
 * governs IsOffline, the home screen value, and the JSON property names of the order requests.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using AirServices.DTO.Requests;
using Phone;
using Shared.Enums;
using Customer = Shared.Ordering.Auxiliary.Customer;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Architects;
using Shared.Setup;
using Shared.Setup.Config.Properties;
using Xunit;

namespace BELLABEX.Tests
{
    public class CoreTests
    {
        static string NewPhone()
        {
            // The GUID in the name gives each call a folder no other test uses.
            string folder = Path.Combine(Path.GetTempPath(), "bellabex-core-" + Guid.NewGuid().ToString("N"));
            Platform.Init(folder);
            // Clearing runs after Init, so whatever it removes belongs to the new, empty folder,
            // and the next Instance read starts fresh.
            Platform.RunOnMainThread(() => Settings.Instance = null);
            return folder;
        }

        static Settings WithParameter(string key, string value)
        {
            var settings = new Settings();
            settings.Configuration.Parameters.Add(new Parameter { Key = key, Value = value });
            return settings;
        }

        [Fact]
        public void SavedSettingsAreReadBackFromTheDataFolderAndClearingThemDeletesTheFile()
        {
            string folder = NewPhone();
            Platform.RunOnMainThread(() =>
            {
                Settings settings = Settings.Instance;
                Assert.False(settings.Activated);
                settings.User.SupplierCode = "9110";
                settings.User.SetProperty("User", "UserId", "1001");
                settings.Configuration.Parameters.Add(new Parameter { Key = "Offline Mode", Value = "always" });
                settings.Offline.InOfflineMode = true;
                // Save writes settings_v2.xml into the folder, which the reload below reads back.
                settings.Save();
            });

            NewPhone();                    // another folder drops the cached settings...
            Platform.Init(folder);         // ...and the phone starts again on the first one
            Platform.RunOnMainThread(() =>
            {
                Settings read = Settings.Instance;
                // Activated was never set directly, so true here comes from the user data that was
                // saved.
                Assert.True(read.Activated);
                Assert.Equal("1001", read.UserPropertyValue("UserId"));
                // The saved value "always" reads back as ALWAYS, so case is ignored. This is the
                // Legacy OfflineMode enum, not the Shared.Enums one the theory uses.
                Assert.Equal(Shared.Legacy.Enums.OfflineMode.ALWAYS, read.OfflineMode);
                Assert.True(read.Offline.InOfflineMode);

                // Setting null does more than drop the cache: the next lines show that it deletes
                // settings_v2.xml and that the following Instance is not activated.
                Settings.Instance = null;
                Assert.False(File.Exists(Path.Combine(folder, "settings_v2.xml")));
                Assert.False(Settings.Instance.Activated);
            });
        }

        /// <summary>
        /// With no parameter the mode is TOGGLE, and the unknown "simple" also falls back to
        /// TOGGLE. Both the key and the value match regardless of case.
        /// </summary>
        [Theory]
        [InlineData(null, OfflineMode.TOGGLE, true)]
        [InlineData("ONLY", OfflineMode.ONLY, true)]
        [InlineData("simple", OfflineMode.TOGGLE, true)]
        [InlineData("never", OfflineMode.NEVER, false)]
        [InlineData("Always", OfflineMode.ALWAYS, true)]
        public void TheOfflineModeComesFromItsParameterAndDecidesWhetherTheToggleCounts(string value, OfflineMode mode, bool offlineWhenToggledOn)
        {
            NewPhone();
            Settings settings = value == null ? new Settings() : WithParameter("OFFLINE MODE", value);
            Assert.Equal(mode, new SettingsReader(settings).OfflineMode);

            // Turning the toggle on reads back true in every mode but NEVER. Turning it off still
            // reads true for ONLY and ALWAYS, so only TOGGLE and NEVER actually go offline and
            // online with the toggle.
            settings.IsOffline = true;
            Assert.Equal(offlineWhenToggledOn, settings.IsOffline);
            settings.IsOffline = false;
            Assert.Equal(mode != OfflineMode.TOGGLE && mode != OfflineMode.NEVER, settings.IsOffline);
        }

        [Fact]
        public void TheHomeScreenIsLowercasedAndDefaultsWhenBlank()
        {
            NewPhone();
            // "Dashboard" comes back as "dashboard", and an empty value gives "default".
            Assert.Equal("dashboard", new SettingsReader(WithParameter("homescreen", "Dashboard")).HomeScreen);
            Assert.Equal("default", new SettingsReader(WithParameter("homescreen", "")).HomeScreen);
        }

        [Fact]
        public void AnOrderIsSentWithThePascalCaseNamesTheServerReads()
        {
            NewPhone();
            var settings = new Settings();
            settings.User.SupplierCode = "9110";
            settings.User.SetProperty("User", "UserId", "1001");
            var architect = new HeaderArchitect();
            architect.Customers.Add(new Customer { Number = "C100" });
            var order = new Order(settings.User, architect);
            var item = new Item(order, "12345") { Qty = 3 };

            // The request is serialized and then parsed as a JsonNode, so the names are checked
            // exactly as written, in PascalCase.
            var header = JsonNode.Parse(Shared.Serializers.JSON.Serialize(new SendOrderRequest { User = settings.User, Order = new OrderPackage(order) }));
            Assert.Equal("9110", (string)header["User"]["SupplierCode"]);
            Assert.Equal(settings.User.DeviceId, (string)header["User"]["DeviceId"]);
            // The UserId property set above is expected as the first Key/Value pair in Properties.
            Assert.Equal("UserId", (string)header["User"]["Properties"][0]["Key"]);
            Assert.Equal("1001", (string)header["User"]["Properties"][0]["Value"]);
            Assert.Equal(order.Key, (string)header["Order"]["Key"]);
            Assert.Equal("C100", (string)header["Order"]["Customers"][0]["Number"]);

            // The lines travel in a separate request, tied to the order only by OrderKey.
            var lines = JsonNode.Parse(Shared.Serializers.JSON.Serialize(new SendItemRequest { User = settings.User, OrderKey = order.Key, Items = new() { new ItemPackage(item) } }));
            Assert.Equal(order.Key, (string)lines["OrderKey"]);
            Assert.Equal("12345", (string)lines["Items"][0]["Number"]);
            // The quantity is a JSON number, so it is read as a double. A new item is sent with
            // Deleted false.
            Assert.Equal(3, (double)lines["Items"][0]["Qty"]);
            Assert.False((bool)lines["Items"][0]["Deleted"]);
        }
    }
}
