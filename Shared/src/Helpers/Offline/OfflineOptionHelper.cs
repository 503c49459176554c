/*
 * Chooses the offline entries for the hamburger menu from the configured offline mode: none for
 * NEVER, only a refresh entry for ONLY when data refresh is on, and for any other mode a setup
 * entry followed by an item with empty text and key.
 */
using Shared.Controls.Panels;
using Shared.Enums;
using Shared.Setup;
using System.Collections.Generic;

namespace Shared.Helpers.Offline
{
    public class OfflineOptionHelper
    {
        Settings settings;
        SettingsReader reader;

        public OfflineOptionHelper(Settings settings)
        {
            this.settings = settings;
            this.reader = new SettingsReader(settings);
        }

        public List<HamburgerMenuItem> GetHamburgerMenuItems() 
        {
            var retVal = new List<HamburgerMenuItem>();

            if (reader.OfflineMode == Enums.OfflineMode.NEVER)
                return retVal;

            if (reader.OfflineMode == Enums.OfflineMode.ONLY) {
                if(reader.OfflineDataRefresh) {
                    retVal.Add(new HamburgerMenuItem("OFFLINE REFRESH", "offline refresh"));
                }
                return retVal;
            }

            retVal.Add(new HamburgerMenuItem("OFFLINE SETUP", "offline"));


            if (retVal.Count > 0)
                retVal.Add(new HamburgerMenuItem("", ""));

            return retVal;

        }
    }
}
