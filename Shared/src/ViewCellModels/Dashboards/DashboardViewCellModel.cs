/*
 * Supplies the bindable values for one dashboard tile from a DashboardItem. Height, font size and
 * colours fall back to fixed values or theme resources when the item leaves them empty or
 * non-positive. The icon is resolved again on each read of Source. ItemCount and QuantitySum are
 * plain setters that raise no change event, so whoever sets them must call NotifyPropertyChanged
 * for the badge to refresh.
 */
using System;
using System.ComponentModel;

using Shared.Commands;
using Shared.Dashboard;
using Shared.Resources;
using Shared.ServiceInterfaces;

using Xamarin.Forms;

namespace Shared.ViewCellModels.Dashboards
{
    /// <summary>
    /// Tile model for one order dashboard item: text, size and colours, an icon resolved from a
    /// URL, an embedded resource or a local file, and the cart badge of item and quantity counts.
    /// </summary>
    public class DashboardViewCellModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DashboardItem Item { get; private set; }

        public TapCommand itemTappedCommand { get; set; }

        public string Text => Item.Text;

        /// <summary>
        /// Only tiles with text reserve the 20-unit text row.
        /// </summary>
        public double TextHeight => string.IsNullOrEmpty(Item.Text) ? 0 : 20;

        public double Height
        {
            get
            {
                // A positive item height always wins; otherwise carousel sections, matched
                // case-insensitively, get 0 and every other section gets 160.
                if (Item.Height > 0)
                    return Item.Height;

                if (Item.Section.ToLower() == "carousel")
                    return 0;

                return 160;
            }
        }

        public double FontSize => Item.FontSize > 0 ? Item.FontSize : 16;

        /// <summary>
        /// Colours are hex strings read by Color.FromHex; an empty value falls back to a theme
        /// resource.
        /// </summary>
        public Color BackColor => string.IsNullOrEmpty(Item.Backcolor) ? ResourceContainer.Get<Color>("colorBackgroundDark") : Color.FromHex(Item.Backcolor);
        public Color ForeColor => string.IsNullOrEmpty(Item.Forecolor) ? ResourceContainer.Get<Color>("colorBackgroundLight") : Color.FromHex(Item.Forecolor);

        public int ItemCount { get; set; }
        public int QuantitySum { get; set; }
        public bool HasItems => ItemCount > 0;

        /// <summary>
        /// For example, 3 items totalling 7 units shows "3 / 7".
        /// </summary>
        public string ItemCountString => ItemCount.ToString() + " / " + QuantitySum.ToString();

        public ImageSource Source
        {
            get
            {
                string iconSource = Item.Icon;

                try
                {
                    if (string.IsNullOrEmpty(iconSource))
                        return null;

                    // The scheme test ignores case, so "HTTPS:" also loads from the web.
                    if (iconSource.ToLower().StartsWith("http:") || iconSource.ToLower().StartsWith("https:"))
                        return ImageSource.FromUri(new Uri(iconSource));

                    // A name with no dot is a legacy key for an embedded resource.
                    if (!iconSource.Contains("."))
                        return ImageSource.FromResource("Shared.Resources.Images." + LegacyImageLookup.Get(iconSource));

                    // A local file takes precedence over an embedded image of the same name.
                    var service = DependencyService.Get<IFileSystem>(DependencyFetchTarget.GlobalInstance);
                    // The icon name is joined to the service's base path with "/".
                    string fileName = service.Path + "/" + iconSource;
                    if (service.FileExists(fileName))
                        return ImageSource.FromFile(fileName);

                    if (ResourceContainer.ImageResourceExists(iconSource))
                        return ImageSource.FromResource("Shared.Resources.Images." + iconSource);

                    return null;
                }
                catch (Exception)
                {
                    // Any exception while resolving, such as a malformed URI, yields no icon.
                    return null;
                }
            }
        }

        public DashboardViewCellModel(DashboardItem item)
        {
            Item = item;
        }

        public void NotifyPropertyChanged(string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
