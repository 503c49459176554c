/*
 * Wraps one TypePromptItem for display as a dashboard tile and derives every displayed value from
 * that item each time a property is read, without caching. Text, sizes and colors fall back to
 * fixed defaults or to shared ResourceContainer colors when the item leaves a field empty or not
 * positive. Source resolves the icon by trying, in order, a web URL, a legacy name lookup, the
 * device file system and the embedded resources. ItemCount, QuantitySum, TextOverride, Header and
 * the tap command are set from outside after construction. The class raises no change
 * notifications, so a bound view only sees the values present when it reads them.
 */
using System;

using Shared.Commands;
using Shared.ServiceInterfaces;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Ordering;
using Shared.WebApi.Objects;
using Shared.Resources;

using Xamarin.Forms;

namespace Shared.ViewCellModels.Dashboards
{
    public class DashboardTypeViewCellModel
    {
        public string TextOverride { get; set; }

        public TapCommand itemTappedCommand { get; set; }

        /// <summary>
        /// A non-empty TextOverride replaces the item description. A null or empty override falls
        /// back to Item.Description.
        /// </summary>
        public string Text
        {
            get
            {
                if (!string.IsNullOrEmpty(TextOverride))
                    return TextOverride;

                return Item.Description;
            }
        }

        public double TextHeight
        {
            get
            {
                // A zero height collapses the text row when the item has no description. Otherwise
                // the row gets a fixed 20.
                if(string.IsNullOrEmpty(Item.Description))
                {
                    return 0;
                }

                return 20;
            }
        }
        /// <summary>
        /// A positive Item.Height is used as is. Otherwise a "carousel" section, compared
        /// case-insensitively, gets 0 and any other section gets 160. Item.Section must be non-null
        /// whenever Height is not positive, because ToLower is called on it.
        /// </summary>
        public double Height
        {
            get
            {
                if (Item.Height > 0)
                    return Item.Height;

                if(Item.Section.ToLower() == "carousel")
                {
                    return 0;
                }

                return 160;
            }
        }
        public double FontSize
        {
            get
            {
                if (Item.FontSize > 0)
                    return Item.FontSize;

                return 16;
            }
        }

        /// <summary>
        /// Unlike the other properties, this one accepts a null Item and returns false.
        /// </summary>
        public bool IsHelpVisible
        {
            get
            {
                if (Item != null)
                {
                    if (!string.IsNullOrEmpty(Item.HelpUrl))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The extension test ignores case, so "Logo.GIF" counts as a GIF. IsNonGif is its exact
        /// complement, which gives views a ready negated value to bind to.
        /// </summary>
        public bool IsGif
        {
            get
            {
                if (string.IsNullOrEmpty(Item.Icon))
                {
                    return false;
                }

                return Item.Icon.ToLower().EndsWith(".gif");
            }
        }

        public bool IsNonGif
        {
            get
            {
                return !IsGif;
            }
        }

        public TypePromptItem Item { get; private set; }
        /// <summary>
        /// An empty Backcolor falls back to the shared colorBackgroundDark resource. Any other
        /// value is parsed with Color.FromHex.
        /// </summary>
        public Color BackColor
        {
            get
            {
                if (string.IsNullOrEmpty(Item.Backcolor))
                {
                    return ResourceContainer.Get<Xamarin.Forms.Color>("colorBackgroundDark");
                }
                else
                {
                    Color color = Color.FromHex(Item.Backcolor);
                    return color;
                }
            }
        }

        public Color ForeColor
        {
            get
            {
                if (string.IsNullOrEmpty(Item.Forecolor))
                {
                    return ResourceContainer.Get<Xamarin.Forms.Color>("colorBackgroundLight");
                }
                else
                {
                    Color color = Color.FromHex(Item.Forecolor);
                    return color;
                }
            }
        }

        public bool HasItems
        {
            get
            {
                if (ItemCount > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Joins the count and the quantity with a slash. For ItemCount 3 and QuantitySum 12 the
        /// result is "3 / 12".
        /// </summary>
        public string ItemCountString
        {
            get
            {
                return ItemCount.ToString() + " / " + QuantitySum.ToString();
            }
        }
        public int ItemCount { get; set; }
        public int QuantitySum { get; set; }

        public Color TextColor
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// An empty icon gives null. An http or https prefix, in any case, loads the image from the
        /// URL. A name with no dot is mapped through LegacyImageLookup to an embedded resource. A
        /// name with a dot is looked for first as a file under the IFileSystem path and then as an
        /// embedded image. Any exception, such as a malformed URI, returns null, so the tile shows
        /// no image.
        /// </summary>
        public Xamarin.Forms.ImageSource Source
        {
            get
            {
                string iconSource = Item.Icon;

                try
                {
                    if(string.IsNullOrEmpty(iconSource))
                    {
                        return null;
                    }

                    if (iconSource.ToLower().StartsWith("http:") || iconSource.ToLower().StartsWith("https:"))
                    {
                        return Xamarin.Forms.ImageSource.FromUri(new Uri(iconSource));
                    }
                    else
                    {
                        // A name with no dot, such as "cart", is treated as a legacy key and never
                        // reaches the file-system check.
                        if (!iconSource.Contains("."))
                        {
                            string newSource = LegacyImageLookup.Get(iconSource);
                            return Xamarin.Forms.ImageSource.FromResource("Shared.Resources.Images." + newSource, (System.Reflection.Assembly)null);
                        }

                        //try getting it from the file system
                        var service = DependencyService.Get<IFileSystem>(DependencyFetchTarget.GlobalInstance);
                        // For icon "logo.png" and a service path "/data/app", the file checked is
                        // "/data/app/logo.png".
                        string fileName = service.Path + "/" + iconSource;
                        if (service.FileExists(fileName))
                        {
                            return Xamarin.Forms.FileImageSource.FromFile(fileName);
                        }
                        else if (ResourceContainer.ImageResourceExists(iconSource))
                        {
                            return Xamarin.Forms.ImageSource.FromResource("Shared.Resources.Images." + iconSource, (System.Reflection.Assembly)null);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }

        public Ordering.Headers.Base.Header Header { get; set; }

        /// <summary>
        /// Item is set only here. Most properties dereference it without a null check, so a null
        /// item makes them throw.
        /// </summary>
        public DashboardTypeViewCellModel(TypePromptItem item)
        {
            Item = item;
        }
    }
}
