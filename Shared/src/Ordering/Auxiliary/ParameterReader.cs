/*
 * Turns a flat list of key/value Parameter entries into typed settings for the ordering screens:
 * booleans, numbers, colors, header kinds, camera-scanning options and watermark styles. Every
 * public property goes through getParameterValue, which finds the first entry whose key matches
 * without regard to case and returns its value, lowercased unless the caller asks to keep case.
 * Each property then applies its own default when the value is empty or absent, so a reader over
 * an empty list yields a full set of defaults. Most values are recomputed on every get; only the
 * watermark properties cache their parsed result in private fields. A few settings fall back to a
 * second key, and printing is switched off on iOS unless the brand allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;

using Shared.Converters;

using Shared.Ordering.Elements;
using Shared.Ordering.Enums;
using Shared.Ordering.Elements.Helpers;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// Settings are read on demand rather than at construction, so the non-cached properties
    /// reflect whatever the list holds at the moment they are read.
    /// </summary>
    public class ParameterReader
    {
        /// <summary>
        /// Backing list for every lookup. It stays empty when the parameterless constructor is
        /// used, and then every property returns its default.
        /// </summary>
        List<Parameter> parameters = new List<Parameter>();
        /// <summary>
        /// Hands out the list itself, not a copy. Adding or removing entries through it changes
        /// what later gets return, except for watermark properties that have already been cached.
        /// </summary>
        public List<Parameter> Parameters => parameters;

        public ParameterReader()
        {
        }

        /// <summary>
        /// Stores the caller's list reference, so the caller and this reader share one list from
        /// then on.
        /// </summary>
        public ParameterReader(List<Parameter> parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Both the stored key and the requested key are lowercased before comparing, so "Entry
        /// Type" and "entry type" match. With duplicate keys the first entry in list order wins. A
        /// missing key yields an empty string, never null, which is why callers test with
        /// string.IsNullOrEmpty and treat an absent key and an empty value alike. Pass forceLower
        /// as false for values whose case matters, such as display text, sound names and JSON.
        /// </summary>
        private string getParameterValue(string key, bool forceLower = true)
        {
            Parameter parm = parameters.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
            if (parm != null)
            {
                if (forceLower)
                {
                    return parm.Value.ToLower();
                }
                else
                {
                    return parm.Value;
                }
            }
            return "";
        }

        /// <summary>
        /// Reports only whether a key is present, whatever its value, so a key with an empty value
        /// still counts. It uses the same case-insensitive, first-match rule as getParameterValue.
        /// The cart button text properties rely on this to tell an absent key from an empty one.
        /// </summary>
        private bool hasParameterValue(string key, bool forceLower = true)
        {
            Parameter parm = parameters.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
            if (parm == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the lowercased "entry type" text, or an empty string when unset. TypeOfHeader
        /// maps the same value onto the enum.
        /// </summary>
        public string TypeOfHeaderValue
        {
            get
            {
                return getParameterValue("entry type");
            }
        }

        /// <summary>
        /// False when unset. Otherwise the lowercased value goes through ToBool.
        /// </summary>
        public bool UOMSensitiveScanning
        {
            get
            {
                string value = getParameterValue("uom sensitive scan");
                if (string.IsNullOrEmpty(value)) return false;
                return value.ToBool();
            }
        }

        /// <summary>
        /// Returns the lowercased setting, or the literal "default" when the key is absent or
        /// empty.
        /// </summary>
        public string RescanQtyHandling
        {
            get
            {
                string value = getParameterValue("rescan qty handling");
                if (string.IsNullOrEmpty(value)) return "default";
                return value;
            }
        }

        /// <summary>
        /// Case is kept so callers get the value exactly as stored. An unset key gives an empty
        /// string.
        /// </summary>
        public string CameraSound
        {
            get
            {
                string key = "camera sound";
                return getParameterValue(key, false);
            }
        }

        /// <summary>
        /// Read like CameraSound: case preserved, and an empty string when unset.
        /// </summary>
        public string RescanSound
        {
            get
            {
                string key = "rescan sound";
                return getParameterValue(key, false);
            }
        }

        /// <summary>
        /// Compares the lowercased value exactly against lowercase literals, so "ParBuild" becomes
        /// "parbuild" and maps to ParBuild. Spaces are not trimmed, so " par" matches nothing. An
        /// empty, missing or unknown value falls through to Order.
        /// </summary>
        public TypeOfHeader TypeOfHeader
        {
            get
            {
                string entryType = getParameterValue("entry type");
                if (entryType == "browse")
                {
                    return TypeOfHeader.Browse;
                }
                else if (entryType == "ar")
                {
                    return TypeOfHeader.AR;
                }
                else if (entryType == "par")
                {
                    return TypeOfHeader.Par;
                }
                else if (entryType == "parbuild")
                {
                    return TypeOfHeader.ParBuild;
                }
                else if (entryType == "parmult")
                {
                    return TypeOfHeader.ParMultipleQty;
                }
                else if (entryType == "parpercent")
                {
                    return TypeOfHeader.ParPercent;
                }
                else if (entryType == "multipleqty")
                {
                    return TypeOfHeader.MultipleQty;
                }
                else if (entryType == "checkin")
                {
                    return TypeOfHeader.CheckIn;
                }
                else if (entryType == "survey")
                {
                    return TypeOfHeader.Survey;
                }
                else if (entryType == "receiving")
                {
                    return TypeOfHeader.Receiving;
                }
                return TypeOfHeader.Order;
            }
        }


        /// <summary>
        /// Lowercased "tile type" value, or an empty string when unset.
        /// </summary>
        public string TypeOfTile
        {
            get
            {
                return getParameterValue("tile type");
            }
        }


        /// <summary>
        /// Zero, negative and missing values all fall back to 140. For example "0" converts to 0,
        /// fails the positive test and becomes 140, while "180" stays 180.
        /// </summary>
        public double TileHeight
        {
            get
            {
                string value = getParameterValue("tile height");
                double height = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    height = value.ToDouble();
                }
                if (height <= 0)
                {
                    height = 140;
                }
                return height;
            }
        }

        /// <summary>
        /// The value is lowercased before ColorTypeConverter parses it with the invariant culture,
        /// and a new converter is created on each read. An empty or missing value gives WhiteSmoke.
        /// </summary>
        public Color QuantityBoxColor
        {
            get
            {
                string value = getParameterValue("quantity box color");
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.WhiteSmoke;
                }
            }
        }

        /// <summary>
        /// Same parsing as QuantityBoxColor, with LightGray as the default.
        /// </summary>
        public Color QuantityMinusColor
        {
            get
            {
                string value = getParameterValue("quantity minus color");
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.LightGray;
                }
            }
        }

        /// <summary>
        /// Non-positive or missing widths become 90, while a value such as "120" is kept.
        /// </summary>
        public double TileQuantityWidth
        {
            get
            {
                string value = getParameterValue("tile quantity width");
                double width = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    width = value.ToDouble();
                }
                if (width <= 0)
                {
                    width = 90;
                }
                return width;
            }
        }

        /// <summary>
        /// Anything not above zero, including an unset key, becomes 16.
        /// </summary>
        public double TileQuantityFontSize
        {
            get
            {
                string value = getParameterValue("tile quantity font size");
                double height = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    height = value.ToDouble();
                }
                if (height <= 0)
                {
                    height = 16;
                }
                return height;
            }
        }


        /// <summary>
        /// Offline mode overrides the parameter and forces false. The null check on
        /// Settings.Instance lets this property run before settings exist, and in that case only
        /// the parameter decides. When online and unset, the default is true.
        /// </summary>
        public bool QueuedLookup
        {
            get
            {
                if (Setup.Settings.Instance != null)
                {
                    if (Setup.Settings.Instance.IsOffline) return false;
                }

                string value = getParameterValue("queued lookup");
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// False when unset. Otherwise ToBool decides.
        /// </summary>
        public bool MultipleItemPopup
        {
            get
            {
                string key = "mult popup";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return false;
                return value.ToBool();
            }
        }

        /// <summary>
        /// False when unset. Otherwise ToBool decides.
        /// </summary>
        public bool PopUpCamera
        {
            get
            {
                string key = "camera popup";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return false;
                return value.ToBool();
            }
        }

        /// <summary>
        /// Has no empty-value guard, so a missing key hands an empty string straight to ToBool. The
        /// result for an unset key is whatever ToBool returns for empty text.
        /// </summary>
        public bool AllowMultipleItemInstances
        {
            get
            {
                string key = "multiple item instances";
                return getParameterValue(key).ToBool();
            }
        }

        /// <summary>
        /// Read like AllowMultipleItemInstances, including passing an empty string to ToBool when
        /// the key is unset.
        /// </summary>
        public bool AllowMultipleItemInstancesNonSequential
        {
            get
            {
                string key = "multiple item instances nonsequential";
                return getParameterValue(key).ToBool();
            }
        }

        /// <summary>
        /// Returns 0 when unset, otherwise the value converted by ToInt32.
        /// </summary>
        public int EntryAsQtyLength
        {
            get
            {
                string key = "entry as qty length";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return 0;
                return value.ToInt32();
            }
        }


        /// <summary>
        /// -1 means no column count was configured, which lets callers tell an unset value from an
        /// explicit number.
        /// </summary>
        public int ListColumnCount
        {
            get
            {
                string key = "list column count";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return -1;
                return value.ToInt32();
            }
        }

        /// <summary>
        /// Like the other ToBool-only reads, an unset key reaches ToBool as an empty string.
        /// </summary>
        public bool AllowFavorites
        {
            get
            {
                return getParameterValue("favorites").ToBool();
            }
        }

        /// <summary>
        /// No separate default for an unset key; ToBool receives an empty string.
        /// </summary>
        public bool BrowseFavorites
        {
            get
            {
                return getParameterValue("browse favorites").ToBool();
            }
        }


        /// <summary>
        /// Same ToBool-only read as BrowseFavorites.
        /// </summary>
        public bool BrowseSearch
        {
            get
            {
                return getParameterValue("browse search").ToBool();
            }
        }


        /// <summary>
        /// Editing is allowed by default. Only an explicit value that ToBool reads as false turns
        /// it off.
        /// </summary>
        public bool AllowQtyEdit
        {
            get
            {
                string key = "allow qty edit";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }



        /// <summary>
        /// True when unset, the same default as AllowQtyEdit, AllowLists and AllowSearch.
        /// </summary>
        public bool AllowAddAll
        {
            get
            {
                string key = "allow add all";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        public bool AllowLists
        {
            get
            {
                string key = "allow lists";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        public bool AllowSearch
        {
            get
            {
                string key = "allow search";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// False when unset.
        /// </summary>
        public bool UpdatableParams
        {
            get
            {
                string key = "updatable params";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return false;
                return value.ToBool();
            }
        }

        /// <summary>
        /// getParameterValue lowercases first, so the configured casing is lost before ToUpper.
        /// "Special Notes" comes back as "SPECIAL NOTES". An unset key gives "ORDER INSTRUCTIONS".
        /// </summary>
        public string LabelOrderMeta
        {
            get
            {
                string key = "label meta";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value)) return value.ToUpper();
                return "ORDER INSTRUCTIONS";
            }
        }

        /// <summary>
        /// Case is preserved. An unset key returns an empty string by either branch.
        /// </summary>
        public string Cart3BarOptions
        {
            get
            {
                string key = "3bar cart";
                string value = getParameterValue(key, false);
                if (!string.IsNullOrEmpty(value)) return value;
                return "";
            }
        }

        /// <summary>
        /// Same as Cart3BarOptions for the "3bar dash" key.
        /// </summary>
        public string Dash3BarOptions
        {
            get
            {
                string key = "3bar dash";
                string value = getParameterValue(key, false);
                if (!string.IsNullOrEmpty(value)) return value;
                return "";
            }
        }

        /// <summary>
        /// True when either label or receipt printing is on, so it inherits their iOS restriction.
        /// </summary>
        public bool EnableAnyPrinting
        {
            get
            {
                if (EnableLabelPrinting || EnableReceiptPrinting) return true;
                return false;
            }
        }

        /// <summary>
        /// On iOS, unless App.Brand.AllowIOSPrinting is set, printing is off whatever the parameter
        /// says. On other platforms the "print labels" value decides through ToBool.
        /// </summary>
        public bool EnableLabelPrinting
        {
            get
            {
                if (!App.Brand.AllowIOSPrinting && Device.RuntimePlatform == Device.iOS) return false;

                return getParameterValue("print labels").ToBool();
            }
        }

        /// <summary>
        /// Same platform gate as EnableLabelPrinting, applied to "print receipts".
        /// </summary>
        public bool EnableReceiptPrinting
        {
            get
            {
                if (!App.Brand.AllowIOSPrinting && Device.RuntimePlatform == Device.iOS) return false;

                return getParameterValue("print receipts").ToBool();
            }
        }

        /// <summary>
        /// Missing, empty or unparsable values give 800 ms. Int32.TryParse accepts only whole
        /// numbers, so "1.5" or "abc" give 800 and "1200" gives 1200. Negative numbers parse and
        /// are returned unchanged.
        /// </summary>
        public int PrintingDelayMillis
        {
            get
            {
                string value = getParameterValue("print delay");
                if (string.IsNullOrEmpty(value)) return 800;

                int len;
                if (!Int32.TryParse(value, out len))
                {
                    len = 800;
                }
                return len;
            }
        }

        /// <summary>
        /// An absent or empty value gives 800 ms, while a value that Int32.TryParse rejects gives
        /// 5000 ms. For example "abc" gives 5000 and "2000" gives 2000.
        /// </summary>
        public int PrintingReceiptDelayMillis
        {
            get
            {
                string value = getParameterValue("print receipt delay");
                if (string.IsNullOrEmpty(value)) return 800;

                int len;
                if (!Int32.TryParse(value, out len))
                {
                    len = 5000;
                }
                return len;
            }
        }

        public bool HasCustomHeader
        {
            get
            {
                return !string.IsNullOrEmpty(getParameterValue("header line 2"));
            }
        }

        /// <summary>
        /// Returned lowercased, and empty when unset.
        /// </summary>
        public string CustomHeader
        {
            get
            {
                string key = "header line 2";
                return getParameterValue(key);
            }
        }

        /// <summary>
        /// Same non-empty test as HasCustomHeader, applied to "open name".
        /// </summary>
        public bool HasCustomName
        {
            get
            {
                return !string.IsNullOrEmpty(getParameterValue("open name"));
            }
        }

        /// <summary>
        /// Lowercased value of "open name", or an empty string.
        /// </summary>
        public string CustomName
        {
            get
            {
                string key = "open name";
                return getParameterValue(key);
            }
        }

        /// <summary>
        /// Lowercased value, or an empty string when unset.
        /// </summary>
        public string HeaderLine1
        {
            get
            {
                string key = "header line 1";
                return getParameterValue(key);
            }
        }

        /// <summary>
        /// Lowercased value, unlike DashCartParameters, which keeps case.
        /// </summary>
        public string DashHeader
        {
            get
            {
                string key = "dash header";
                return getParameterValue(key);
            }
        }

        /// <summary>
        /// Lowercased action text, or an empty string when unset.
        /// </summary>
        public string DashCartAction
        {
            get
            {
                string key = "dash cart action";
                return getParameterValue(key);
            }
        }

        public string DashCartParameters
        {
            get
            {
                string key = "dash cart parameters";
                return getParameterValue(key, false); // false en made this way because it should be case sensitive
            }
        }

        /// <summary>
        /// The key is written in upper case but still matches, because the lookup lowercases both
        /// sides. An unset key gives 0.
        /// </summary>
        public double TopCarouselScrollInterval
        {
            get
            {
                string value = getParameterValue("CAROUSEL TOP INTERVAL");
                double d = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    d = value.ToDouble();
                }
                return d;
            }
        }

        /// <summary>
        /// Read like TopCarouselScrollInterval for the bottom carousel, with 0 when unset.
        /// </summary>
        public double BottomCarouselScrollInterval
        {
            get
            {
                string value = getParameterValue("CAROUSEL BOTTOM INTERVAL");
                double d = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    d = value.ToDouble();
                }
                return d;
            }
        }

        public string BottomCarouselTitle
        {
            get
            {
                return getParameterValue("CAROUSEL BOTTOM TITLE", false); // false en made this way because it should be case sensitive
            }
        }


        /// <summary>
        /// Defaults to "numeric" when unset. Any other value comes back lowercased.
        /// </summary>
        public string EntryKeypadType
        {
            get
            {
                string key = "entry keypad type";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) value = "numeric";
                return value;
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool EntryKeypadPopup
        {
            get
            {
                string key = "entry keypad popup";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool EntryKeypadAfterEntry
        {
            get
            {
                string key = "entry keypad after entry";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// Splits the lowercased value on commas without trimming or dropping blanks, so "A, B,,C"
        /// yields "a", " b", "" and "c". An unset key gives an empty array rather than null.
        /// </summary>
        public string[] InitialItemsFilter
        {
            get
            {
                string key = "initial items";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    return new string[] { };
                }
                return value.Split(',');
            }
        }

        /// <summary>
        /// False when unset.
        /// </summary>
        public bool RefreshInitialItems
        {
            get
            {
                string key = "refresh initial items";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
                return value.ToBool();
            }
        }

        /// <summary>
        /// The empty check only spells out the unset case, since getParameterValue already returns
        /// an empty string there. Set values come back lowercased.
        /// </summary>
        public string InitialItemsAction
        {
            get
            {
                string key = "initial action";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    return "";
                }
                return value;
            }
        }

        /// <summary>
        /// The check-in colors share one pattern: parse the lowercased value with
        /// ColorTypeConverter, or return White when unset.
        /// </summary>
        public Color CheckInUnscannedColor
        {
            get
            {
                string key = "checkin unscanned color";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Parsed like the check-in colors, with White when unset.
        /// </summary>
        public Color DashboardBackcolor
        {
            get
            {
                string key = "dashboard backcolor";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Same parse-or-White pattern for the general background.
        /// </summary>
        public Color Backcolor
        {
            get
            {
                string key = "backcolor";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Parse-or-White, like CheckInUnscannedColor.
        /// </summary>
        public Color CheckInIncompleteColor
        {
            get
            {
                string key = "checkin incomplete color";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Parse-or-White, like CheckInUnscannedColor.
        /// </summary>
        public Color CheckInCompleteColor
        {
            get
            {
                string key = "checkin complete color";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Parse-or-White, like CheckInUnscannedColor.
        /// </summary>
        public Color CheckInExceededColor
        {
            get
            {
                string key = "checkin exceeded color";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Parse-or-White, like CheckInUnscannedColor.
        /// </summary>
        public Color CheckInOffListColor
        {
            get
            {
                string key = "checkin offlist color";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Defaults to Transparent rather than White.
        /// </summary>
        public Color ColorOnTouched
        {
            get
            {
                string key = "color on touched";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
                }
                else
                {
                    return Color.Transparent;
                }
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool CheckInOffListAllowed
        {
            get
            {
                string key = "checkin offlist allowed";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool CheckInShowFilter
        {
            get
            {
                string key = "checkin show filter";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool ARRestrictInvoicePayment
        {
            get
            {
                string key = "restrict invoice payment";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// True when unset.
        /// </summary>
        public bool ARClearInvoicePaymentsOnEdit
        {
            get
            {
                string key = "clear invoice payments on edit";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value)) return true;
                return value.ToBool();
            }
        }

        /// <summary>
        /// Reads "show base send button" first. Only when that is unset or empty does it fall back
        /// to "show cart send button". If neither has a value, the button is shown.
        /// </summary>
        public bool ShowBaseSendButton
        {
            get
            {
                string value = getParameterValue("show base send button");
                if (string.IsNullOrEmpty(value))
                {
                    value = getParameterValue("show cart send button");
                    if (string.IsNullOrEmpty(value)) return true;
                }
                return value.ToBool();
            }
        }

        /// <summary>
        /// Presence is tested with hasParameterValue rather than an empty check. A key that exists
        /// with an empty value therefore returns an empty string, not "BACK". The second lookup
        /// spells the key with different capitals, which still matches, and keeps the value's case.
        /// </summary>
        public string CartBackButtonText
        {
            get
            {
                string key = "cart back text";
                if (hasParameterValue(key))
                {
                    return getParameterValue("Cart Back Text", false);
                }
                return "BACK";
            }
        }

        /// <summary>
        /// Same presence rule as CartBackButtonText. "SEND" is returned only when the key is
        /// absent.
        /// </summary>
        public string CartSendButtonText
        {
            get
            {
                string key = "cart send text";
                if (hasParameterValue(key))
                {
                    return getParameterValue("Cart Send Text", false);
                }
                return "SEND";
            }
        }

        /// <summary>
        /// False when unset.
        /// </summary>
        public bool IsTemporaryOrder
        {
            get
            {
                string value = getParameterValue("temporary order");
                if (string.IsNullOrEmpty(value)) return false;
                return value.ToBool();
            }
        }

        /// <summary>
        /// Case kept, and an empty string when unset.
        /// </summary>
        public string NoResultsMessage
        {
            get
            {
                string key = "no results message";
                return getParameterValue(key, false);
            }
        }

        /// <summary>
        /// Lowercasing the key first changes nothing, because the lookup lowercases it again. -1
        /// means not configured, and most camera properties below use the same sentinel.
        /// </summary>
        public int CameraFrameHeight
        {
            get
            {
                string key = "CAMERA FRAME HEIGHT";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// -1 when unset, otherwise converted by ToInt32.
        /// </summary>
        public int CameraReadHeight
        {
            get
            {
                string key = "CAMERA READ HEIGHT";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }



        /// <summary>
        /// Converted with ToFloat, with -1 when unset. The other margins and the target radius
        /// follow the same rule.
        /// </summary>
        public float CameraMarginLeft
        {
            get
            {
                string key = "CAMERA READ MARGIN LEFT";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToFloat();
                }
                return -1;
            }
        }

        public float CameraMarginRight
        {
            get
            {
                string key = "CAMERA READ MARGIN RIGHT";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToFloat();
                }
                return -1;
            }
        }

        public float CameraMarginTop
        {
            get
            {
                string key = "CAMERA READ MARGIN TOP";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToFloat();
                }
                return -1;
            }
        }

        public float CameraMarginBottom
        {
            get
            {
                string key = "CAMERA READ MARGIN BOTTOM";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToFloat();
                }
                return -1;
            }
        }

        public float CameraTargetRadius
        {
            get
            {
                string key = "CAMERA TARGET RADIUS";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToFloat();
                }
                return -1;
            }
        }

        /// <summary>
        /// Tries "CAMERA CAMERA QUALITY" first and, if that is empty or missing, "CAMERA VIEW
        /// QUALITY". With neither set, the result is None.
        /// </summary>
        public CameraScan.ScanConfigurationQuality CameraQuality
        {
            get
            {
                string key = "CAMERA CAMERA QUALITY";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    key = "CAMERA VIEW QUALITY";
                    value = getParameterValue(key);
                }

                if (string.IsNullOrEmpty(value)) return CameraScan.ScanConfigurationQuality.None;

                // A failed TryParse leaves i at 0, which the next check turns into 2, as it does
                // any value below 1. So "0", "-3" and "high" all give 2, while "3" is cast to the
                // enum unchanged.
                int i = 0;
                Int32.TryParse(value, out i);
                if (i < 1) i = 2;
                return (CameraScan.ScanConfigurationQuality)i;
            }
        }

        /// <summary>
        /// -1 when unset. Otherwise ToInt32 of the value, so callers can tell "not configured" from
        /// an explicit 0.
        /// </summary>
        public int CameraPureBarcode
        {
            get
            {
                string key = "CAMERA PURE BARCODE";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Same -1 sentinel and ToInt32 conversion as CameraPureBarcode.
        /// </summary>
        public int CameraTryHarder
        {
            get
            {
                string key = "CAMERA TRY HARDER";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Same -1 sentinel and ToInt32 conversion as CameraPureBarcode.
        /// </summary>
        public int CameraFocusMode
        {
            get
            {
                string key = "CAMERA FOCUS MODE";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// The value is already lowercased by the lookup, so the extra ToLower changes nothing.
        /// Returns null rather than an empty string when unset.
        /// </summary>
        public string CameraLengths
        {
            get
            {
                string key = "CAMERA SCAN LENGTHS";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToLower();
                }
                return null;
            }
        }

        /// <summary>
        /// -1 when unset.
        /// </summary>
        public int CameraScanMinimumLength
        {
            get
            {
                string key = "camera scan minimum length";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// -1 when unset.
        /// </summary>
        public int CameraScanRedundancy
        {
            get
            {
                string key = "camera scan redundancy";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Scanning stays enabled unless the value is one that ToBool reads as false.
        /// </summary>
        public bool CameraScanEnabled
        {
            get
            {
                string key = "camera scan enabled";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    return true;
                }
                return value.ToBool();
            }
        }

        /// <summary>
        /// False when unset.
        /// </summary>
        public bool CameraOverrideUserSetup
        {
            get
            {
                string key = "OVERRIDE USER CAMERA SETUP";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToBool();
                }
                return false;
            }
        }

        /// <summary>
        /// Prefers "camera interscan delay" and falls back to "camera read interval". The value is
        /// converted with ToInt32 and widened to double, so "250" gives 250.0. -1 when neither key
        /// has a value.
        /// </summary>
        public double CameraInterscanDelay
        {
            get
            {
                string key = "camera interscan delay";
                string value = getParameterValue(key);
                if (string.IsNullOrEmpty(value))
                {
                    key = "camera read interval";
                    value = getParameterValue(key);
                }
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Also converted to an integer and widened to double, with -1 when unset.
        /// </summary>
        public double CameraRepeatDelay
        {
            get
            {
                string key = "camera repeat delay";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns the lowercased value, or null when unset.
        /// </summary>
        public string CameraCharacterSet
        {
            get
            {
                string key = "CAMERA CHAR SET";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Null when unset. The ToLower has no effect because the value is already lowercased.
        /// </summary>
        public string CameraPossibleFormats
        {
            get
            {
                string key = "CAMERA FORMATS";
                string value = getParameterValue(key.ToLower());
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToLower();
                }
                return null;
            }
        }


        /// <summary>
        /// -1 when unset, like the other Code 39, Codabar, GS1 and MSI options below.
        /// </summary>
        public int CameraCode39Extended
        {
            get
            {
                string key = "camera code39 extended";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        public int CameraCode39Relaxed
        {
            get
            {
                string key = "camera code39 relaxed";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        public int CameraAssume39CD
        {
            get
            {
                string key = "camera code39 assume cd";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        public int CameraCodabarSE
        {
            get
            {
                string key = "camera codabar start end";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        public int CameraAssumeGS1
        {
            get
            {
                string key = "camera assume gs1";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        public int CameraAssumeMSICD
        {
            get
            {
                string key = "camera assume msi cd";
                string value = getParameterValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToInt32();
                }
                return -1;
            }
        }

        /// <summary>
        /// Cache for WatermarkQueued. It is null until the first read and then kept for the
        /// reader's lifetime.
        /// </summary>
        WatermarkProperties watermarkQueued;
        /// <summary>
        /// Parsed once on first read and then cached, so later changes to the parameter list are
        /// not seen. The JSON is read with case preserved. Invalid JSON, a missing key, or JSON
        /// that deserializes to null all end with WatermarkProperties.DefaultQueued.
        /// </summary>
        public WatermarkProperties WatermarkQueued
        {
            get
            {
                if (watermarkQueued == null)
                {
                    string key = "watermark queued";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            // Deserialization errors are swallowed by the empty catch, so a
                            // malformed setting leaves the field null and the default below takes
                            // over instead of the getter throwing.
                            watermarkQueued = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    // Catches every failure path, so the property never returns null as long as
                    // DefaultQueued is not null.
                    if (watermarkQueued == null)
                    {
                        watermarkQueued = WatermarkProperties.DefaultQueued;
                    }
                }

                return watermarkQueued;
            }
        }

        /// <summary>
        /// Cache for WatermarkUnorderable, filled on first read.
        /// </summary>
        WatermarkProperties watermarkUnorderable;
        /// <summary>
        /// Same lazy parse-or-default flow as WatermarkQueued. Once cached, the value is returned
        /// even if the parameter list changes.
        /// </summary>
        public WatermarkProperties WatermarkUnorderable
        {
            get
            {
                if (watermarkUnorderable == null)
                {
                    string key = "watermark unorderable";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkUnorderable = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkUnorderable == null)
                    {
                        watermarkUnorderable = WatermarkProperties.DefaultUnorderable;
                    }
                }

                return watermarkUnorderable;
            }
        }


        /// <summary>
        /// Cache for WatermarkFavorite, filled on first read.
        /// </summary>
        WatermarkProperties watermarkFavorite;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultFavorite on a missing key
        /// or bad JSON.
        /// </summary>
        public WatermarkProperties WatermarkFavorite
        {
            get
            {
                if (watermarkFavorite == null)
                {
                    string key = "watermark favorite";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkFavorite = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkFavorite == null)
                    {
                        watermarkFavorite = WatermarkProperties.DefaultFavorite;
                    }
                }

                return watermarkFavorite;
            }
        }

        /// <summary>
        /// Cache for WatermarkMultiple, filled on first read.
        /// </summary>
        WatermarkProperties watermarkMultiple;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultMultiple.
        /// </summary>
        public WatermarkProperties WatermarkMultiple
        {
            get
            {
                if (watermarkMultiple == null)
                {
                    string key = "watermark multiple";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkMultiple = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkMultiple == null)
                    {
                        watermarkMultiple = WatermarkProperties.DefaultMultiple;
                    }
                }

                return watermarkMultiple;
            }
        }

        /// <summary>
        /// Cache for WatermarkMissing, filled on first read.
        /// </summary>
        WatermarkProperties watermarkMissing;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultMissing.
        /// </summary>
        public WatermarkProperties WatermarkMissing
        {
            get
            {
                if (watermarkMissing == null)
                {
                    string key = "watermark missing";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkMissing = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkMissing == null)
                    {
                        watermarkMissing = WatermarkProperties.DefaultMissing;
                    }
                }

                return watermarkMissing;
            }
        }

        /// <summary>
        /// Cache for WatermarkPrebook, filled on first read.
        /// </summary>
        WatermarkProperties watermarkPrebook;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultPrebook.
        /// </summary>
        public WatermarkProperties WatermarkPrebook
        {
            get
            {
                if (watermarkPrebook == null)
                {
                    string key = "watermark prebook";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkPrebook = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkPrebook == null)
                    {
                        watermarkPrebook = WatermarkProperties.DefaultPrebook;
                    }
                }

                return watermarkPrebook;
            }
        }

        /// <summary>
        /// Cache for WatermarkSubstitute, filled on first read.
        /// </summary>
        WatermarkProperties watermarkSubstitute;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultSubstitute.
        /// </summary>
        public WatermarkProperties WatermarkSubstitute
        {
            get
            {
                if (watermarkSubstitute == null)
                {
                    string key = "watermark substitute";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkSubstitute = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkSubstitute == null)
                    {
                        watermarkSubstitute = WatermarkProperties.DefaultSubstitute;
                    }
                }

                return watermarkSubstitute;
            }
        }

        /// <summary>
        /// Cache for WatermarkTouched, filled on first read.
        /// </summary>
        WatermarkProperties watermarkTouched;
        /// <summary>
        /// Parse-once pattern of WatermarkQueued, falling back to DefaultTouched when the key is
        /// absent or its JSON cannot be read.
        /// </summary>
        public WatermarkProperties WatermarkTouched
        {
            get
            {
                if (watermarkTouched == null)
                {
                    string key = "watermark touched";
                    string value = getParameterValue(key, false);
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            watermarkTouched = Newtonsoft.Json.JsonConvert.DeserializeObject<WatermarkProperties>(value);
                        }
                        catch
                        {
                        }
                    }

                    if (watermarkTouched == null)
                    {
                        watermarkTouched = WatermarkProperties.DefaultTouched;
                    }
                }

                return watermarkTouched;
            }
        }

    }
}
