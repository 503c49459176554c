using System.Linq;
using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
    /// <summary>
    /// The image column of an item tile.
    /// </summary>
    public class ImageHelper
    {
        private Item item;

        public ImageHelper(Item item)
        {
            this.item = item;
        }

        public bool HasThumbnail => item.Details != null && item.Details.ThumbnailExists;

        public string ThumbnailLink => item.Details?.ThumbnailLink ?? "";

        public bool HasImage => item.Details != null && item.Details.ImageExists;

        /// <summary>
        /// The first full image, else the thumbnail.
        /// </summary>
        public string Link => item.Details?.ImageList.FirstOrDefault()?.FileName ?? ThumbnailLink;
    }
}
