/*
 * Turns the key/value parameters in a Settings object's Configuration into typed application
 * settings, each exposed as a read-only property with its own default. Every property goes through
 * getParameterValue or hasParameterKey, which scan Configuration.Parameters for the first entry
 * whose key matches case-insensitively, so nothing is cached and each read sees the current list.
 * Missing or empty values fall back to a default: most flags become false, most camera numbers -1,
 * the plain colors null, and the component, prebook and history colors fixed, resource or darkened
 * colors. Some text settings tell an absent key apart from one set to empty. DeviceVersion reads
 * its version-check settings through this class.
 */
using Shared.Enums;
using Shared.Setup.Config.Properties;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Shared.Setup
{

    /// <summary>
    /// Keeps only a reference to the Settings passed in and reads from it; it never copies or
    /// writes the configuration.
    /// </summary>
    public class SettingsReader
    {

        /// <summary>
        /// Names for the OfflineMode values that callers compare against.
        /// </summary>
        public static class OfflineModeType
        {
            /// <summary>
            /// Alias for OfflineMode.ONLY; the OfflineMode property returns ONLY when the "offline
            /// mode" parameter reads "only" in any letter case.
            /// </summary>
            public const OfflineMode OfflineOnly = OfflineMode.ONLY;
        }

        /// <summary>
        /// Shared with the caller; Configuration, Parameters and Assets must be non-null, because
        /// every lookup enumerates them directly.
        /// </summary>
        Settings settings;
        public SettingsReader(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns the same Settings instance given to the constructor, not a copy.
        /// </summary>
        public Settings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// this is for testing if the key has a configured ARG or not
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool hasParameterKey(string key)
        {
            // Both sides are lowercased, so "Web Ping URL" and "web ping url" are the same key. An
            // entry with an empty value still counts as present, which lets callers tell an empty
            // setting from a missing one.
            if (settings.Configuration.Parameters.FirstOrDefault(x => x.Key.ToLower() == key.ToLower()) != null)
            {
                return true;
            }
            return false;
        }

        private string getParameterValue(string key)
        {
            // Only the first matching entry counts, so a key listed twice uses its earlier value.
            // A missing key yields null, and a present key may still yield null or an empty
            // string.
            Parameter result = settings.Configuration.Parameters.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
            if (result != null)
            {
                return result.Value;
            }
            return null;
        }

        /********************* ACCESSORS *******************/

        public string ClientName
        {
            get
            {
                string parmKey = "client name";
                string parmValue = getParameterValue(parmKey);

                // Both an absent and an empty parameter fall back to the fixed default name below;
                // any other value is returned with its case kept.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }

                return "BELLABEX";
            }
        }

        public string ClientLogo
        {
            get
            {
                string parmKey = "logo";
                // Looks in Assets, not Parameters. Only the asset key is lowercased, because the
                // literal it is compared with is already lowercase; the first asset keyed "logo"
                // in any case wins.
                Shared.Setup.Config.Properties.Asset result = settings.Configuration.Assets.FirstOrDefault(x => x.Key.ToLower() == parmKey);
                // Returns an empty path, not null, when no logo asset exists; a found asset's
                // FilePath is returned as stored.
                if (result == null) return "";
                return result.FilePath;
            }
        }

        public string HomeScreen
        {
            get
            {
                string parmKey = "homescreen";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Lowercased so callers compare against lowercase names; e.g. "Default"
                    // becomes "default", the same as the fallback.
                    return parmValue.ToLower();
                }

                return "default";
            }
        }

        public string WebUrlToPing
        {
            get
            {
                string parmKey = "web ping url";
                // Three outcomes: an absent key gives the fixed default URL, a key present with an
                // empty value gives an empty string, and any other value is returned lowercased.
                // So an empty entry switches the default off instead of restoring it.
                if (hasParameterKey(parmKey) == false)
                {
                    return "http://www.google.com";
                }
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue.ToLower();
                }

                return "";
            }
        }

        public string SafeModeURL
        {
            get
            {
                string parmKey = "safe mode url";
                string parmValue = getParameterValue(parmKey);

                // An absent or empty value gives an empty string rather than null, so callers can
                // test the result with string.IsNullOrEmpty without a null check.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue.ToLower();
                }

                return "";
            }
        }

        public string SafeModeUser
        {
            get
            {
                string parmKey = "safe mode user";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue.ToLower();
                }

                return "";
            }
        }

        public string SafeModePass
        {
            get
            {
                string parmKey = "safe mode pass";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue.ToLower();
                }

                return "";
            }
        }

        public string OfflineURL
        {
            get
            {
                string parmKey = "offline url";
                string parmValue = getParameterValue(parmKey);

                // Same rule as the safe-mode strings: lowercased when set, an empty string when
                // absent or empty.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue.ToLower();
                }

                return "";
            }
        }

        public OfflineMode OfflineMode
        {
            get
            {
                // The switch below assigns mode on every branch, so TOGGLE here only matters if a
                // branch is removed.
                OfflineMode mode = OfflineMode.TOGGLE;

                string parmKey = "offline mode";
                // A missing value becomes an empty string before lowercasing, so it reaches the
                // default branch instead of throwing; matching ignores case, e.g. "Always" gives
                // ALWAYS.
                switch ((getParameterValue(parmKey) ?? "").ToLower())
                {
                    case "always":
                        mode = OfflineMode.ALWAYS;
                        break;
                    case "toggle":
                        mode = OfflineMode.TOGGLE;
                        break;
                    case "never":
                        mode = OfflineMode.NEVER;
                        break;
                    case "only":
                        mode = OfflineMode.ONLY;
                        break;
                    // "simple" has no mode of its own and is read as TOGGLE, the same as an
                    // unknown or missing value.
                    case "simple":
                        mode = OfflineMode.TOGGLE;
                        break;
                    default:
                        mode = OfflineMode.TOGGLE;
                        break;
                }

                return mode;
            }
        }

        public bool OfflineCustomerSelect
        {
            get
            {
                string parmKey = "offline customer select";
                string parmValue = getParameterValue(parmKey);
                // Absent or empty is false; any other text is handed to Converters.Change.ToBool,
                // and the empty check means that converter never receives null or an empty string.
                // The other offline flags below follow the same pattern.
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineDataRefresh
        {
            get
            {
                string parmKey = "offline data refresh";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineUpdateAfterSend
        {
            get
            {
                string parmKey = "offline update after send";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineDebugLog
        {
            get
            {
                string parmKey = "offline debug log";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public int OfflineOldAgeMintues
        {
            get
            {
                string parmKey = "offline data old age";
                string parmValue = getParameterValue(parmKey);
                // Returns 0 when unset; a set value goes through Converters.Change.ToInt32 with no
                // range check here.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                return 0;
            }
        }

        public bool OfflineAssets
        {
            get
            {
                string parmKey = "offline assets";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineAutoPull
        {
            get
            {
                // "offline auto" is a prefix of "offline auto online" and "offline auto prompt",
                // but lookup uses whole-key equality, so the three settings stay separate.
                string parmKey = "offline auto";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineAutoPullOnline
        {
            get
            {
                string parmKey = "offline auto online";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineAutoPrompt
        {
            get
            {
                string parmKey = "offline auto prompt";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public int OfflinePullFrequencyMinutes
        {
            get
            {
                string parmKey = "offline frequency";
                string parmValue = getParameterValue(parmKey);
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                // Returns -1, not 0, when the frequency is unset, so an unset frequency can be
                // told apart from a configured 0 minutes.
                return -1;
            }
        }

        public bool OfflinePreventsSync
        {
            get
            {
                string parmKey = "offline prevents sync";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool OfflineStopPostSend
        {
            get
            {
                string parmKey = "offline stop post send";
                string parmValue = getParameterValue(parmKey);
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public string NoConnectionWithDataMessage
        {
            get
            {
                string parmKey = "no connection with data message";
                // Passes the raw value through: null when the key is absent, possibly empty when
                // present, and never lowercased, unlike the URL settings.
                return getParameterValue(parmKey);
            }
        }

        public string NoConnectionNoDataMessage
        {
            get
            {
                string parmKey = "no connection no data message";
                // Same raw pass-through as the with-data message: null when absent, case kept.
                return getParameterValue(parmKey);
            }
        }

        public bool ArchiveDBOnSend
        {
            get
            {
                string parmKey = "archive db on send";
                string parmValue = getParameterValue(parmKey);
                // False when unset; the cleanup period below has its own key and applies whatever
                // this flag holds.
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public int ArchiveDBCleanupDays
        {
            get
            {
                string parmKey = "archive db cleanup days";
                string parmValue = getParameterValue(parmKey);
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                // Keeps 60 days when unset; any non-empty value is converted with ToInt32 and used
                // instead.
                return 60;
            }
        }

        public bool KeepPinFieldEmpty
        {
            get
            {
                string parmKey = "keep pin empty";
                string parmValue = getParameterValue(parmKey);
                // False unless the parameter is set to a value ToBool reads as true.
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public int CameraFrameHeight
        {
            get
            {
                string parmKey = "CAMERA FRAME HEIGHT";
                // The uppercase key is lowercased here and getParameterValue lowercases it again,
                // so "camera frame height" matches in any case.
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                // -1 marks the value as unset; most camera values that follow use the same
                // convention.
                return -1; // default
            }
        }

        public int CameraReadHeight
        {
            get
            {
                string parmKey = "CAMERA READ HEIGHT";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public float CameraMarginLeft
        {
            get
            {
                string parmKey = "CAMERA READ MARGIN LEFT";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Converted with ToFloat rather than ToInt32, so the margin settings come back
                    // as floats; unset gives -1.
                    return Converters.Change.ToFloat(parmValue);
                }

                return -1; // default
            }
        }

        public float CameraMarginRight
        {
            get
            {
                string parmKey = "CAMERA READ MARGIN RIGHT";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToFloat(parmValue);
                }

                return -1; // default
            }
        }

        public float CameraMarginTop
        {
            get
            {
                string parmKey = "CAMERA READ MARGIN TOP";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToFloat(parmValue);
                }

                return -1; // default
            }
        }

        public float CameraMarginBottom
        {
            get
            {
                string parmKey = "CAMERA READ MARGIN BOTTOM";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToFloat(parmValue);
                }

                return -1; // default
            }
        }

        public float CameraTargetRadius
        {
            get
            {
                string parmKey = "CAMERA TARGET RADIUS";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Float like the margins; -1 when unset.
                    return Converters.Change.ToFloat(parmValue);
                }

                return -1; // default
            }
        }

        public CameraScan.ScanConfigurationQuality CameraQuality
        {
            get
            {
                string parmKey = "CAMERA CAMERA QUALITY";
                // The uppercase key is passed as is; getParameterValue lowercases both sides, so
                // it still matches.
                string parmValue = getParameterValue(parmKey);
                if (string.IsNullOrEmpty(parmValue))
                {
                    // Tried only when the first key is absent or empty; if both are set, the first
                    // key's value wins.
                    parmKey = "CAMERA VIEW QUALITY";
                    parmValue = getParameterValue(parmKey);
                }

                if (string.IsNullOrEmpty(parmValue))
                {
                    // Neither key set: returns None rather than a numeric quality.
                    return CameraScan.ScanConfigurationQuality.None; // default
                }

                int intValue = 0;
                // TryParse leaves intValue at 0 when the text is not an integer, so it falls into
                // the check below.
                int.TryParse(parmValue, out intValue);
                // Values below 1 are replaced by 2: e.g. "abc", "0" and "-5" all become quality 2,
                // while "3" is cast straight to quality 3. Numbers above the enum's named members
                // are not checked and are cast as they are.
                if (intValue < 1)
                {
                    intValue = 2;
                }
                return (CameraScan.ScanConfigurationQuality)intValue;
            }
        }

        public int CameraPureBarcode
        {
            get
            {
                string parmKey = "CAMERA PURE BARCODE";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Kept as an int rather than a bool, so callers can tell unset (-1) from an
                    // explicit value.
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraTryHarder
        {
            get
            {
                string parmKey = "CAMERA TRY HARDER";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraFocusMode
        {
            get
            {
                string parmKey = "CAMERA FOCUS MODE";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public string CameraLengths
        {
            get
            {
                string parmKey = "CAMERA SCAN LENGTHS";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Lowercased when set; unset gives null, unlike the scan-engine settings,
                    // which give an empty string.
                    return parmValue.ToLower();
                }

                return null; // default
            }
        }

        public int CameraScanMinimumLength
        {
            get
            {
                string parmKey = "camera scan minimum length";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraScanRedundancy
        {
            get
            {
                string parmKey = "camera scan redundancy";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public bool CameraScanEnabled
        {
            get
            {
                string parmKey = "camera scan enabled";
                string parmValue = getParameterValue(parmKey);

                // Defaults to true: an absent or empty entry enables scanning, and only a value
                // that ToBool reads as false turns it off.
                return string.IsNullOrEmpty(parmValue) || Converters.Change.ToBool(parmValue);
            }
        }

        public string CameraScanEngine
        {
            get
            {
                string parmKey = "camera scan engine";
                string parmValue = getParameterValue(parmKey);

                // An absent or empty engine gives an empty string; a set value is lowercased, e.g.
                // "Fast" becomes "fast".
                if (string.IsNullOrEmpty(parmValue))
                {
                    return ""; // default
                }

                return parmValue.ToLower();
            }
        }

        public string CameraScanEngineFlag
        {
            get
            {
                string parmKey = "camera scan engine flag";
                string parmValue = getParameterValue(parmKey);

                // Same rule as the engine name: an empty string when unset, lowercased otherwise.
                if (string.IsNullOrEmpty(parmValue))
                {
                    return ""; // default
                }

                return parmValue.ToLower();
            }
        }

        public string ScanEngineLicenseKey
        {
            get
            {
                string parmKey = "scan engine license key";
                string parmValue = getParameterValue(parmKey);

                if (string.IsNullOrEmpty(parmValue))
                {
                    return ""; // default
                }

                // Unlike the engine name and flag, the license key is returned with its case kept;
                // unset gives an empty string.
                return parmValue;
            }
        }

        public double CameraInterscanDelay
        {
            get
            {
                string parmKey = "camera interscan delay";
                string parmValue = getParameterValue(parmKey);

                // Falls back to "camera read interval" when "camera interscan delay" is absent or
                // empty; e.g. only "camera read interval" = "500" gives 500.
                if (string.IsNullOrEmpty(parmValue))
                {
                    parmKey = "camera read interval";
                    parmValue = getParameterValue(parmKey);
                }

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Converted with ToInt32 and widened to double, so the delay is a whole
                    // number; -1 when neither key is set.
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public double CameraRepeatDelay
        {
            get
            {
                string parmKey = "camera repeat delay";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Also converted with ToInt32 and widened to double; -1 when unset.
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public string CameraCharacterSet
        {
            get
            {
                string parmKey = "CAMERA CHAR SET";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Returned with its case kept, unlike the format list below, which is
                    // lowercased; null when unset.
                    return parmValue;
                }

                return null; // default
            }
        }

        public string CameraPossibleFormats
        {
            get
            {
                // example: "code93-code128-code39-ean8pre2-ean13pre2-upcapre2:1-upcepre2:1"

                string parmKey = "CAMERA FORMATS";
                string parmValue = getParameterValue(parmKey.ToLower());

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Lowercased before return, so any uppercase in the configured list is lost;
                    // null when unset.
                    return parmValue.ToLower();
                }

                return null; // default
            }
        }

        public int CameraCode39Extended
        {
            get
            {
                string parmKey = "camera code39 extended";
                string parmValue = getParameterValue(parmKey);

                // Like the other code-set options below, an int with -1 for unset instead of a
                // bool, so an explicit 0 stays distinct from no setting.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraCode39Relaxed
        {
            get
            {
                string parmKey = "camera code39 relaxed";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraAssume39CD
        {
            get
            {
                string parmKey = "camera code39 assume cd";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraCodabarSE
        {
            get
            {
                string parmKey = "camera codabar start end";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraAssumeGS1
        {
            get
            {
                string parmKey = "camera assume gs1";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public int CameraAssumeMSICD
        {
            get
            {
                string parmKey = "camera assume msi cd";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }

                return -1; // default
            }
        }

        public bool DashSendMultiple
        {
            get
            {
                string parmKey = "dash send multiple";
                string parmValue = getParameterValue(parmKey);
                // False unless set to a value ToBool reads as true.
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public Color? BackcolorDark
        {
            get
            {
                string parmKey = "backcolor dark";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Color.FromHex parses the configured hex string; an absent or empty value
                    // returns null, leaving the fallback color to the caller.
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? BackcolorLight
        {
            get
            {
                string parmKey = "backcolor light";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? InputSelectedBackground
        {
            get
            {
                string parmKey = "input selected color";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? FontcolorDark
        {
            get
            {
                string parmKey = "fontcolor dark";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? FontcolorLight
        {
            get
            {
                string parmKey = "fontcolor light";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? UOM1Color
        {
            get
            {
                string parmKey = "uom1 color";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Like the other plain colors, null when unset, so each unit-of-measure color
                    // is optional.
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? UOM2Color
        {
            get
            {
                string parmKey = "uom2 color";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        public Color? UOM3Color
        {
            get
            {
                string parmKey = "uom3 color";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }

                return null;
            }
        }

        /// <summary>
        /// Halves red, green and blue, which in Xamarin.Forms run from 0 to 1; e.g. (0.8, 0.6, 0.4)
        /// becomes (0.4, 0.3, 0.2). The three-argument constructor makes a fully opaque color, so
        /// any transparency in the input is dropped.
        /// </summary>
        private Color darkenColor(Color? color)
        {
            if (!color.HasValue)
            {
                // A missing color darkens to black.
                return Color.Black;
            }
            return new Color(
                color.Value.R / 2,
                color.Value.G / 2,
                color.Value.B / 2);
        }

        public double TileButtonCornerRadius
        {
            get
            {
                string parmKey = "tile button corner radius";
                // Default radius used when the parameter is absent or empty.
                double radius = 3;
                string parmValue = getParameterValue(parmKey);
                if (!string.IsNullOrEmpty(parmValue))
                {
                    // TryParse sets radius to 0 when parsing fails, so "abc" yields 0, not 3; only
                    // an absent or empty value keeps the default 3.
                    double.TryParse(parmValue, out radius);
                }
                return radius;
            }
        }

        public Color? ComponentBackcolor
        {
            get
            {
                string parmKey = "component backcolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Unlike the plain colors above, this never returns null: unset gives light gray.
                return Color.LightGray;
            }
        }

        public Color? ComponentBordercolor
        {
            get
            {
                string parmKey = "component bordercolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Derived from ComponentBackcolor, so setting only the backcolor also changes the
                // border; with the light gray default, about 0.83 per channel becomes about 0.41.
                return darkenColor(ComponentBackcolor);
            }
        }

        public Color? ComponentForecolor
        {
            get
            {
                string parmKey = "component forecolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                return Color.Black;
            }
        }

        public Color? PrebookBackcolor
        {
            get
            {
                string parmKey = "prebook backcolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // The fallback comes from the shared "colorBackgroundDark" resource via
                // ResourceContainer.Get rather than a fixed color.
                return Shared.Resources.ResourceContainer.Get<Color>("colorBackgroundDark");
            }
        }

        public Color? PrebookBordercolor
        {
            get
            {
                string parmKey = "prebook bordercolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // The border darkens PrebookBackcolor, so with no border set it follows either the
                // configured backcolor or the resource default.
                return darkenColor(PrebookBackcolor);
            }
        }

        public Color? PrebookForecolor
        {
            get
            {
                string parmKey = "prebook forecolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Fallback text color comes from the "fontLight" resource.
                return Shared.Resources.ResourceContainer.Get<Color>("fontLight");
            }
        }

        public Color? HistoryBackcolor
        {
            get
            {
                string parmKey = "history backcolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Fallback comes from the "colorBackgroundLight" resource.
                return Shared.Resources.ResourceContainer.Get<Color>("colorBackgroundLight");
            }
        }

        public Color? HistoryBordercolor
        {
            get
            {
                string parmKey = "history bordercolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Like the prebook border, derived by halving the history backcolor's channels.
                return darkenColor(HistoryBackcolor);
            }
        }

        public Color? HistoryForecolor
        {
            get
            {
                string parmKey = "history forecolor";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Color.FromHex(parmValue);
                }
                // Fallback text color comes from the "fontDark" resource.
                return Shared.Resources.ResourceContainer.Get<Color>("fontDark");
            }
        }

        public int DaysToKeepSentOrders
        {
            get
            {
                string parmKey = "days to keep sent";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                // Sent orders are kept 7 days unless configured.
                return 7;
            }
        }

        public string LabelLists
        {
            get
            {
                string parmKey = "label lists";
                string parmValue = getParameterValue(parmKey);

                // Three cases: a non-empty value is used as is, a key present but empty returns an
                // empty string, and an absent key gives the default caption.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                else if (hasParameterKey(parmKey))
                {
                    return "";
                }
                else
                {
                    return "ORDER GUIDES";
                }
            }
        }

        public string LabelSearch
        {
            get
            {
                string parmKey = "label search";
                string parmValue = getParameterValue(parmKey);

                // Same three-way rule as LabelLists: value, empty string when present but empty,
                // or the default caption when absent.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                else if (hasParameterKey(parmKey))
                {
                    return "";
                }
                else
                {
                    return "SEARCH";
                }
            }
        }

        public string ComponentText
        {
            get
            {
                string parmKey = "component text";
                string parmValue = getParameterValue(parmKey);

                // Empty and absent both give the default here, because there is no hasParameterKey
                // check as in the label captions.
                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                else
                {
                    return "COMPONENTS";
                }
            }
        }

        public string PrebookText
        {
            get
            {
                string parmKey = "prebook text";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                else
                {
                    return "PREBOOK";
                }
            }
        }

        public string HistoryText
        {
            get
            {
                string parmKey = "history text";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                else
                {
                    // The history caption's default is an empty string, so it stays blank unless
                    // configured.
                    return "";
                }
            }
        }

        public string CameraSound
        {
            get
            {
                string parmKey = "camera sound";
                string parmValue = getParameterValue(parmKey);

                // Raw value; null when no sound is configured and no default is supplied.
                return parmValue;
            }
        }

        public string RescanSound
        {
            get
            {
                string parmKey = "rescan sound";
                string parmValue = getParameterValue(parmKey);

                // Same raw pass-through as the camera sound: null when absent.
                return parmValue;
            }
        }

        public bool HasGroupPrompt
        {
            get
            {
                string parmKey = "prompt group";
                string parmValue = getParameterValue(parmKey);

                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool AllowCameraScanConfig
        {
            get
            {
                string parmKey = "camera config options";
                string parmValue = getParameterValue(parmKey);
                // True for any non-empty value, without reading it as a boolean: e.g. "false"
                // still returns true.
                if (string.IsNullOrEmpty(parmValue))
                {
                    return false;
                }
                return true;
            }
        }

        public string CameraConfigOptions
        {
            get
            {
                string parmKey = "camera config options";
                string parmValue = getParameterValue(parmKey);
                // Same key as AllowCameraScanConfig, returned raw; null when absent.
                return parmValue;
            }
        }

        public string Orientation
        {
            get
            {
                string parmKey = "orientation";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Lowercased when set, so callers compare with lowercase names; "portrait"
                    // when absent or empty.
                    return parmValue.ToLower();
                }
                return "portrait";
            }
        }

        public bool SyncInBackground
        {
            get
            {
                string parmKey = "sync background";
                string parmValue = getParameterValue(parmKey);

                // False unless set to a value ToBool reads as true.
                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public string SendMethod
        {
            get
            {
                string parmKey = "send method";
                string send = getParameterValue(parmKey);
                // Raw value with no default: null when the key is absent, case kept when present.
                return send;
            }
        }

        public int MaximumConnectionLatency
        {
            get
            {
                string parmKey = "max connection latency";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                // 10000 when unset; latency and timeout share this default but are read from
                // separate keys.
                return 10000;
            }
        }

        public int MaximumConnectionTimeout
        {
            get
            {
                string parmKey = "max connection timeout";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                return 10000;
            }
        }

        public int ConnectionCheckFrequencySeconds
        {
            get
            {
                string parmKey = "connection check frequency seconds";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return Converters.Change.ToInt32(parmValue);
                }
                // Checks every 60 seconds unless a non-empty value is configured.
                return 60;
            }
        }

        public bool EnableSlideoutHistory
        {
            get
            {
                string parmKey = "enable slideout history";
                string parmValue = getParameterValue(parmKey);

                return !string.IsNullOrEmpty(parmValue) && Converters.Change.ToBool(parmValue);
            }
        }

        public bool VersionCheckEnabled
        {
            get
            {
                string parmKey = "version check enabled";
                string parmValue = getParameterValue(parmKey);

                // Like CameraScanEnabled, defaults to true when unset; only a value ToBool reads
                // as false disables the check.
                return string.IsNullOrEmpty(parmValue) || Converters.Change.ToBool(parmValue);
            }
        }

        public string VersionCheckMethod
        {
            get
            {
                string parmKey = "version check method";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    // Returned without lowercasing; DeviceVersion.Check compares it to "procedure"
                    // with case-sensitive equality, so "Procedure" takes the device path.
                    return parmValue;
                }
                return "store";
            }
        }

        public string VersionLocation
        {
            get
            {
                string parmKey = "version location";
                string parmValue = getParameterValue(parmKey);

                if (!string.IsNullOrEmpty(parmValue))
                {
                    return parmValue;
                }
                // Defaults to "store", which DeviceVersion.ShowUpdatePage matches in any case to
                // open the platform update page; any other value is opened as a URI.
                return "store";
            }
        }
    }

}
