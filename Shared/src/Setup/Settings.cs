/*
 * Holds the device's persisted settings and derives display, colour, text and offline options from
 * the server configuration. Instance lazily loads one shared copy from an XML file on the platform
 * file system, or creates an unsaved one when no file exists. Save serializes whichever instance
 * it is called on back to that file. Only public read/write fields and properties are persisted.
 * Most XmlIgnore getters reread Configuration on each access, check HasParameter or HasAsset
 * before reading, and fall back to a fixed default.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using Shared.Legacy.Enums;
using Shared.Masters;
using Shared.Legacy.Objects;
using Shared.ServiceInterfaces;
using Shared.Setup.Config;
using Xamarin.Forms;

namespace Shared.Setup {
    /// <summary>
    /// Device settings persisted as settings_v2.xml; the XmlIgnore members are derived from the server
    /// configuration and are never saved.
    /// </summary>
    public class Settings
    {
        #region Singleton Instance Support
        /// <summary>
        /// Cached shared instance; it is null until Instance is first read, and again after
        /// Instance is set to null.
        /// </summary>
        private static Settings current;
        /// <summary>
        /// Resolved through DependencyService on every access rather than stored, so each file call
        /// goes to whatever IFileSystem implementation is registered at that moment.
        /// </summary>
        private static IFileSystem fileSystem => DependencyService.Get<IFileSystem>();

        private static string fileName
		{
			// Instance, Save and Delete all use this one path, directly under the platform's path.
			get { return fileSystem.Path + "/settings_v2.xml"; }
		}

		public static Settings Previous;

        /// <summary>
        /// Loads from the file once and caches the result; before the first Save (a device not yet
        /// activated) it is a new, unsaved Settings.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                if (current != null)
                    return current;

                // With no file, the new Settings is cached but not written, so IsFirstRun stays
                // true and Activated is false until Save runs. Later reads return that same object
                // without checking the file again.
                if (!fileSystem.FileExists(fileName))
                    return current = new Settings();

				string xml = fileSystem.ReadAllText(fileName);
				// XmlSerializer builds the object through the parameterless constructor, so the
				// field initializers run first and the file's values then overwrite them; members
				// missing from an older file keep those defaults.
				XmlSerializer ser = new XmlSerializer(typeof(Settings));

				using (StringReader stringreader = new StringReader(xml))
				{
					current = (Settings)ser.Deserialize(stringreader);
				}

                return current;
            }
            // Setting null also deletes the file, so the next read starts new, unsaved settings.
            set
            {
                // Assigning a non-null instance only replaces the cache and writes nothing; Save
                // must be called on it to persist it.
                current = value;
                if (current == null)
                {
                    fileSystem.Delete(fileName);
                }
            }
        }
        #endregion

        #region Customer Header
        /// <summary>
        /// Not persisted, so it is null after every load and every Clone until code sets it;
        /// HeaderDisplayString then falls back to ClientName.
        /// </summary>
        [XmlIgnore] public Legacy.Objects.Customer Customer;
        [XmlIgnore] public string HeaderDisplayString
		{
			get
			{
				string text = "";

                if (Customer != null)
                {
                    text = $"{Customer.Number} - {Customer.Name}";

                    // Keeps the header to 30 characters; a 40 character number and name is cut to
                    // its first 30.
                    if (text.Length > 30)
                    {
                        text = text.Substring(0, 30);
                    }
                }
                else
                {
                    text = ClientName;
                }

                return text;
			}
		}

        [XmlIgnore] public string ClientName
        {
            get
            {
                string key = "client name";
                
                if (Configuration.HasParameter(key))
                {
                    return Configuration.GetString(key);
                }

                // Fallback name used when the configuration has no client name.
                return "BELLABEX";
            }
        }

        [XmlIgnore] public string ClientLogo
		{
			get
			{
				string key = "logo";
				
				if (Configuration.HasAsset(key))
				{
                    return Configuration.GetAssetPath(key);
				}

				// An empty string, not null, signals that no logo asset is configured; CameraSound
				// follows the same rule.
				return "";
			}
		}
        #endregion

        /// <summary>
        /// True only for settings that were never saved, because Save writes false into the file
        /// and that value overrides this initializer on load.
        /// </summary>
        public bool IsFirstRun { get; set; } = true ;

        public User User { get; set; } = new User();
        /// <summary>
        /// A public field rather than a property, but XmlSerializer writes public fields too, so it
        /// is persisted like the properties around it.
        /// </summary>
        public SupplierConfiguration Supplier = new SupplierConfiguration();
        /// <summary>
        /// Most XmlIgnore values below are read from this object; none of them are cached, so
        /// replacing it changes their results on the next read.
        /// </summary>
        public ActivateConfiguration Configuration { get; set; } = new ActivateConfiguration();
        public OfflineConfiguration Offline { get; set; } = new OfflineConfiguration();
        public BluetoothConfiguration Bluetooth { get; set; } = new BluetoothConfiguration();
        public HelperLibrary Library { get; set; } = new HelperLibrary();

        #region Color Scheme
        /// <summary>
        /// Halves each channel for border colours; an R of 0.8 becomes 0.4, and a null colour gives
        /// black.
        /// </summary>
        private Color darkenColor(Color? color)
		{
			// The three-argument Color constructor sets alpha to 1, so a translucent source colour
			// still yields an opaque border.
			return color != null ? new Color(color.Value.R / 2, color.Value.G / 2, color.Value.B / 2) : Color.Black;
		}

		[XmlIgnore] public Color? BackcolorDark
		{
			get
			{
				string key = "backcolor dark";
				// Colour parameters are parsed as hex; with no parameter the colour is null and
				// the caller picks its own default.
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}

		[XmlIgnore] public Color? BackcolorLight
        {
			get
			{
				string key = "backcolor light";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));		
				}

				return null;
			}
		}

		[XmlIgnore] public Color? InputSelectedBackground
		{
			get
			{
				string key = "input selected color";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}

		[XmlIgnore] public Color? FontcolorDark
		{
			get
			{
				string key = "fontcolor dark";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}

		[XmlIgnore] public Color? FontcolorLight
		{
			get
			{
				string key = "fontcolor light";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}
				
				return null;
			}
		}

		[XmlIgnore] public Color? UOM1Color
		{
			get
			{
				var key = "uom1 color";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}

		[XmlIgnore] public Color? UOM2Color
		{
			get
			{
				var key = "uom2 color";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}

		[XmlIgnore] public Color? UOM3Color
		{
			get
			{
				var key = "uom3 color";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				return null;
			}
		}
		#endregion

		#region Category Colors
		[XmlIgnore] public Color? ComponentBackcolor
        {
            get
            {
                var key = "component backcolor";                
                if (Configuration.HasParameter(key))
                {
                    return Color.FromHex(Configuration.GetString(key));
                }

                // Unlike the plain scheme colours, category colours fall back to a fixed colour or
                // app resources instead of null.
                return Color.LightGray;
            }
        }

        [XmlIgnore] public Color? ComponentBordercolor
        {
            get
            {
                // ComponentBackcolor never returns null, so this is always half of either the
                // configured colour or light grey, whose 0.827 channels become about 0.414.
                return darkenColor(ComponentBackcolor);
            }
        }
        
        [XmlIgnore] public Color? ComponentForecolor
        {
            get
            {
                var key = "component forecolor";
				if (Configuration.HasParameter(key))
				{
					return Color.FromHex(Configuration.GetString(key));
				}

				// Unlike the prebook and history forecolours, a missing component forecolour is
				// null, and the default is left to the caller.
				return null;
            }
        }

        [XmlIgnore] public Color? PrebookBackcolor
        {
            get
            {
                var key = "prebook backcolor";                
                if (Configuration.HasParameter(key))
                {
                    return Color.FromHex(Configuration.GetString(key));
                }

                // The resource lookup returns a non-null Color, so PrebookBordercolor always
                // darkens a real colour instead of falling back to black; the history colours work
                // the same way.
                return Resources.ResourceContainer.Get<Color>("colorBackgroundDark");
            }
        }

        [XmlIgnore] public Color? PrebookBordercolor
        {
            get
            {
                return darkenColor(PrebookBackcolor);
            }
        }
        
        [XmlIgnore] public Color? PrebookForecolor
        {
            get
            {
                var key = "prebook forecolor";                
                if (Configuration.HasParameter(key))
                {
                    return Color.FromHex(Configuration.GetString(key));
                }

                return Resources.ResourceContainer.Get<Color>("fontLight");
            }
        }

        [XmlIgnore] public Color? HistoryBackcolor
        {
            get
            {
                var key = "history backcolor";
                if (Configuration.HasParameter(key))
                {
                    return Color.FromHex(Configuration.GetString(key));
                }

                return Resources.ResourceContainer.Get<Color>("colorBackgroundLight");
            }
        }

        [XmlIgnore] public Color? HistoryBordercolor
        {
            get
            {
                return darkenColor(HistoryBackcolor);
            }
        }
       
        [XmlIgnore] public Color? HistoryForecolor
        {
            get
            {
                var key = "history forecolor";                
                if (Configuration.HasParameter(key))
                {
                    return Color.FromHex(Configuration.GetString(key));
                }

                return Resources.ResourceContainer.Get<Color>("fontDark");
            }
        }
        #endregion
        
        [XmlIgnore] public int DaysToKeepSentOrders
        {
			get
			{
				var key = "days to keep sent";                
                
				if (Configuration.HasParameter(key))
				{
					return Configuration.GetInt32(key);
				}

				// Sent orders are kept 7 days unless configured.
				return 7;
			}
		}

        [XmlIgnore] public string LabelLists
        {
			get
			{
                var key = "label lists";               

                if (Configuration.HasParameter(key))
				{
					return Configuration.GetString(key);
				}

				return "ORDER GUIDES";
			}
		}

        [XmlIgnore] public string ComponentText
        {
			get
			{
                var key = "component text";

				if (Configuration.HasParameter(key))
				{
					return Configuration.GetString(key);
				}

				return "COMPONENTS";
			}
		}

        [XmlIgnore] public string PrebookText
        {
			get
			{
                var key = "prebook text";

				if (Configuration.HasParameter(key))
				{
					return Configuration.GetString(key);
				}

				return "PREBOOK";
			}
		}

        [XmlIgnore] public string HistoryText
        {
            get
            {
                var key = "history text";
                
                if (Configuration.HasParameter(key))
                {
                    return Configuration.GetString(key);
                }                

                return "HISTORY";
            }
        }
        
		[XmlIgnore] public string CameraSound
		{
			get
			{
				string key = "camera";
				if (Configuration.HasAsset(key))
				{
                    return Configuration.GetAssetPath(key);
				}

				return "";
			}
		}

        [XmlIgnore] public bool HasGroupPrompt
        {
            get
            {
                var key = "prompt group";
                
                // HasParameter is checked first, so GetBool runs only for a key that exists; a
                // missing key reads as false, as in the other boolean options below.
                return (Configuration.HasParameter(key) && Configuration.GetBool(key));
            }
        }

        [XmlIgnore] public bool SyncInBackground
        {
            get
            {
                var key = "sync background";
                
                return (Configuration.HasParameter(key) && Configuration.GetBool(key));
            }
        }
        
        [XmlIgnore] public SendMethod SendMethod
		{
			get
			{
				SendMethod method = SendMethod.BATCH;
				var key = "send method";
				
				if (Configuration.HasParameter(key))
				{
					// Matching ignores case; an unknown value keeps BATCH.
					switch (Configuration.GetString(key).ToLower())
					{
						case "batch":
						{
							method = SendMethod.BATCH;
							break;
						}	
						case "finalize":
						{
							method = SendMethod.FINALIZE;
							break;
						}
					}	
				}
				
				return method;
			}
		}
        
        [XmlIgnore] public bool IsOffline
		{
			get
			{
				// NEVER, ALWAYS and ONLY override the user's toggle; only TOGGLE mode consults the
				// stored offline state.
				OfflineMode mode = OfflineMode;

				// With mode ALWAYS and the stored toggle false the result is still true; with mode
				// NEVER and the toggle true it is false.
				if (mode == OfflineMode.NEVER)
				{					
					return false;
				}
				
				if (mode == OfflineMode.ALWAYS || mode == OfflineMode.ONLY)
				{					
					return true;
				}
								
				if (Offline != null && Offline.InOfflineMode)
				{					
					return true;
				}
								
				return false;
			}
			// Stores the user's toggle, which Save writes with the offline configuration.
			set
			{
				// Written even when the current mode ignores it, so the stored toggle takes effect
				// only once the mode is TOGGLE.
				Offline.InOfflineMode = value;
			}
		}
		
		[XmlIgnore] public bool OfflineSetupScreen
		{
			get
			{
				// The setup screen is shown if any offline option needs user input.
				if (OfflineMode == OfflineMode.TOGGLE)
				{										
					return true;
				}
				
				// With mode ALWAYS, the screen still shows if customer select or data refresh is
				// enabled; with neither of them, the result is false.
				if (OfflineCustomerSelect)
				{					
					return true;
				}

				if (OfflineDataRefresh)
				{
					return true;
				}					
				
				return false;
			}
		}

		[XmlIgnore] public OfflineMode OfflineMode
		{
			get
			{
				// TOGGLE is the default when the parameter is missing or unrecognised.
				OfflineMode mode = OfflineMode.TOGGLE;
				var key = "offline mode";				
				
				if (Configuration.HasParameter(key))
				{
					// ToLower makes "Always" and "ALWAYS" both map to ALWAYS; any other spelling
					// keeps the TOGGLE default.
					switch (Configuration.GetString(key).ToLower())
					{
						case "always":
						{
							mode = OfflineMode.ALWAYS;
							break;
						}						
						case "toggle":
						{
							mode = OfflineMode.TOGGLE;
							break;
						}
						case "never":
						{
							mode = OfflineMode.NEVER;
							break;
						}
						case "only":
						{
							mode = OfflineMode.ONLY;
							break;
						}
					}
				}
				
				return mode;
			}
		}

		[XmlIgnore] public bool OfflineCustomerSelect
		{
			get
			{
				var key = "offline customer select";

				return Configuration.HasParameter(key) && Configuration.GetBool(key);
			}
		}

		[XmlIgnore] public bool OfflineDataRefresh
		{
			get
			{
				var key = "offline data refresh";				
				
				return Configuration.HasParameter(key) && Configuration.GetBool(key);
			}
		}

		[XmlIgnore] public bool OfflineAssets
		{
			get
			{
				var key = "offline assets";
				
				return Configuration.HasParameter(key) && Configuration.GetBool(key);
			}
		}

		[XmlIgnore] public bool OfflineAutoPull
		{
			get
			{
				var key = "offline auto";
				
				return Configuration.HasParameter(key) && Configuration.GetBool(key);
			}
		}

		[XmlIgnore] public bool OfflineAutoPrompt
		{
			get
			{
				var key = "offline auto prompt";
				
				return Configuration.HasParameter(key) && Configuration.GetBool(key);
			}
		}

		[XmlIgnore] public int OfflinePullFrequencyMinutes
		{
			get
			{
				var key = "offline frequency";
				// -1 means no frequency was configured.
				var value = -1;
				
				if (Configuration.HasParameter(key))
				{
					value = Configuration.GetInt32(key);
				}
				
				return value;	
			}
		}

		[XmlIgnore] public int MaximumConnectionLatency
		{
			get
			{
				// Defaults to 10000 when not configured.
				var value = 10000;
				var key = "max connection latency";
				
				if (Configuration.HasParameter(key))
				{
					value = Configuration.GetInt32(key);
				}
				
				return value;
			}
		}

		[XmlIgnore] public int MaximumConnectionTimeout
		{
			get
			{
				var value = 10000;
				var key = "max connection timeout";
				if (Configuration.HasParameter(key))
				{
					value = Configuration.GetInt32(key);
				}
								
				return value;
			}
		}
        
		public bool IsDisabled { get; set; }

		/// <summary>
		/// Activation ends with a Save of settings whose user carries a supplier code.
		/// </summary>
		[XmlIgnore] public bool Activated
		{
			// A saved file whose user has an empty SupplierCode still reads false, as does any
			// instance that was never saved.
			get { return !IsFirstRun && User != null && !string.IsNullOrEmpty(User.SupplierCode); }
		}
				
		public void Save()
		{
			// Saving marks first run done, so it is written as false in the file.
			IsFirstRun = false;
			
			XmlSerializer ser = new XmlSerializer(typeof(Settings));
			StringWriter stringwriter = new StringWriter();
			// This serializes this instance, not the cached one. Saving a Clone or any other
			// instance overwrites the file, while Instance keeps returning the cached object.
			ser.Serialize(stringwriter, this);
			string xml = stringwriter.ToString();

			fileSystem.WriteAllText(fileName, xml);
		}

		public void Delete()
		{
			// Removes only the file. Unlike setting Instance to null, the cached instance stays in
			// memory, and a later Save writes it back.
			fileSystem.Delete(fileName);
		}

		public string UserPropertyValue(string key)
		{
			if (User == null)
			{
                return "";
			}

            // Returns an empty string for an unknown key; matching is exact and case-sensitive.
            var property = User.Properties.FirstOrDefault(x => x.Key == key);
		    
            // With a single property "region" set to "north", the key "Region" returns "" and the
            // key "region" returns "north".
            if (property == null)
		    {
                return "";
		    }
            
            return property.Value;
		}
	    
		/// <summary>
		/// Deep copy through an XML round trip, so XmlIgnore fields such as Customer are not
		/// carried over.
		/// </summary>
		public Settings Clone()
		{			
			var xser = new XmlSerializer(typeof(Settings));
			MemoryStream memStream = new MemoryStream();
			xser.Serialize(memStream, this);
			// Rewinds the stream so Deserialize reads from the start of what Serialize just wrote,
			// rather than from the end.
			memStream.Position = 0;
			
			// The copy keeps IsFirstRun unchanged, since only Save changes it. Its persisted
			// members are new objects, so edits to the copy's User or Offline do not reach the
			// original.
			return (Settings)xser.Deserialize(memStream);
		}
    }
}
